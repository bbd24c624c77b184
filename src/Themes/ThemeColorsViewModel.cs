/*
 * Exposes the current theme colors and brushes from WpfThemeColors as instance properties; each
 * getter reads WpfThemeColors again, so no value is stored here.
 */
using System.Windows.Media;
using Autodesk.iLogic.CommonUI.UI;

namespace Autodesk.iLogic.UI.Themes
{
    #region ThemeColorsViewModel
    public class ThemeColorsViewModel
    {
        /// <summary>
        /// Background and foreground come from the browser palette, not the dialog one; the dialog
        /// background is exposed separately as DialogBackgroundColor.
        /// </summary>
        public Color BackgroundColor => WpfThemeColors.BrowserBackgroundColor;
        public Color ForegroundColor => WpfThemeColors.BrowserTextColor;
        public Color ApplicationBackgroundColor => WpfThemeColors.ApplicationBackgroundColor;
        public Color SelectColor => WpfThemeColors.SelectColor;
        public Color MouseOverColor => WpfThemeColors.MouseOverColor;
        public Brush ForegroundBrush => WpfThemeColors.BrowserTextBrush;
        public Brush ApplicationBackgroundBrush => WpfThemeColors.ApplicationBackgroundBrush;
        public Brush TabItemUnselectedBrush => WpfThemeColors.TabItemUnselectedBrush;
        public Brush TabItemUnselectedForegroundBrush => WpfThemeColors.TabItemUnselectedForegroundBrush;
        public Color DialogBackgroundColor => WpfThemeColors.DialogBackgroundColor;
        public Color ControlBorderColor => WpfThemeColors.ControlBorderColor;
    }
    #endregion ThemeColorsViewModel

}
