using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tides.Tests
{
    /// <summary>
    /// Gives a test its own data folder: HOME is the Personal folder the core stores use.
    /// </summary>
    static class CoreTestHome
    {
        public static string Fresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tides-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Use(folder);
            return folder;
        }

        public static void Use(string folder)
        {
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
        }
    }
}
