// Stand-in for the maker's WPF helpers, which are not here.
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Raltanex.WPFUtils
{
    public static class WPFHelpers
    {
        public static BitmapImage ImageToBitmapImage(this System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
