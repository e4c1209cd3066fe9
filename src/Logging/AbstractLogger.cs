/*
 * Sends every Debug, Info, Warn, Error and Fatal call, with or without an exception, through one
 * private gate, WriteIfEnabled. That gate asks the subclass's IsLevelEnabled first and calls the
 * subclass's Write only when the level passes. A subclass therefore decides only two things: the
 * threshold and where output goes. The Is…Enabled properties use the same check, so a caller can
 * test a level before building an expensive message. Close keeps no state of its own and only
 * forwards to the OnClose hook.
 */
namespace ZALNERA.SSO.Utility.Logging
{
    using System;

    /// <summary>
    /// 日志对象基类：先按级别判断，可写时再交给 Write
    /// </summary>
    public abstract class AbstractLogger : ILogger
    {
        #region 属性
        /// <summary>
        /// 可否调试
        /// </summary>
        public bool IsDebugEnabled
        {
            // This is the same test WriteIfEnabled makes, so true here means a Debug call will
            // reach Write.
            get { return this.IsLevelEnabled(LogLevel.Debug); }
        }

        /// <summary>
        /// 可否警告
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return this.IsLevelEnabled(LogLevel.Warn); }
        }

        /// <summary>
        /// 可否错误
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return this.IsLevelEnabled(LogLevel.Error); }
        }

        /// <summary>
        /// 是否致命
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return this.IsLevelEnabled(LogLevel.Fatal); }
        }
        #endregion

        #region 方法
        public void Debug(object message)
        {
            // The one-argument overloads pass a null exception, so every Write implementation must
            // accept e being null.
            this.Debug(message, null);
        }

        public void Debug(object message, Exception e)
        {
            this.WriteIfEnabled(LogLevel.Debug, message, e);
        }

        public void Info(object message)
        {
            this.Info(message, null);
        }

        public void Info(object message, Exception e)
        {
            this.WriteIfEnabled(LogLevel.Info, message, e);
        }

        public void Warn(object message)
        {
            this.Warn(message, null);
        }

        public void Warn(object message, Exception e)
        {
            this.WriteIfEnabled(LogLevel.Warn, message, e);
        }

        public void Error(object message)
        {
            this.Error(message, null);
        }

        public void Error(object message, Exception e)
        {
            this.WriteIfEnabled(LogLevel.Error, message, e);
        }

        public void Fatal(object message)
        {
            this.Fatal(message, null);
        }

        public void Fatal(object message, Exception e)
        {
            this.WriteIfEnabled(LogLevel.Fatal, message, e);
        }

        /// <summary>
        /// 关闭日志对象
        /// </summary>
        public void Close()
        {
            // Close only runs OnClose, so calling it twice runs the hook twice.
            this.OnClose();
        }

        /// <summary>
        /// 关闭时释放资源，由子类重写
        /// </summary>
        protected virtual void OnClose()
        {
        }

        /// <summary>
        /// 指定级别是否可写
        /// </summary>
        /// <param name="level"></param>
        protected abstract bool IsLevelEnabled(LogLevel level);

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="e"></param>
        protected abstract void Write(LogLevel level, object message, Exception e);

        private void WriteIfEnabled(LogLevel level, object message, Exception e)
        {
            // Filtering happens here, before any formatting, so a rejected level costs only this
            // one check.
            if (this.IsLevelEnabled(level))
            {
                this.Write(level, message, e);
            }
        }
        #endregion
    }
}
