using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SL
{
    public static class DragAdorner
    {
        /// <summary>
        /// Decodes a base64 image (app icon, photo thumbnail) sent by the phone; null when there
        /// is none.
        /// </summary>
        public static ImageSource ConvertImage(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
