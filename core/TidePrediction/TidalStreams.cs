using System;
using System.Collections.Generic;
using Tides.Core.Helpers;
using Tides.Core.Ports;
using Tides.Core.User;

namespace Tides.Core.TidePrediction
{
    /// <summary>
    /// A tidal-stream station (Data/streams.json). sID is its reference port's SID; the arrays
    /// hold the spring and neap rates (knots) and directions (degrees true) for the 13 hours
    /// from HW-6 to HW+6.
    /// </summary>
    public class TidalStreamPoint
    {
        public string sID, name;
        public float[] spring = new float[13], neap = new float[13];
        public int[] direction = new int[13];
    }

    /// <summary>
    /// The flow at a station for one time.
    /// </summary>
    public class TideStream
    {
        /// <summary>
        /// Whole hours from the nearest high water at the reference port (-6..6).
        /// </summary>
        public int refOffsetHours;
        public long timeRef;
        public float rate;
        public int direction;
        public string portName = "";

        /// <summary>
        /// "Dover HW+3", "Dover HW-4", "Dover HW". The app asks only for the string without the time.
        /// </summary>
        public string PortString(bool withTime)
        {
            return portName + " HW" + (refOffsetHours == 0 ? "" : refOffsetHours.ToString("+0;-0"));
        }

        /// <summary>
        /// "ddd dd MMM" then the UTC time of timeRef: " HH:mm", or " hh:mmtt" (lower case) when the
        /// time preference is AMPM. The time is always the last 6 or 7 characters.
        /// </summary>
        public override string ToString()
        {
            return TimeUtils.returnDateTime(timeRef).ToString("ddd dd MMM") + " " + TimeUtils.TimeStringFromTimestamp(timeRef, Preferences.Time == Preferences.TIME.AMPM);
        }
    }

    /// <summary>
    /// High waters are computed from one known high water per standard port, stepped by the mean
    /// lunar semidiurnal period; springs from one known spring tide, stepped by half a synodic
    /// month.
    /// </summary>
    public static class TidalStreams
    {
        const long HighWaterPeriod = 12 * 3600 + 25 * 60 + 14;
        const double HalfSynodicMonth = 29.530589 * 86400 / 2;
        /// <summary>
        /// The new moon of 11 Jan 2024, 11:57 UTC.
        /// </summary>
        const long KnownSpring = 1704974220;

        static List<TidalStreamPoint> stations;

        /// <summary>
        /// 1 at springs, 0 at neaps; set by CalculateNeapSpringFraction.
        /// </summary>
        public static double SpringNeapsFraction;

        public static List<TidalStreamPoint> TidalStreamStations => stations ?? (stations = Storage.Data<List<TidalStreamPoint>>("streams.json"));

        public static void CalculateNeapSpringFraction(long unixTime)
        {
            SpringNeapsFraction = (1 + Math.Cos(2 * Math.PI * (unixTime - KnownSpring) / HalfSynodicMonth)) / 2;
        }

        /// <summary>
        /// The next count high waters at or after unixTime. A user port uses its reference port's.
        /// </summary>
        public static List<long> NextHighWaters(Port port, long unixTime, int count)
        {
            long known = HighWaterRef(port);
            long next = known + (long)Math.Ceiling((unixTime - known) / (double)HighWaterPeriod) * HighWaterPeriod;
            var highWaters = new List<long>();
            for (int i = 0; i < count; i++)
                highWaters.Add(next + i * HighWaterPeriod);
            return highWaters;
        }

        /// <summary>
        /// The flow at the station for unixTime: its hour from the nearest high water at the
        /// reference port, and the rate between neaps and springs. A station with no reference
        /// port gives HW and no rate.
        /// </summary>
        public static TideStream FlowForStream(TidalStreamPoint point, long unixTime, bool snapToHour)
        {
            Port port = Ports.Ports.GetInstance().GetPortByID(point.sID);
            var stream = new TideStream { timeRef = unixTime };
            if (port != null)
            {
                long known = HighWaterRef(port);
                long nearest = known + (long)Math.Round((unixTime - known) / (double)HighWaterPeriod) * HighWaterPeriod;
                stream.refOffsetHours = (int)Math.Round((unixTime - nearest) / 3600.0, MidpointRounding.AwayFromZero);
                stream.portName = port.Name;
            }
            int hour = stream.refOffsetHours + 6;
            CalculateNeapSpringFraction(stream.timeRef);
            stream.rate = (float)(point.neap[hour] + (point.spring[hour] - point.neap[hour]) * SpringNeapsFraction);
            stream.direction = point.direction[hour];
            return stream;
        }

        static long HighWaterRef(Port port)
        {
            return port is UserPort userPort ? userPort.ReferencePort.HighWaterRef : port.HighWaterRef;
        }
    }
}
