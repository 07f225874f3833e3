namespace Tides.Core
{
    public static class Config
    {
        public const int MAX_FAVOURITES = 10;
    }

    /// <summary>
    /// Platform file access, set by the app where it needs one.
    /// </summary>
    public interface IFileIO
    {
    }
}
