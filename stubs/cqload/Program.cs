// Stand-in for cqload.exe, ClearQuest's command-line schema tool, which is not on these machines.
// It does exportschema only: instead of reading a schema repository over a database connection
// it copies <repository>/<dbset>/<schema>.txt to the given file. The repository is
// stubs/cqload/repository, found above the program's folder, or the folder that the environment
// variable CQLOAD_REPOSITORY names. Login and password are not checked.
using System;
using System.IO;

namespace CQLoad
{
    static class Program
    {
        static int Main(string[] args)
        {
            // exportschema -dbset <dbset> <login> <password> <schema> <file>
            if (args.Length != 7 || args[0] != "exportschema" || args[1] != "-dbset")
            {
                Console.Error.WriteLine("usage: cqload exportschema -dbset <dbset> <login> <password> <schema> <file>");
                return 2;
            }
            string repository = Environment.GetEnvironmentVariable("CQLOAD_REPOSITORY");
            if (string.IsNullOrEmpty(repository))
                repository = FindRepository();
            string dbset = Path.Combine(repository ?? "", args[2]);
            if (repository == null || !Directory.Exists(dbset))
            {
                Console.Error.WriteLine("unknown dbset: " + args[2]);
                return 1;
            }
            string schema = Path.Combine(dbset, args[5] + ".txt");
            if (!File.Exists(schema))
            {
                Console.Error.WriteLine("unknown schema: " + args[5]);
                return 1;
            }
            try
            {
                File.Copy(schema, args[6], true);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>The stubs/cqload/repository folder above the program's own folder.</summary>
        static string FindRepository()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "cqload", "repository");
                if (Directory.Exists(candidate))
                    return candidate;
            }
            return null;
        }
    }
}
