/*
 * Checks TideAtlas's view matrix directly, without a device: how an image is fitted to a screen,
 * and how a drag and a pinch change the fit. Points are mapped through getMatrix, so every
 * expected value is in screen pixels.
 */
using SkiaSharp;
using Tides.Core;
using Xunit;

namespace Tides.Tests
{
    public class CoreAtlasTests
    {
        [Fact]
        public void TideAtlas_FitsTheImageToTheScreen()
        {
            // A 50x50 image on a 100x200 screen scales by 2 to fill the width and is centred
            // vertically: (200 - 100) / 2 = 50 down.
            SKMatrix m = new TideAtlas(100, 200, 50, 50).getMatrix();
            Assert.Equal(new SKPoint(0, 50), m.MapPoint(0, 0));
            Assert.Equal(new SKPoint(100, 150), m.MapPoint(50, 50));
        }

        [Fact]
        public void TideAtlas_PansAndZoomsAboutTheFingers()
        {
            var atlas = new TideAtlas(100, 100, 100, 100);
            atlas.MapTouchBegan(new[] { new TouchEvent(10, 10, 1, new SKSize(100, 100)) });
            atlas.MapTouchMove(new[] { new TouchEvent(30, 20, 1, new SKSize(100, 100)) });
            Assert.Equal(new SKPoint(20, 10), atlas.getMatrix().MapPoint(0, 0));

            // The image point under the pinch centre (50,50) must still be there once the pinch
            // has doubled the scale.
            SKPoint underMid = atlas.getMatrix().Invert().MapPoint(50, 50);
            atlas.MapPinchDown(new[] { new TouchEventPinch(40, 50, 60, 50) });
            atlas.MapPinchMove(new[] { new TouchEventPinch(30, 50, 70, 50) });
            SKMatrix m = atlas.getMatrix();
            Assert.Equal(2, m.ScaleX, 4);
            Assert.Equal(50, m.MapPoint(underMid).X, 3);
            Assert.Equal(50, m.MapPoint(underMid).Y, 3);
        }
    }
}
