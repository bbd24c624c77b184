using System;
using System.Windows;
using Autodesk.UIModel;

namespace Autodesk.iLogic.UI.Themes
{
    public class WindowWithSkin : Window, IThemeSupport
    {
        /// <summary>
        /// The host is no WPF application, so each window merges the window styles that it asks
        /// for into its own resources.
        /// </summary>
        public WindowWithSkin()
        {
            Resources.MergedDictionaries.Add((ResourceDictionary)System.Windows.Application.LoadComponent(
                new Uri("/RulesUi;component/Themes/WindowStyles.xaml", UriKind.Relative)));
        }

        /// <summary>
        /// Read from the theme manager on each access, never stored.
        /// </summary>
        public UIMColorTheme Theme => UIMThemeManager.Instance.UIMTheme;
    }
}
