/*
 * Renders a string as a QR code image for WPF. QRCoder builds the module matrix at
 * error-correction level Q and draws it as a GDI+ bitmap at 100 pixels per module. The bitmap's
 * GDI handle is then converted to a BitmapSource.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace py.Utils
{
    internal class CreateEr
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 创建二维码
        /// </summary>
        /// <param name="url"></param>
        public static ImageSource Create(string url)
        {
            //实例化二维码生成器
            var qrGenerator = new QRCodeGenerator();
            //生成二维码数据
            var qrCode = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            QRCode code = new QRCode(qrCode);
            //绘制二维码图片
            using var bitmap = code.GetGraphic(pixelsPerModule: 100); //传入二维码二维数组
            // GetHbitmap allocates a GDI object that the garbage collector does not free;
            // DeleteObject below releases it once the WPF copy exists.
            IntPtr hBitmap = bitmap.GetHbitmap(); //传入句柄
            ImageSource source = Imaging.CreateBitmapSourceFromHBitmap(
                bitmap: hBitmap,
                IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions
                    .FromEmptyOptions()); //固定格式
            DeleteObject(hBitmap);
            return source;
        }
    }
}
