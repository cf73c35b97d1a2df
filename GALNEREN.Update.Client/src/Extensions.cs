/*
 * Converts a System.Drawing icon into a WPF ImageSource by wrapping its native handle.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GALNEREN.Update.Client
{
    static class Extensions
    {
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // Int32Rect.Empty takes the whole icon, and empty size options keep its native size.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
              icon.Handle,
              System.Windows.Int32Rect.Empty,
              System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
