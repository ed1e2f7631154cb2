/*
 * Finds the checkout root by walking up from the base directory to the folder that holds
 * CQTools.sln, and builds the sample schema path from it. It also creates uniquely named temporary
 * folders for the tests.
 */
using System;
using System.IO;

namespace Tests
{
    /// <summary>Files of the checkout that the tests read, and a fresh temporary folder.</summary>
    static class Paths
    {
        public static readonly string Root = FindRoot();

        public static readonly string SampleSchema =
            Path.Combine(Root, "stubs", "cqload", "repository", "SAMPLE", "Tracking.txt");

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CQTools.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static string NewTempFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call makes a new, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "cqtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
