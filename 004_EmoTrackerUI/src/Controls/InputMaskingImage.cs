/*
 * Makes an Image hit-testable only where its bitmap is visibly opaque: the hit point is scaled
 * from rendered size to the pixel grid, that one pixel's alpha is read, and an alpha of 10 or more
 * counts as a hit.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace EmoTracker.UI.Controls
{
    public class InputMaskingImage : Image
    {
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            try
            {
                var source = Source as System.Windows.Media.Imaging.BitmapSource;
                // For example, a hit at X=200 on a 200-wide element over a 100-pixel bitmap scales
                // to 100, which is clamped to 99.
                int x = Math.Min((int)((hitTestParameters.HitPoint.X / ActualWidth) * source.PixelWidth), source.PixelWidth - 1);
                int y = Math.Min((int)((hitTestParameters.HitPoint.Y / ActualHeight) * source.PixelHeight), source.PixelHeight - 1);

                byte[] pixels = new byte[4];
                new System.Windows.Media.Imaging.FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0).CopyPixels(new System.Windows.Int32Rect(x, y, 1, 1), pixels, 4, 0);

                // The pixel is copied as BGRA whatever the source's format, so the fourth byte is
                // alpha.
                var alpha = pixels[3];
                return alpha >= 10 ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null;
            }
            catch { }
            return null;
        }
    }
}
