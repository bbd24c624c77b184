/*
 * Persists a window's size and position as user-scoped settings under a caller-given key, and
 * restores them with a minimum-size floor and an on-screen check. Load belongs before the window
 * is first shown, since WindowStartupLocation only acts then; Save writes all four values and
 * persists them.
 */
using System.Configuration;
using System.Windows;

namespace Autodesk.iLogic.UI.Utility
{
    public class WpfWindowSettings : ApplicationSettingsBase
    {
        public WpfWindowSettings(string name): base(name) {}
        
        [UserScopedSetting]
        [DefaultSettingValue("0.0")]
        public double Width
        {
            get => (double)this[nameof(Width)];
            set => this[nameof(Width)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.0")]
        public double Height
        {
            get => (double)this[nameof(Height)];
            set => this[nameof(Height)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.0")]
        public double Left
        {
            get => (double)this[nameof(Left)];
            set => this[nameof(Left)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.0")]
        public double Top 
        {
            get => (double)this[nameof(Top)];
            set => this[nameof(Top)] = value;
        }

        internal void LoadSettingsToWindow(Window window)
        {
            var savedHeight = Height;
            var height = savedHeight;
            // A saved height below the minimum, including the default 0.0, becomes MinHeight plus
            // 50: with MinHeight 300 the window opens 350 tall.
            if (height < window.MinHeight)
            {
                height = window.MinHeight + 50;
            }
            window.Height = height;

            var width = Width;
            if (width < window.MinWidth)
            {
                width = window.MinWidth + 50;
            }
            window.Width = width;

            // A saved height of zero means nothing was saved yet, so the startup location is left
            // as the window already set it.
            if (savedHeight > 0)
            {
                // The center uses the saved Width and Height, not the clamped values applied
                // above.
                var x = Left + Width / 2;
                var y = Top + Height / 2;
                var p = new Point(x, y);
                if (WpfUtil.PointIsOnVisibleScreen(p))
                {
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                    window.Left = Left;
                    window.Top = Top;
                }
                else
                {
                    // An off-screen center, for example after a monitor was removed, falls back to
                    // centering on the owner.
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
        }

        internal void SaveSettingsFromWindow(Window window)
        {
            Height = window.Height;
            Width = window.Width;
            Left = window.Left;
            Top = window.Top;
            Save();
        }
    }
}
