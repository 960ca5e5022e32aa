// Stand-in for SkiaSharp.Views.Forms (not served here): a canvas view that paints on a real SkiaSharp raster
// surface of its size when it is invalidated and when the host lays it out at a new size, and keeps what it painted.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) => (Surface, Info) = (surface, info);
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>What the last PaintSurface painted, for the host to show without painting again.</summary>
        public SKBitmap LastPainted { get; private set; }

        public void InvalidateSurface()
        {
            if (Width < 1 || Height < 1) return;
            var info = new SKImageInfo((int)Width, (int)Height);
            var painted = new SKBitmap(info);
            using (SKSurface surface = SKSurface.Create(info, painted.GetPixels(), info.RowBytes))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
            LastPainted?.Dispose();
            LastPainted = painted;
        }

        protected override void OnSizeAllocated(double width, double height) => InvalidateSurface();
    }
}
