using System;
using System.IO;
using Xunit;

// Windows Forms and the documenter's static state are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SSISDocumenter.Tests
{
    static class Packages
    {
        public static readonly string Here = Path.GetDirectoryName(typeof(Packages).Assembly.Location);

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ssisdoc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Data/Orders.dtsx written into folder as name, saved at the given protection level.
        /// </summary>
        public static string Copy(string folder, string name, int level = 0)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, File.ReadAllText(Path.Combine(Here, "Data", "Orders.dtsx"))
                .Replace("\"ProtectionLevel\">0<", "\"ProtectionLevel\">" + level + "<"));
            return path;
        }
    }
}
