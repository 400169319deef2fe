// Stand-in for the Svg2Xaml library, which no package registry serves. Only the call that
// ConfiguratorUI makes is here; the rendering is done by the Svg package.
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Svg;

namespace Svg2Xaml
{
    public static class SvgReader
    {
        /// <summary>
        /// Renders the SVG document in the stream to a bitmap and returns it as a WPF image.
        /// </summary>
        public static ImageSource Load(Stream stream)
        {
            SvgDocument document = SvgDocument.Open<SvgDocument>(stream);
            using (System.Drawing.Bitmap bitmap = document.Draw())
            {
                MemoryStream png = new MemoryStream();
                bitmap.Save(png, ImageFormat.Png);
                png.Position = 0;
                return BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
