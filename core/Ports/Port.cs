using Tides.Core.Maps;

namespace Tides.Core.Ports
{
    public class Port
    {
        readonly string sid;

        public string Name { get; set; }
        public Coordinate Coordinate { get; set; }

        /// <summary>
        /// One known high water (unix seconds); the others follow every 12 h 25 m 14 s. A user
        /// port has none of its own: it uses its reference port's.
        /// </summary>
        public long HighWaterRef { get; }

        public Port(string sid, string name, Coordinate coordinate, long highWaterRef)
        {
            this.sid = sid;
            Name = name;
            Coordinate = coordinate;
            HighWaterRef = highWaterRef;
        }

        public string GetSID()
        {
            return sid;
        }
    }

    /// <summary>
    /// A port the user made, with a height offset (in the depth unit) from its standard
    /// reference port.
    /// </summary>
    public class UserPort : Port
    {
        public float HeightOffset { get; set; }
        public Port ReferencePort { get; set; }

        public UserPort(string sid, string name, Coordinate coordinate, float heightOffset, Port referencePort) : base(sid, name, coordinate, 0)
        {
            HeightOffset = heightOffset;
            ReferencePort = referencePort;
        }
    }
}
