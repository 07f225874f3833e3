namespace Tides.Core.TideGraph
{
    /// <summary>
    /// The tide graph's shared settings.
    /// </summary>
    public class TideGraph
    {
        static TideGraph instance;

        /// <summary>
        /// The depth line drawn on the graph when the max depth preference is on.
        /// </summary>
        public float MaxDepthLevel { get; private set; }

        public static TideGraph GetInstance()
        {
            return instance ?? (instance = new TideGraph());
        }

        public void setMaxDepthLevel(float level)
        {
            MaxDepthLevel = level;
        }
    }
}
