using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace Autodesk.iLogic.UI.Utility
{
    /// <summary>
    /// Provide utility functions for working with art...
    /// </summary>
    public static class ImageUtil
    {
        public static Image ImageFromBitmap(System.Drawing.Bitmap bitmap)
        {
            // The returned Image has a null Source when conversion fails; see ToBitmapSource.
            return new Image { Source = ToBitmapSource(bitmap) };
        }
        /// <summary>
        /// Converts the specified bitmap to image source.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="BitmapSource"/>.
        /// </returns>
        public static BitmapSource ToBitmapSource(this System.Drawing.Bitmap source)
        {
            BitmapSource bitmapSource = null!;
            // GetHbitmap creates a GDI bitmap owned by the caller; the finally block deletes it
            // whether or not conversion succeeds.
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                // A Win32Exception yields null, so callers must handle a null result.
                bitmapSource = null!;
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }

            return bitmapSource;
        }
    }
}
