using System;
using SkiaSharp;

namespace Tides.Core
{
    public delegate void TouchBegan(TouchEvent[] touches);
    public delegate void TouchMoved(TouchEvent[] touches);
    public delegate void TouchStopped(TouchEvent[] touches);
    public delegate void TouchPinchDown(TouchEventPinch[] touches);
    public delegate void TouchPinchMove(TouchEventPinch[] touches);

    /// <summary>
    /// A view that reports one-finger touches and two-finger pinches.
    /// </summary>
    public interface ITouchable
    {
        event TouchBegan OnTouchBegin;
        event TouchMoved OnTouchMove;
        event TouchStopped OnTouchStop;
        event TouchPinchDown OnTouchPinchDown;
        event TouchPinchMove OnTouchPinchMove;
    }

    /// <summary>
    /// One finger's position; the atlas reads no pressure or canvas size.
    /// </summary>
    public class TouchEvent
    {
        public float x, y;

        public TouchEvent(float x, float y, float pressure, SKSize canvasSize)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class TouchEventPinch
    {
        public float x1, y1, x2, y2;

        public TouchEventPinch(float x1, float y1, float x2, float y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }
    }

    /// <summary>
    /// The pan and zoom of an atlas chart. The matrix starts with the whole image fitted and
    /// centred on the screen; a finger drag pans it, a pinch zooms about the fingers' midpoint.
    /// </summary>
    public class TideAtlas
    {
        SKMatrix matrix;
        SKPoint lastTouch;
        SKPoint lastMid;
        float lastDistance;

        public TideAtlas(int screenWidth, int screenHeight, int imageWidth, int imageHeight)
        {
            float scale = Math.Min(screenWidth / (float)imageWidth, screenHeight / (float)imageHeight);
            matrix = SKMatrix.CreateScale(scale, scale).PostConcat(SKMatrix.CreateTranslation((screenWidth - imageWidth * scale) / 2, (screenHeight - imageHeight * scale) / 2));
        }

        public SKMatrix getMatrix()
        {
            return matrix;
        }

        public void MapTouchBegan(TouchEvent[] touches)
        {
            lastTouch = new SKPoint(touches[0].x, touches[0].y);
        }

        public void MapTouchMove(TouchEvent[] touches)
        {
            var touch = new SKPoint(touches[0].x, touches[0].y);
            matrix = matrix.PostConcat(SKMatrix.CreateTranslation(touch.X - lastTouch.X, touch.Y - lastTouch.Y));
            lastTouch = touch;
        }

        public void MapPinchDown(TouchEventPinch[] touches)
        {
            lastMid = Mid(touches[0]);
            lastDistance = Distance(touches[0]);
        }

        /// <summary>
        /// The midpoint's move pans, and the change in finger distance scales about the new
        /// midpoint.
        /// </summary>
        public void MapPinchMove(TouchEventPinch[] touches)
        {
            SKPoint mid = Mid(touches[0]);
            float distance = Distance(touches[0]);
            matrix = matrix.PostConcat(SKMatrix.CreateTranslation(mid.X - lastMid.X, mid.Y - lastMid.Y));
            if (lastDistance > 0 && distance > 0)
            {
                float scale = distance / lastDistance;
                matrix = matrix.PostConcat(SKMatrix.CreateScale(scale, scale, mid.X, mid.Y));
            }
            lastMid = mid;
            lastDistance = distance;
        }

        static SKPoint Mid(TouchEventPinch p)
        {
            return new SKPoint((p.x1 + p.x2) / 2, (p.y1 + p.y2) / 2);
        }

        static float Distance(TouchEventPinch p)
        {
            return (float)Math.Sqrt((p.x2 - p.x1) * (p.x2 - p.x1) + (p.y2 - p.y1) * (p.y2 - p.y1));
        }
    }
}
