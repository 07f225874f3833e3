namespace Tides.Core
{
    public static class Config
    {
        public const int MAX_FAVOURITES = 10;
    }

    /// <summary>
    /// Platform file access: the type of AtlasActivity.FileIO, which nothing sets.
    /// </summary>
    public interface IFileIO
    {
    }
}
