using System;
using System.Diagnostics;
using System.IO;
using Shared.Logging.Instrumentation;
using Shared.Logging.Logger;

namespace Shared.Logging.Example
{
    /// <summary>
    /// Uses the library as a caller does: run as `dotnet run --project example -- FOLDER`.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Writes two log files in the folder, then pairs a root activity with the earlier one.
        /// </summary>
        public static void Main(string[] args)
        {
            string folder = args[0];
            using (var provider = new InvalidValuesLogFileStreamWriterProvider(new ConsoleLogger()))
            {
                using (StreamWriter first = provider.NewStreamWriter(Path.Combine(folder, "first.log")))
                using (StreamWriter second = provider.NewStreamWriter(Path.Combine(folder, "second.log")))
                {
                    first.WriteLine("invalid value: 42");
                }
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                Console.WriteLine($"Left in folder: {Path.GetFileName(file)}");
            }

            Activity parent = new Activity("parent").Start();
            Activity.Current = null;
            Activity root = new Activity("root").Start();
            using (new RootActivity(root, parent))
            {
            }
            Console.WriteLine($"Current activity: {Activity.Current.OperationName}; root stopped: {root.IsStopped}");
        }

        /// <summary>
        /// The caller's logger, handed into the library.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void Warn(string message)
            {
                Console.WriteLine($"WARN: {message}");
            }
        }
    }
}
