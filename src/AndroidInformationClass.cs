/*
 * Holds one shared static SVG field and two interfaces for activities that supply a dialog builder
 * or a date callback.
 */
using SkiaSharp.Extended.Svg;

namespace Tides.Droid
{
    public static class AndroidInformationClass
    {
        public static SKSvg svg;
    }

    interface IBuilderActivity
    {
        AndroidX.AppCompat.App.AlertDialog.Builder ReturnBuilder();
    }

    interface IDateSelectableActivity
    {
        System.Action<System.DateTime> ReturnDateTimeDelegate();
    }
}
