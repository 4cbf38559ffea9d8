/*
 * Draws an icon image over a solid square of the system accent colour and saves the result as a
 * PNG in the roaming application data folder, returning its path. All the work runs synchronously
 * on the calling thread, and the returned task is already complete. AccentColorSet.ActiveSet must
 * supply a "SystemAccent" entry.
 */
using System;
using System.Threading.Tasks;

namespace CyraRa
{
    public static class RenderWin10Icon
    {
        public static Task<string> Render(string originalIconPath)
        {
            var bmp = new System.Windows.Media.Imaging.BitmapImage(new Uri(originalIconPath));
            var brush = new System.Windows.Media.SolidColorBrush(AccentColorSet.ActiveSet["SystemAccent"]);

            var v = new System.Windows.Media.DrawingVisual();
            using (var ctx = v.RenderOpen()) { 
                // The rectangle matches the source's pixel size, so the accent fill sits behind
                // every pixel and transparent parts of the icon show the accent colour.
                var rect = new System.Windows.Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight);
                ctx.DrawRectangle(brush, null, rect);
                ctx.DrawImage(bmp, rect);
            }

            // At 96 DPI one device-independent unit equals one pixel, so the output keeps the
            // source's pixel dimensions.
            var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(bmp.PixelWidth, bmp.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(v);

            var iconPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Slack",
                "accent_icon.png"
            );
            // FileMode.Create overwrites any earlier file, so every call replaces the same accent
            // icon.
            using (var fs = System.IO.File.Open(iconPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                encoder.Save(fs);
            }

            return Task.FromResult(iconPath);
        }
    }
}
