/*
 * Builds each log entry as one text line: optional time, the level in brackets, an optional logger
 * name, the message and any exception. The line is appended to the configured file, or printed to
 * the console when no file name was given. Levels below the threshold never get here, because
 * AbstractLogger calls IsLevelEnabled before Write. Every setting is fixed in the constructor. One
 * static lock serialises output from all instances.
 */
namespace ZALNERA.SSO.Utility.Logging.Impl
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 文件日志：每条日志一行，追加到日志文件；没有文件名时写到控制台
    /// </summary>
    public class FileLogger : AbstractLogger
    {
        /// <summary>
        /// This lock is static, so every FileLogger in the process waits on the same lock, even
        /// loggers writing to different files.
        /// </summary>
        private static readonly object _syncObject = new object();

        private readonly string _fileName = string.Empty;
        private readonly string _logName = string.Empty;
        private readonly LogLevel _currentLogLevel = LogLevel.All;
        private readonly bool _showDateTime = true;
        private readonly bool _showLogName = true;
        private readonly string _dateTimeFormat = string.Empty;

        public FileLogger(string fileName, string logName, LogLevel logLevel, bool showDateTime, bool showLogName, string dateTimeFormat)
        {
            this._fileName = fileName;
            this._logName = logName;
            this._currentLogLevel = logLevel;
            this._showDateTime = showDateTime;
            this._showLogName = showLogName;
            this._dateTimeFormat = dateTimeFormat;
        }

        #region ILog Members
        /// <summary>
        /// 按时间、级别、日志名、消息、异常的顺序拼成一行
        /// </summary>
        protected override void Write(LogLevel level, object message, Exception e)
        {
            StringBuilder line = new StringBuilder();
            if (this._showDateTime)
            {
                DateTime now = DateTime.Now;
                // A null or empty format falls back to DateTime's default ToString, which follows
                // the current culture.
                line.Append(string.IsNullOrEmpty(this._dateTimeFormat) ? now.ToString() : now.ToString(this._dateTimeFormat)).Append(' ');
            }

            // Appending the enum writes its name, for example "[Error] ".
            line.Append('[').Append(level).Append("] ");
            if (this._showLogName)
            {
                line.Append(this._logName).Append(" - ");
            }

            line.Append(message);
            if (e != null)
            {
                // The exception is appended through its ToString, so the type name and message
                // follow the message on the same line, for example "shown
                // System.InvalidOperationException: bad".
                line.Append(' ').Append(e);
            }

            lock (_syncObject)
            {
                // Both branches end the entry with exactly one line break: Console.WriteLine adds
                // it here, and the file branch appends Environment.NewLine itself.
                if (string.IsNullOrEmpty(this._fileName))
                {
                    Console.WriteLine(line);
                    return;
                }

                // Missing folders are created before the append, so the first write to a new log
                // path does not fail for lack of a directory.
                Directory.CreateDirectory(Path.GetDirectoryName(this._fileName));
                File.AppendAllText(this._fileName, line.Append(Environment.NewLine).ToString());
            }
        }

        /// <summary>
        /// 级别大于等于配置的级别时可写
        /// </summary>
        protected override bool IsLevelEnabled(LogLevel level)
        {
            // Example: with the threshold at Warn (3), Info (2) is dropped and Error (4) passes.
            // All (0) lets every level through.
            return level >= this._currentLogLevel;
        }
        #endregion
    }
}
