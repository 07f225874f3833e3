using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Tides.Core.Helpers
{
    /// <summary>
    /// The file storage the persisting classes share: JSON files in the Personal folder, and the
    /// read-only data files shipped in the Data folder beside the assembly.
    /// </summary>
    public static class Storage
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Read on every call: the host may move the data folder (another device or test run).
        /// On Linux this is $HOME/Documents; DoNotVerify gives it before it exists.
        /// </summary>
        public static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>
        /// True when a store loaded from another folder (or never loaded) and must load again;
        /// loadedFrom then becomes the current folder. Every store checks this on each access.
        /// </summary>
        public static bool Stale(ref string loadedFrom)
        {
            string folder = Folder;
            if (folder == loadedFrom)
                return false;
            loadedFrom = folder;
            return true;
        }

        /// <summary>
        /// The stored value, or empty when nothing was saved yet.
        /// </summary>
        public static T Load<T>(string file, T empty)
        {
            string path = Path.Combine(Folder, file);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), options) : empty;
        }

        public static void Save<T>(string file, T value)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, file), JsonSerializer.Serialize(value, options));
        }

        /// <summary>
        /// A data file copied to the output's Data folder by the build.
        /// </summary>
        public static T Data<T>(string file)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)), options);
        }

        public static void Swap<T>(List<T> list, int indexOne, int indexTwo)
        {
            T item = list[indexOne];
            list[indexOne] = list[indexTwo];
            list[indexTwo] = item;
        }
    }
}
