/*
 * Extension method that turns a System.Drawing Icon into a WPF ImageSource from its Win32 handle,
 * taking the whole icon at its own size.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TValueApp.Desktop.Views
{
    public static class SystemImageHelper
    {
        public static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
