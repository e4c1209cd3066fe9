/*
 * Writes log entries into a database through ADO.NET interfaces whose connection class is chosen
 * at run time from a type name. Write builds a LoggingEvent under a lock and hands it to
 * SendBuffer. SendBuffer reconnects when the cached connection is missing or not open, runs the
 * configured command once per event inside a transaction, and then calls Close. Each configured
 * parameter name is filled by FormatValue, which maps a fixed set of names to event fields and
 * falls back to DBNull. GetTypeFromString resolves the connection class, and OnClose releases the
 * cached command and connection.
 */
namespace ZALNERA.SSO.Utility.Logging.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    /// <summary>
    /// The constructor only stores settings and opens nothing, so the database connection is made
    /// by the first Write; level filtering is answered by IsLevelEnabled.
    /// </summary>
    public class DBLogger : AbstractLogger
    {
        private readonly string _logName = string.Empty;
        /// <summary>
        /// Minimum level a call must reach to be written; compared in IsLevelEnabled.
        /// </summary>
        private readonly LogLevel _currentLogLevel = LogLevel.All;
        private readonly string _dateTimeFormat = string.Empty;
        private readonly bool _hasDateTimeFormat = false;

        /// <summary>
        /// Connection and command are cached across writes and shared by every call on this
        /// instance, which is why Write takes a lock.
        /// </summary>
        private IDbConnection m_dbConnection;
        private IDbCommand m_dbCommand;
        private string m_connectionString;
        private string m_connectionType;
        private string m_commandText;
        private CommandType m_commandType;
        private bool m_useTransactions;
        private bool m_reconnectOnError;

        /// <summary>
        /// Parameter names that SendBuffer binds for each event, in list order; a name gets a value
        /// other than DBNull only if it matches a case in FormatValue.
        /// </summary>
        protected List<string> m_parameters;

        /// <summary>
        /// Stores the settings only: the connection type string is resolved and the connection
        /// opened by the first SendBuffer. Transactions are switched on and the command is treated
        /// as plain text.
        /// </summary>
        public DBLogger(string logName, LogLevel logLevel, string dateTimeFormat, string connectionType, string connectionString, string commandText, List<string> parameters)
        {
            this._logName = logName;
            this._currentLogLevel = logLevel;
            this._dateTimeFormat = dateTimeFormat;
            if (this._dateTimeFormat != null && this._dateTimeFormat.Length > 0)
            {
                this._hasDateTimeFormat = true;
            }

            this.m_connectionType = connectionType;
            this.m_connectionString = connectionString;
            this.m_commandText = commandText;

            this.m_useTransactions = true;
            this.m_commandType = CommandType.Text;

            this.m_parameters = parameters;
            this.m_reconnectOnError = false;
        }

        private List<LoggingEvent> bufferEvents = new List<LoggingEvent>();

        #region ILog Members
        /// <summary>
        /// Builds one event stamped with local time and sends it at once; the lock keeps concurrent
        /// calls on the same logger from using the cached connection and command at the same time.
        /// </summary>
        protected override void Write(LogLevel level, object message, Exception e)
        {
            lock (this)
            {
                LoggingEvent loggingEvent = new LoggingEvent();
                loggingEvent.Level = level;
                loggingEvent.Logger = this._logName;
                loggingEvent.DateTime = DateTime.Now;
                loggingEvent.ExceptionObject = e;

                // A message of the form user^text is split at the first caret: "u1^login ok" gives
                // UserName "u1" and message "login ok", and "a^b^c" gives "a" and "b^c". Without a
                // caret the original object is kept and UserName stays null.
                string _message = message.ToString();
                if (_message.IndexOf("^") >= 0)
                {
                    loggingEvent.UserName = _message.Split('^')[0];
                    loggingEvent.MessageObject = _message.Substring(_message.IndexOf("^") + 1);
                }
                else
                {
                    loggingEvent.MessageObject = message;
                }

                // Wrapped in a one-element array because SendBuffer works on batches of events.
                this.SendBuffer(new LoggingEvent[] { loggingEvent });
            }
        }

        /// <summary>
        /// A level is written when its enum value compares greater than or equal to the configured
        /// level.
        /// </summary>
        protected override bool IsLevelEnabled(LogLevel level)
        {
            return level >= this._currentLogLevel;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes the cached command before closing the connection. Failures are printed to the
        /// console, not thrown, and both fields are set to null so the next SendBuffer builds them
        /// again.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if (this.m_dbCommand != null)
            {
                try
                {
                    this.m_dbCommand.Dispose();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("当释放缓存的命令对象时出现异常:{0}", ex);
                }
                this.m_dbCommand = null;
            }

            if (this.m_dbConnection != null)
            {
                try
                {
                    this.m_dbConnection.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("当释放缓存的连接对象时出现异常:{0}", ex);
                }
                this.m_dbConnection = null;
            }
        }
        #endregion // IDisposable Members

        /// <summary>
        /// Reconnects when there is no open connection, then writes all events in one transaction:
        /// any failure rolls the whole batch back and is printed, not thrown.
        /// </summary>
        protected void SendBuffer(LoggingEvent[] events)
        {
            if (this.m_dbConnection == null || this.m_dbConnection.State != ConnectionState.Open)
            {
                Console.WriteLine(@"AdoNetAppender: Attempting to reconnect to database. Current Connection State: " + 
                    (this.m_dbConnection == null ? "<null>" : this.m_dbConnection.State.ToString()));

                // The connection is built first because the command is created from it; if opening
                // fails the connection stays null and the write below is skipped without an error.
                this.InitializeDatabaseConnection();
                this.InitializeDatabaseCommand();
            }


            if (this.m_dbConnection != null && this.m_dbConnection.State == ConnectionState.Open)
            {
                // A failed insert or commit is rolled back and printed; a failure of the rollback
                // itself is swallowed so the original error is the one reported.
                if (this.m_useTransactions)
                {
                    IDbTransaction dbTran = null;
                    try
                    {
                        dbTran = this.m_dbConnection.BeginTransaction();
                        this.SendBuffer(dbTran, events);
                        dbTran.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (dbTran != null)
                        {
                            try
                            {
                                dbTran.Rollback();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        Console.WriteLine("不能插入到数据库中:{0}", ex);
                    }
                }
                else
                {
                    this.SendBuffer(null, events);
                }

                // Close is called after every attempt made on an open connection, whether it
                // committed or rolled back.
                Close();
            }
        }

        /// <summary>
        /// 使用特定的事务把特定的事件日志记录到数据库中。
        /// </summary>
        /// <param name="dbTran">事务对象。</param>
        /// <param name="events">要记录的事件。</param>
        protected virtual void SendBuffer(IDbTransaction dbTran, LoggingEvent[] events)
        {
            // With no command, because creation or Prepare failed, nothing is executed and the
            // caller's transaction commits with no rows.
            if (this.m_dbCommand != null)
            {
                if (dbTran != null)
                {
                    this.m_dbCommand.Transaction = dbTran;
                }

                // The same command object serves every event: parameter values are overwritten in
                // place and the command runs once per event.
                foreach (LoggingEvent logEvent in events)
                {
                    foreach (string param in this.m_parameters)
                    {
                        this.FormatValue(m_dbCommand, param, logEvent);
                    }

                    this.m_dbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 填充命令中的命令类型参数--取自日志--来用于日志的上下文。
        /// </summary>
        /// <param name="command">命令。</param>
        /// <param name="paramName">参数名字。</param>
        /// <param name="loggingEvent">日志对象。</param>
        /// <returns></returns>
        public virtual void FormatValue(IDbCommand command, string paramName, LoggingEvent loggingEvent)
        {
            IDbDataParameter param = null;
            // Parameters are created on first use and found by name afterwards, so the command
            // ends up with one parameter per configured name and later events only replace the
            // values.
            if (command.Parameters.Contains(paramName))
            {
                param = (IDbDataParameter)command.Parameters[paramName];
            }
            else
            {
                param = command.CreateParameter();

                param.ParameterName = paramName;
                command.Parameters.Add(param);
            }

            // Names that FormatValue does not know yield null, which is sent as DBNull.
            object value = this.FormatValue(paramName, loggingEvent);
            if (value == null)
            {
                value = DBNull.Value;
            }

            // A parameter is reused across events, so once set to DateTime this DbType stays on it
            // for later events too.
            if (value.GetType() == typeof(System.DateTime))
            {
                param.DbType = DbType.DateTime;
            }

            param.Value = value;
        }

        public object FormatValue(string paramName, LoggingEvent loggingEvent)
        {
            object result = null;
            switch (paramName)
            {
                case "@id":
                    result = System.Guid.NewGuid();
                    break;

                case "@level":
                    result = loggingEvent.Level;
                    break;

                case "@datetime":
                    result = loggingEvent.DateTime;
                    break;

                case "@logger":
                    result = loggingEvent.Logger;
                    break;

                case "@UserId":
                    result = loggingEvent.UserName;
                    break;

                case "@message":
                    // Messages longer than 4000 characters are cut to the first 4000 and stored
                    // back on the event as a string, so a 5000-character message is both written
                    // and kept as 4000 characters.
                    if (loggingEvent.MessageObject.ToString().Length > 4000) loggingEvent.MessageObject = loggingEvent.MessageObject.ToString().Substring(0, 4000);
                    result = loggingEvent.MessageObject;
                    break;

                case "@exception":
                    // Gets the exception's full ToString text, stack trace included, cut to 4000
                    // characters, and an empty string rather than null when there is no exception.
                    if (loggingEvent.ExceptionObject != null)
                    {
                        var exMsg = loggingEvent.ExceptionObject.ToString();
                        if (exMsg.Length > 4000) exMsg = exMsg.Substring(0, 4000);
                        result = exMsg;
                    }
                    else
                    {
                        result = string.Empty;
                    }
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Throws nothing: it drops any cached command and connection, creates a new connection
        /// from the resolved type, sets the stored connection string and opens it. On any failure
        /// the error is printed and the connection left null.
        /// </summary>
        private void InitializeDatabaseConnection()
        {
            try
            {
                if (this.m_dbCommand != null)
                {
                    try
                    {
                        this.m_dbCommand.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("当释放缓存的命令对象时出现异常:{0}", ex);
                    }
                    this.m_dbCommand = null;
                }

                if (this.m_dbConnection != null)
                {
                    try
                    {
                        this.m_dbConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("当释放缓存的连接对象时出现异常:{0}", ex);
                    }
                    this.m_dbConnection = null;
                }

                // Activator needs a public parameterless constructor on the resolved type, and the
                // cast throws if the type does not implement IDbConnection; both cases land in the
                // catch below.
                this.m_dbConnection = (IDbConnection)Activator.CreateInstance(ResolveConnectionType());
                this.m_dbConnection.ConnectionString = this.m_connectionString;
                this.m_dbConnection.Open();
            }
            catch (Exception ex)
            {
                Console.WriteLine("不能打开数据库连接:{0}", ex);
                this.m_dbConnection = null;
            }
        }

        /// <summary>
        /// Does nothing without a connection. It creates a fresh command bound to the connection
        /// and prepares it; if creation or Prepare throws, the command is disposed and left null,
        /// which turns the later write into a no-op.
        /// </summary>
        private void InitializeDatabaseCommand()
        {
            if (this.m_dbConnection != null)
            {
                try
                {
                    if (this.m_dbCommand != null)
                    {
                        try
                        {
                            this.m_dbCommand.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("当释放缓存的命令对象时出现异常:{0}", ex);
                        }
                        this.m_dbCommand = null;
                    }

                    this.m_dbCommand = this.m_dbConnection.CreateCommand();
                    this.m_dbCommand.CommandText = this.m_commandText;
                    this.m_dbCommand.CommandType = this.m_commandType;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("不能创建数据库命令{0}:{1}", this.m_commandText, ex);

                    if (this.m_dbCommand != null)
                    {
                        try
                        {
                            this.m_dbCommand.Dispose();
                        }
                        catch
                        {
                        }

                        this.m_dbCommand = null;
                    }
                }

                if (this.m_dbCommand != null)
                {
                    try
                    {
                    }
                    catch
                    {
                        try
                        {
                            this.m_dbCommand.Dispose();
                        }
                        catch
                        {
                        }

                        this.m_dbCommand = null;
                    }
                }

                if (this.m_dbCommand != null)
                {
                    try
                    {
                        // A failed Prepare discards the command rather than keeping an unprepared
                        // one.
                        this.m_dbCommand.Prepare();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            this.m_dbCommand.Dispose();
                        }
                        catch
                        {
                        }

                        this.m_dbCommand = null;
                    }
                }
            }
        }

        /// <summary>
        /// 解析特定的类型的连接。
        /// </summary>
        /// <returns>类型。</returns>
        /// <remarks>
        /// <para>
        /// 默认实现试图解析此继承者所给的<see cref="P:ConnectionType"/>属性的类型。
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">类型不能被解析。</exception>
        protected virtual Type ResolveConnectionType()
        {
            // Resolves the stored type name with throwOnError set to true, prints any failure and
            // rethrows it to InitializeDatabaseConnection, which catches it and leaves the
            // connection null.
            try
            {
                return GetTypeFromString(m_connectionType, true, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("创建数据库连接类型时出现异常:{0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Searches relative to the assembly of whatever method calls this overload, as reported by
        /// Assembly.GetCallingAssembly.
        /// </summary>
        public static Type GetTypeFromString(string typeName, bool throwOnError, bool ignoreCase)
        {
            // Attempt to load from the callers assembly
            return GetTypeFromString(Assembly.GetCallingAssembly(), typeName, throwOnError, ignoreCase);
        }

        /// <summary>
        /// A name containing a comma is treated as assembly-qualified and passed straight to
        /// Type.GetType. A name without one is looked up first in relativeAssembly, then in each
        /// assembly loaded in the current AppDomain, and the first match is returned. If nothing
        /// matches it throws TypeLoadException when throwOnError is set and returns null otherwise.
        /// </summary>
        public static Type GetTypeFromString(Assembly relativeAssembly, string typeName, bool throwOnError, bool ignoreCase)
        {
            if (typeName.IndexOf(',') == -1)
            {
                // Attempt to load the type from the relative assembly
                Type type = relativeAssembly.GetType(typeName, false, ignoreCase);
                if (type != null)
                {
                    return type;
                }

                Assembly[] loadedAssemblies = null;
                try
                {
                    // If listing the loaded assemblies is denied, the search has covered only
                    // relativeAssembly.
                    loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                }
                catch (System.Security.SecurityException)
                {
                    // Insufficient permissions to get the list of loaded assemblies
                }

                if (loadedAssemblies != null)
                {
                    // Search the loaded assemblies for the type
                    foreach (Assembly assembly in loadedAssemblies)
                    {
                        type = assembly.GetType(typeName, false, ignoreCase);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }

                if (throwOnError)
                {
                    throw new TypeLoadException("Could not load type [" + typeName + "]. Tried assembly [" + relativeAssembly.FullName + "] and all loaded assemblies");
                }

                return null;
            }
            else
            {
                // Includes assembly name, the type must be assembly qualified
                return Type.GetType(typeName, throwOnError, ignoreCase);
            }
        }
    }

    #region LoggingEvent
    //
    // 摘要:
    //     The internal representation of logging events. When an affirmative decision is made to log then a LoggingEvent
    //     instance is created.
    public class LoggingEvent
    {
        private DateTime dateTime;
        private LogLevel level;
        private string loggerName;
        private object messageObject;
        private System.Exception exceptionObject;
        private string userName;
        private string logger;

        public DateTime DateTime
        {
            get { return this.dateTime; }
            set { this.dateTime = value; }
        }

        public LogLevel Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        public string LoggerName
        {
            get { return this.loggerName; }
            set { this.loggerName = value; }
        }

        public object MessageObject
        {
            get { return this.messageObject; }
            set { this.messageObject = value; }
        }

        public System.Exception ExceptionObject
        {
            get { return this.exceptionObject; }
            set { this.exceptionObject = value; }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            // Taken from the part of the message before the first caret and bound to "@UserId";
            // null when the message has no caret.
            get { return this.userName; }
            set { this.userName = value; }
        }

        public string Logger
        {
            get { return this.logger; }
            set { this.logger = value; }
        }
    }
    #endregion
}
