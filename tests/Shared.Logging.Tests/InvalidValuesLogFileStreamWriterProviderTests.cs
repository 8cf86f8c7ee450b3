/*
 * Checks the invalid-values log writer provider against real files in a new temp folder for each
 * test; the class Dispose removes that folder with everything in it. The tests cover opening a
 * writer over an existing file and a failed open. They also cover the provider's Dispose sweep of
 * paths it handed writers for: empty files are deleted, while written files and vanished ones are
 * left alone without warnings. An undeletable file yields exactly one warning, and the sweep still
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Shared.Logging.Logger;
using Xunit;

namespace Shared.Logging.Tests
{
    public class InvalidValuesLogFileStreamWriterProviderTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly RecordingLogger _logger = new RecordingLogger();

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void NewStreamWriterTruncatesAndWritesStraightToDisk()
        {
            string path = Path.Combine(_folder, "a.log");
            File.WriteAllText(path, "an earlier, longer content");
            IInvalidValuesLogFileStreamWriterProvider provider = new InvalidValuesLogFileStreamWriterProvider(_logger);

            using (StreamWriter writer = provider.NewStreamWriter(path))
            {
                writer.WriteLine("entry");
                // Reading through a second stream while the writer is still open shows the line
                // reached the disk without a flush from the test, and the shorter result shows the
                // earlier content was truncated.
                using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                Assert.Equal("entry" + Environment.NewLine, reader.ReadToEnd());
            }
        }

        [Fact]
        public void NewStreamWriterFailureIsWrappedAndNotTracked()
        {
            string path = Path.Combine(_folder, "missing", "a.log");
            var provider = new InvalidValuesLogFileStreamWriterProvider(_logger);

            // Assert.Throws requires exactly the base Exception type, not a derived one.
            Exception ex = Assert.Throws<Exception>(() => provider.NewStreamWriter(path));

            Assert.Equal("Error creating log file writer.", ex.Message);
            Assert.IsType<DirectoryNotFoundException>(ex.InnerException);
            // This empty file sits at the path that failed, so it surviving Dispose shows the
            // failed path was never recorded.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Create(path).Close();
            provider.Dispose();
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void DisposeDeletesOnlyEmptyFilesAndSkipsGoneOrRepeatedPaths()
        {
            string written = Path.Combine(_folder, "written.log");
            string empty = Path.Combine(_folder, "empty.log");
            string gone = Path.Combine(_folder, "gone.log");
            var provider = new InvalidValuesLogFileStreamWriterProvider(_logger);
            using (StreamWriter writer = provider.NewStreamWriter(written))
            {
                writer.WriteLine("entry");
            }
            provider.NewStreamWriter(empty).Close();
            // Opening the same path twice must not cause an error or warning when Dispose runs.
            provider.NewStreamWriter(empty).Close();
            provider.NewStreamWriter(gone).Close();
            // The file is removed before Dispose, which must then skip it quietly.
            File.Delete(gone);

            provider.Dispose();
            // A second Dispose must also add no warnings.
            provider.Dispose();

            Assert.True(File.Exists(written));
            Assert.False(File.Exists(empty));
            Assert.Empty(_logger.Warnings);
        }

        [Fact]
        public void DisposeWarnsOfAFailedDeleteAndGoesOn()
        {
            // An immutable file (chattr +i, which root may set on this machine's ext4) can't be deleted.
            string locked = Path.Combine(_folder, "locked.log");
            string empty = Path.Combine(_folder, "empty.log");
            var provider = new InvalidValuesLogFileStreamWriterProvider(_logger);
            provider.NewStreamWriter(locked).Close();
            provider.NewStreamWriter(empty).Close();
            // An exit code of 0 confirms the flag was set before the sweep runs.
            Assert.Equal(0, Chattr("+i", locked));
            try
            {
                provider.Dispose();
            }
            finally
            {
                // Clearing the flag in finally lets the class Dispose delete the folder even if
                // the assertions fail.
                Chattr("-i", locked);
            }

            // One warning names the locked path in quotes, and the empty file is still deleted.
            Assert.Contains($"'{locked}'", Assert.Single(_logger.Warnings));
            Assert.False(File.Exists(empty));
        }

        private static int Chattr(string flag, string path)
        {
            using Process process = Process.Start("chattr", new[] { flag, path });
            process.WaitForExit();
            return process.ExitCode;
        }

        private class RecordingLogger : ILogger
        {
            public List<string> Warnings { get; } = new List<string>();

            public void Warn(string message)
            {
                Warnings.Add(message);
            }
        }
    }
}
