/*
 * Checks the tide arithmetic on fixed Unix timestamps. The tests cover the spring-neap fraction
 * over a lunar month and the next high waters, stepped by P from a port's reference high water.
 * They also check a tidal stream's hour offset, direction and rate, and a stream's time string in
 * both clock formats.
 */
using System;
using Tides.Core;
using Tides.Core.Ports;
using Tides.Core.TidePrediction;
using Tides.Core.User;
using Xunit;

namespace Tides.Tests
{
    public class CorePredictionTests
    {
        // The mean lunar semidiurnal period, and a spring tide: the new moon of 11 Jan 2024, 11:57 UTC.
        const long P = 12 * 3600 + 25 * 60 + 14, Spring = 1704974220;

        [Fact]
        public void SpringNeapFraction_IsOneAtSpringsAndZeroAtNeaps()
        {
            TidalStreams.CalculateNeapSpringFraction(Spring);
            Assert.Equal(1, TidalStreams.SpringNeapsFraction, 6);
            // A quarter of the 29.530589-day synodic month after springs is neaps, giving 0; half
            // a month on, it is springs again, giving 1.
            TidalStreams.CalculateNeapSpringFraction(Spring + (long)(29.530589 * 86400 / 4));
            Assert.Equal(0, TidalStreams.SpringNeapsFraction, 6);
            TidalStreams.CalculateNeapSpringFraction(Spring + (long)(29.530589 * 86400 / 2));
            Assert.Equal(1, TidalStreams.SpringNeapsFraction, 6);
        }

        [Fact]
        public void HighWaters_StepAndOffsetsWrapAtTheMiddle()
        {
            CoreTestHome.Fresh();
            Port dover = Ports.GetInstance().GetPortByID("dover");
            long hw = dover.HighWaterRef;
            // Starting one second after the reference high water skips it and returns the next
            // two, each P apart; starting exactly on it includes it.
            Assert.Equal(new[] { hw + P, hw + 2 * P }, TidalStreams.NextHighWaters(dover, hw + 1, 2));
            Assert.Equal(new[] { hw }, TidalStreams.NextHighWaters(dover, hw, 1));
            UserPort user = Ports.GetInstance().CreateNewUserPort("Port 0", dover.Coordinate, 0, dover);
            // A user port with the same reference and no height offset gets the same high waters
            // as its reference port, even 100 periods on.
            Assert.Equal(TidalStreams.NextHighWaters(dover, hw + 100 * P + 5, 3), TidalStreams.NextHighWaters(user, hw + 100 * P + 5, 3));

            TidalStreamPoint station = TidalStreams.TidalStreamStations.Find(s => s.sID == "dover");
            TideStream flow = TidalStreams.FlowForStream(station, hw + 10 * P + 3 * 3600, false);
            // At three hours after a high water the offset is +3, and the station tables are read
            // at offset + 6 = 9, so -6 would be index 0.
            Assert.Equal(3, flow.refOffsetHours);
            Assert.Equal("Dover HW+3", flow.PortString(false));
            Assert.Equal(station.direction[9], flow.direction);
            // The rate lies between the neap and spring values, scaled by the fraction computed
            // for this time.
            Assert.Equal(station.neap[9] + (station.spring[9] - station.neap[9]) * TidalStreams.SpringNeapsFraction, flow.rate, 4);
            Assert.Equal(-4, TidalStreams.FlowForStream(station, hw + 10 * P - 4 * 3600, false).refOffsetHours);
            // The nearest high water changes 6 h 12.6 m after one.
            Assert.Equal(6, TidalStreams.FlowForStream(station, hw + 6 * 3600 + 5 * 60, false).refOffsetHours);
            Assert.Equal(-6, TidalStreams.FlowForStream(station, hw + 6 * 3600 + 15 * 60, false).refOffsetHours);
            // A station with empty tables gives a zero rate and no exception.
            Assert.Equal(0, TidalStreams.FlowForStream(new TidalStreamPoint(), hw, false).rate);
        }

        [Fact]
        public void TideStreamString_EndsWithTheTimeInEitherFormat()
        {
            CoreTestHome.Fresh();
            long t = TimeUtils.ConvertDateTimeToTimestamp(new DateTime(2024, 1, 11, 15, 5, 0, DateTimeKind.Local));
            // A Local wall time converts to the same seconds as that wall time taken as UTC, so
            // the machine's time zone does not shift it.
            Assert.Equal(new DateTimeOffset(2024, 1, 11, 15, 5, 0, TimeSpan.Zero).ToUnixTimeSeconds(), t);
            var stream = new TideStream { timeRef = t };
            string day = new DateTime(2024, 1, 11).ToString("ddd dd MMM");
            Preferences.Time = Preferences.TIME.TWENTYFOUR;
            // The string is the short day plus the time: 15:05 in the 24-hour format, or 03:05pm
            // with a leading zero and a lower-case suffix in AMPM.
            Assert.Equal(day + " 15:05", stream.ToString());
            Preferences.Time = Preferences.TIME.AMPM;
            Assert.Equal(day + " 03:05pm", stream.ToString());
        }
    }
}
