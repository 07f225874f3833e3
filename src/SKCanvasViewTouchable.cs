/*
 * Turns raw Android touch events on a SkiaSharp canvas view into the ITouchable events that the
 * core code subscribes to. Both constructors call Initialize, which attaches one Touch handler
 * that sorts each MotionEvent by its action value. Single-finger presses, moves and lifts become
 * arrays of TouchEvent carrying position, pressure and canvas size. Once two or more pointers are
 * down, presses and moves are reported instead as one TouchEventPinch built from the first two
 * pointers. When one of two fingers lifts, the remaining finger is re-reported as a fresh touch
 * begin.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using SkiaSharp.Views.Android;
using System;
using Tides.Core;

namespace Tides.Droid
{
    public class SKCanvasViewTouchable : SKCanvasView, ITouchable
    {

        /// <summary>
        /// Listeners are optional: every raise uses a null-conditional invoke, so an event with no
        /// subscriber is skipped.
        /// </summary>
        public event TouchBegan OnTouchBegin;

        public event TouchMoved OnTouchMove;

        public event TouchStopped OnTouchStop;

        public event TouchPinchDown OnTouchPinchDown;

        public event TouchPinchMove OnTouchPinchMove;

        public SKCanvasViewTouchable(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SKCanvasViewTouchable(Context context) : base(context)
        {
            Initialize();
        }
        
        public void Initialize()
        {
            // The action is compared unmasked, so PointerDown and PointerUp match the pointer at
            // index 0, and Pointer2Down and Pointer2Up match the one at index 1; actions for a
            // third or later pointer match no branch and raise nothing.
            Touch += (s, e) =>
            {
                //get the number of pointers
                int pointerCount = e.Event.PointerCount;

                if (e.Event.Action == MotionEventActions.Down || (e.Event.Action == MotionEventActions.PointerDown) || e.Event.Action == MotionEventActions.Pointer2Down)
                {
                    if (pointerCount > 1)
                    {
                        // A pinch takes only pointers 0 and 1, so with three fingers down the
                        // third is ignored.
                        TouchEventPinch[] touches = new TouchEventPinch[1];
                        touches[0] = new TouchEventPinch(e.Event.GetX(0), e.Event.GetY(0), e.Event.GetX(1), e.Event.GetY(1));
                        OnTouchPinchDown?.Invoke(touches);
                    }
                    else
                    {
                        //make a touch store
                        TouchEvent[] touches = new TouchEvent[e.Event.PointerCount];
                        //cycle through all the pointers to get their info
                        for (int i = 0; i < e.Event.PointerCount; i++)
                        {
                            var tX = e.Event.GetX(i);
                            var tY = e.Event.GetY(i);
                            var tP = e.Event.GetPressure(i);

                            touches[i] = new TouchEvent(tX, tY, tP, CanvasSize);
                        }
                        if (touches.Length > 0)
                        {
                            OnTouchBegin?.Invoke(touches);
                        }
                    }
                }
                else if (e.Event.Action == MotionEventActions.Move)
                {
                    // Each move chooses between pinch and single-touch reporting from how many
                    // pointers are down at that moment.
                    if (pointerCount > 1)
                    {
                        TouchEventPinch[] touches = new TouchEventPinch[1];
                        touches[0] = new TouchEventPinch(e.Event.GetX(0), e.Event.GetY(0), e.Event.GetX(1), e.Event.GetY(1));
                        OnTouchPinchMove?.Invoke(touches);
                    }
                    else
                    {
                        TouchEvent[] touches = new TouchEvent[e.Event.PointerCount];
                        //cycle through all the pointers to get their info
                        for (int i = 0; i < e.Event.PointerCount; i++)
                        {
                            var tX = e.Event.GetX(i);
                            var tY = e.Event.GetY(i);
                            var tP = e.Event.GetPressure(i);

                            touches[i] = new TouchEvent(tX, tY, tP, CanvasSize);
                        }
                        if (touches.Length > 0)
                        {
                            OnTouchMove?.Invoke(touches);
                        }
                    }
                }
                else if (e.Event.Action == MotionEventActions.Cancel || e.Event.Action == MotionEventActions.Up)
                {
                    // Up and Cancel end the gesture whatever the pointer count, so all pointers
                    // are reported through OnTouchStop and there is no separate pinch-stop event.
                    TouchEvent[] touches = new TouchEvent[e.Event.PointerCount];
                    //cycle through all the pointers to get their info
                    for (int i = 0; i < e.Event.PointerCount; i++)
                    {
                        var tX = e.Event.GetX(i);
                        var tY = e.Event.GetY(i);
                        var tP = e.Event.GetPressure(i);

                        touches[i] = new TouchEvent(tX, tY, tP, CanvasSize);
                    }
                    if (touches.Length > 0)
                    {
                        OnTouchStop?.Invoke(touches);
                    }
                }
                else if (e.Event.Action == MotionEventActions.PointerUp)
                {

                    // PointerCount still includes the lifting finger here. For example, with two
                    // fingers down and index 0 lifting, the count is 2 and index 1 is the finger
                    // that stays, so it is sent as a new OnTouchBegin and single-finger tracking
                    // resumes from its position.
                    if (pointerCount > 1)
                    {
                        TouchEvent[] touches = new TouchEvent[1];
                        var tX = e.Event.GetX(1);
                        var tY = e.Event.GetY(1);
                        var tP = e.Event.GetPressure(1);
                        touches[0] = new TouchEvent(tX, tY, tP, CanvasSize);

                        OnTouchBegin?.Invoke(touches);
                    }
                }
                else if (e.Event.Action == MotionEventActions.Pointer2Up)
                {

                    // This mirrors the case above: index 1 is lifting, so index 0 is the finger
                    // that stays and restarts as a touch begin.
                    if (pointerCount > 1)
                    {
                        TouchEvent[] touches = new TouchEvent[1];
                        var tX = e.Event.GetX(0);
                        var tY = e.Event.GetY(0);
                        var tP = e.Event.GetPressure(0);
                        touches[0] = new TouchEvent(tX, tY, tP, CanvasSize);

                        OnTouchBegin?.Invoke(touches);
                    }
                }
            };
        }
    }
}
