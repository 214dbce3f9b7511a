/*
 * Adds an extension that turns a Windows Forms Icon into a WPF ImageSource by going through a GDI
 * bitmap handle, then frees that handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneNor
{
    internal static class IconUtilities
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(this Icon icon)
        {
            IntPtr hBitmap;
            using (Bitmap bitmap = icon.ToBitmap())
            {
                hBitmap = bitmap.GetHbitmap();
            }

            ImageSource wpfBitmap =
                Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

            // The caller owns the HBITMAP returned by GetHbitmap and has to release it. If the
            // release fails, the Win32 error captured through SetLastError is thrown.
            if (!DeleteObject(hBitmap))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return wpfBitmap;
        }
    }
}
