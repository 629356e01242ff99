// Stand-in for SkiaSharp.Views.Forms: a Forms view drawn by the app with SkiaSharp. InvalidateSurface() raises
// PaintSurface at once on a real SKSurface of the view's size (Width/Height, else WidthRequest/HeightRequest, else
// 100 x 100), as the renderer does on its next frame.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public void InvalidateSurface()
        {
            // Sized in view units; real SkiaSharp gives device pixels unless IgnorePixelScaling is
            // set.
            var info = new SKImageInfo(SizeOf(Width, WidthRequest), SizeOf(Height, HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        private static int SizeOf(double size, double request)
        {
            return (int)Math.Ceiling(size > 0 ? size : request > 0 ? request : 100);
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
