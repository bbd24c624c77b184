// Stand-in for the maker's theme libraries: the host's colour theme (light or dark), the colours
// and brushes that the windows read for it, and a wait cursor.
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.UIModel
{
    public enum UIMColorTheme
    {
        Light,
        Dark
    }

    public interface IThemeSupport
    {
        UIMColorTheme Theme { get; }
    }

    public class UIMThemeManager
    {
        public static UIMThemeManager Instance { get; } = new UIMThemeManager();

        /// <summary>The host's current theme; the host sets it when the user changes theme.</summary>
        public UIMColorTheme UIMTheme { get; set; } = UIMColorTheme.Light;
    }
}

namespace Autodesk.iLogic.CommonUI.UI
{
    using Autodesk.UIModel;

    public static class ThemeState
    {
        public static bool IsDarkTheme => UIMThemeManager.Instance.UIMTheme == UIMColorTheme.Dark;
    }

    /// <summary>The colours of the current theme, read anew on each access.</summary>
    public static class WpfThemeColors
    {
        private static Color Pick(byte light, byte dark) =>
            ThemeState.IsDarkTheme ? Color.FromRgb(dark, dark, dark) : Color.FromRgb(light, light, light);

        public static Color BrowserBackgroundColor => Pick(255, 59);
        public static Color BrowserTextColor => Pick(0, 245);
        public static Color ApplicationBackgroundColor => Pick(245, 51);
        public static Color SelectColor => ThemeState.IsDarkTheme ? Color.FromRgb(38, 79, 120) : Color.FromRgb(204, 232, 255);
        public static Color MouseOverColor => ThemeState.IsDarkTheme ? Color.FromRgb(62, 62, 64) : Color.FromRgb(229, 243, 255);
        public static Color DialogBackgroundColor => Pick(240, 69);
        public static Color ControlBorderColor => Pick(171, 100);
        public static Brush BrowserTextBrush => new SolidColorBrush(BrowserTextColor);
        public static Brush ApplicationBackgroundBrush => new SolidColorBrush(ApplicationBackgroundColor);
        public static Brush TabItemUnselectedBrush => new SolidColorBrush(Pick(225, 45));
        public static Brush TabItemUnselectedForegroundBrush => new SolidColorBrush(Pick(80, 190));
    }

    /// <summary>Shows the wait cursor while it lives; Dispose restores the cursor it replaced.</summary>
    public sealed class WpfWaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WpfWaitCursor()
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previous;
        }
    }
}
