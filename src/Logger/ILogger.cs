namespace Shared.Logging.Logger
{
    /// <summary>
    /// Logger handed in by the library's caller
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a warning
        /// </summary>
        /// <param name="message"></param>
        void Warn(string message);
    }
}
