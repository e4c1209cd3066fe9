/*
 * Builds DBLogger instances from configuration properties and caches one per logger name. The
 * constructor reads the level, date format, connection settings and a comma-separated parameter
 * list once. GetLogger then returns the cached logger for a name or creates one that shares those
 * settings.
 */
namespace ZALNERA.SSO.Utility.Logging.Impl
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public sealed class DBLoggerFA : ILoggerFactoryAdapter
    {
        private readonly string _connectionString;
        private readonly string _connectionType;
        private readonly string _commandText;
        private readonly List<string> _parameters;
        private readonly Hashtable _logs = Hashtable.Synchronized(new Hashtable());
        private readonly LogLevel _Level = LogLevel.All;
        private readonly string _dateTimeFormat = string.Empty;

        public DBLoggerFA(NameValueCollection properties)
        {
            try
            {
                // Level names are parsed case-insensitively; a missing or unknown value falls back
                // to LogLevel.All.
                this._Level = (LogLevel)Enum.Parse(typeof(LogLevel), properties["level"], true);
            }
            catch (Exception)
            {
                this._Level = LogLevel.All;
            }

            this._dateTimeFormat = properties["dateTimeFormat"];

            this._connectionString = properties["connectionString"];
            this._connectionType = properties["connectionType"];
            this._commandText = properties["commandText"];

            string strParameters = properties["parameters"];
            this._parameters = new List<string>();
            // Names are split on commas without trimming, so "@id, @level" yields " @level", which
            // matches no FormatValue case and is bound to DBNull.
            this._parameters.AddRange(strParameters.Split(','));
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
                // Every logger created here is given the same parameter list instance.
                result = new DBLogger(name, this._Level, this._dateTimeFormat, this._connectionType, this._connectionString, this._commandText, this._parameters);
                this._logs[name] = result;
            }
            return result;
        }
    }
}
