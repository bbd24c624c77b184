using System.Windows;
using Autodesk.UIModel;

namespace Autodesk.iLogic.UI.Themes
{
    public class WindowWithSkin : Window, IThemeSupport
    {
        /// <summary>
        /// Read from the theme manager on each access, never stored.
        /// </summary>
        public UIMColorTheme Theme => UIMThemeManager.Instance.UIMTheme;
    }
}
