using System.IO;

namespace Shared.Logging.Logger
{
    /// <summary>
    /// Creates invalid messages log file writers
    /// </summary>
    public interface IInvalidValuesLogFileStreamWriterProvider
    {
        /// <summary>
        /// Creates invalid message log file writer
        /// </summary>
        /// <param name="invalidLogFilePath"></param>
        /// <returns></returns>
        StreamWriter NewStreamWriter(string invalidLogFilePath);
    }
}
