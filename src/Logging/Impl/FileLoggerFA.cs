/*
 * Builds FileLogger instances from configuration properties and caches one per logger name. Every
 * logger is given the single file path fixed when the adapter is constructed. The level and the
 * two display flags fall back to defaults when they are missing or can't be parsed.
 */
namespace ZALNERA.SSO.Utility.Logging.Impl
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Web;

    public sealed class FileLoggerFA : ILoggerFactoryAdapter
    {
        private readonly string _fileName;
        private readonly Hashtable _logs = Hashtable.Synchronized(new Hashtable());
        private readonly LogLevel _Level = LogLevel.All;
        private readonly bool _showDateTime = true;
        private readonly bool _showLogName = true;
        private readonly string _dateTimeFormat = string.Empty;

        public FileLoggerFA(NameValueCollection properties)
        {
            try
            {
                this._Level = (LogLevel)Enum.Parse(typeof(LogLevel), properties["level"], true);
            }
            catch (Exception)
            {
                this._Level = LogLevel.All;
            }

            try
            {
                // bool.Parse accepts only "true" or "false", in any letter case; anything else,
                // including a missing value, keeps the default true.
                this._showDateTime = bool.Parse(properties["showDateTime"]);
            }
            catch (Exception)
            {
                this._showDateTime = true;
            }

            try
            {
                this._showLogName = bool.Parse(properties["showLogName"]);
            }
            catch (Exception)
            {
                this._showLogName = true;
            }

            this._dateTimeFormat = properties["dateTimeFormat"];

            try
            {
                // The path is the log folder under the site root plus "sso", the current date as
                // yyyy-MM-dd and ".log". The date is read once, so the name chosen at construction
                // is the one handed to every logger on later days.
                string strDirectoryName = HttpContext.Current.Server.MapPath("/") + @"log\";

                this._fileName = strDirectoryName + "sso" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            }
            catch (Exception)
            {
                // Outside a web request HttpContext.Current is null, the lookup throws, and the
                // file name is left empty.
                this._fileName = string.Empty;
            }
        }

        public ILogger GetLogger(Type type)
        {
            return this.GetLogger(type.FullName);
        }

        public ILogger GetLogger(string name)
        {
            ILogger result = this._logs[name] as ILogger;
            if (result == null)
            {
                result = new FileLogger(this._fileName, name, this._Level, this._showDateTime, this._showLogName, this._dateTimeFormat);
                this._logs[name] = result;
            }
            return result;
        }
    }
}
