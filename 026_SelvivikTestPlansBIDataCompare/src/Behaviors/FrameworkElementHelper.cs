/*
 * Produces a snapshot of a framework element as a slightly transparent Image, used as the picture
 * shown under the pointer while a row is dragged. The element is painted through a VisualBrush
 * into a DrawingVisual, which is rendered onto a bitmap the size of the element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    public static class FrameworkElementHelper
    {
        public static Image ToImage(this FrameworkElement element, Transform transform)
        {
            Image img = new Image();
            // Sizes are truncated, so an element 120.7 wide yields a bitmap 120 pixels wide.
            int width = (int)element.ActualWidth;
            int height = (int)element.ActualHeight;
            // At 96 DPI one bitmap pixel matches one device-independent unit.
            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            // render control content
            VisualBrush vb = new VisualBrush(element);
            // The brush keeps its natural size instead of stretching to fill the rectangle.
            vb.Stretch = Stretch.None;

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                ctx.DrawRectangle(vb, null, new Rect(new Point(0, 0), new Point(element.ActualWidth, element.ActualHeight)));
            }

            bmp.Render(dv);
            img.Source = bmp;
            img.Opacity = 0.85;

            return img;
        }
    }
}
