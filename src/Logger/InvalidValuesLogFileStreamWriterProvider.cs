using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Shared.Logging.Logger
{
    /// <summary>
    /// Creates/closes and maintains invalid messages log files
    /// </summary>
    public class InvalidValuesLogFileStreamWriterProvider : IInvalidValuesLogFileStreamWriterProvider, IDisposable
    {
        /// <summary>
        /// Flag indicating resource has been disposed
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// Tracked invalid message log file paths
        /// </summary>
        private List<string> TrackedLogFilePaths { get; set; } = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidValuesLogFileStreamWriterProvider"/> class.  
        /// </summary>
        /// <param name="logger"></param>
        public InvalidValuesLogFileStreamWriterProvider(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Logger instance
        /// </summary>
        private ILogger Logger { get; }

        /// <summary>
        /// Creates invalid message log file writer
        /// </summary>
        /// <param name="invalidLogFilePath"></param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        /// <exception cref="IOException"></exception>
        /// <exception cref="Exception"></exception>
        public StreamWriter NewStreamWriter(string invalidLogFilePath)
        {
            try
            {
                // Create truncates any existing file at this path. Read sharing lets other readers
                // open the file while it is written. AutoFlush writes each entry straight to disk,
                // so a file still empty at dispose never received an entry.
                var rVal = new StreamWriter(new FileStream(invalidLogFilePath, FileMode.Create,
                    FileAccess.Write, FileShare.Read))
                {
                    AutoFlush = true
                };

                // The path is tracked only after the file opened, so failed attempts are never
                // cleaned up. The caller owns and must close the returned writer.
                TrackedLogFilePaths.Add(invalidLogFilePath);
                return rVal;
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as a plain Exception; the original type is kept as the
                // inner exception.
                throw new Exception("Error creating log file writer.", ex);
            }
        }

        /// <summary>
        /// Dipose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose implementation
        /// </summary>
        /// <remarks>
        /// This code added to correctly implement the disposable pattern.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                //For the duration of the application, we only track this data if invalid settings encountered, so we'll clean up the empty files here at the end
                foreach (string logFilePath in TrackedLogFilePaths)
                {
                    try
                    {
                        FileInfo fInfo = new FileInfo(logFilePath);
                        // A repeated or already removed path fails the Exists check and is
                        // skipped; files holding any entry are kept.
                        if (fInfo.Exists && fInfo.Length == 0)
                        {
                            fInfo.Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed delete, such as on a file whose writer is still open, is only
                        // warned about, so the remaining files are still processed.
                        Logger.Warn($"Unable to clean up empty invalid value log file '{logFilePath}'. EXCEPTION: {ex.Message}");
                    }
                }

                if (disposing)
                {
                    TrackedLogFilePaths = null;
                }

                // Set last, so a second Dispose does nothing.
                _disposedValue = true;
            }
        }
    }
}
