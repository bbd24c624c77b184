/*
 * Helpers for WPF windows: walking up the visual tree, applying a font given in points, and
 * converting device-independent coordinates to device pixels so they can be tested against the
 * screens' working areas. Every position check ends in the System.Drawing.Point overload, which
 * uses Windows Forms' Screen.AllScreens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Control = System.Windows.Controls.Control;
using Point=System.Windows.Point;

namespace Autodesk.iLogic.UI.Utility
{
    /// <summary>
    /// Collect various functions for handling WPF windows
    /// </summary>
    public static class WpfUtil
    {
        /// <summary>
        /// Get the first parent from the 'current' element that matches type <typeparamref name="T"/>.  
        /// Return null if not found.
        /// </summary>
        public static T? FindAncestor<T>(DependencyObject current) where T: DependencyObject
        {
            do
            {
                // The starting element itself is tested first, so it is returned when it already
                // is a T.
                if (current is T match)
                {
                    return match;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
        public static void SetFont(Control control, string fontName, int deviceFontSize)
        {
            try
            {
                control.FontFamily = new FontFamily(fontName);
                // Converts points to WPF units at 96 per inch, so 9 becomes 12. Any exception is
                // swallowed; if only the size step fails, the new family stays set.
                control.FontSize = deviceFontSize * 96.0 / 72.0; // convert from device to WPF internal device well-known 96
            }
            catch { }
        }

        internal static System.Drawing.Point GetWindowDeviceCenterPoint(Window window)
        {
            // The center is built from Left, Top, Width and Height, not from ActualWidth or
            // ActualHeight.
            var p = new Point(window.Left + window.Width / 2, window.Top + window.Height / 2);
            return GetDevicePoint(window, p);
        }
        
        internal static System.Drawing.Point GetDevicePoint(Window window, Point p)
        {
            // The window must already have a presentation source; its matrix carries the window's
            // DPI scale, so at 150% (100, 200) becomes (150, 300), and the int casts drop any
            // fraction.
            var matrix = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
            var p1 = matrix.Transform(p);
            return new System.Drawing.Point((int)p1.X, (int)p1.Y);
        }

        internal static System.Drawing.Point GetDevicePoint(Point p)
        {
            // With no window to ask, a temporary HwndSource supplies a transform for the system
            // DPI and is disposed after use.
            using var presentationSource = new HwndSource(new HwndSourceParameters());
            var matrix = presentationSource.CompositionTarget.TransformToDevice;
            var p1 = matrix.Transform(p);
            return new System.Drawing.Point((int)p1.X, (int)p1.Y);
        }

        internal static bool WindowCenterIsOnVisibleScreen(Window window)
        {
            var p = new Point(window.Left + window.Width / 2, window.Top + window.Height / 2);
            return PointIsOnVisibleScreen(window, p);
        }

        internal static bool PointIsOnVisibleScreen(Window window, Point p)
        {
            return PointIsOnVisibleScreen(GetDevicePoint(window, p));
        }

        internal static bool PointIsOnVisibleScreen(Point p)
        {
            return PointIsOnVisibleScreen(GetDevicePoint(p));
        }
        
        internal static bool PointIsOnVisibleScreen(System.Drawing.Point devicePoint)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                // WorkingArea excludes taskbars and docked bars, so a point over the taskbar does
                // not count as visible.
                if (screen.WorkingArea.Contains(devicePoint))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
