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
            var bmpImageSource = ToBitmapSource(bitmap);
            return new Image { Source = bmpImageSource };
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
            BitmapSource bitSrc = null!;
            // GetHbitmap creates a GDI bitmap owned by the caller; the finally block deletes it
            // whether or not conversion succeeds.
            IntPtr ip = source.GetHbitmap();
            try
            {
                bitSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    ip,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                // A Win32Exception yields null, so callers must handle a null result.
                bitSrc = null!;
            }
            finally
            {
                NativeMethods.DeleteObject(ip);
            }

            return bitSrc;
        }
    }
}
