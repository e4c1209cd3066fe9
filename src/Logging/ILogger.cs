namespace ZALNERA.SSO.Utility.Logging
{
    using System;

    /// <summary>
    /// 基本日志对象
    /// </summary>
    public interface ILogger
    {
        #region 属性
        /// <summary>
        /// 可否调试
        /// </summary>
        bool IsDebugEnabled { get; }
        /// <summary>
        /// 可否警告
        /// </summary>
        bool IsWarnEnabled { get; }
        /// <summary>
        /// 可否错误
        /// </summary>
        bool IsErrorEnabled { get; }
        /// <summary>
        /// 是否致命
        /// </summary>
        bool IsFatalEnabled { get; }
        #endregion

        #region 方法

        #region 写调试
        /// <summary>
        /// 写调试信息
        /// </summary>
        /// <param name="message"></param>
        void Debug(object message);
        /// <summary>
        /// 写调试信息和错误
        /// </summary>
        /// <param name="message"></param>
        /// <param name="e"></param>
        void Debug(object message, Exception e);
        #endregion
        #region 写消息
        /// <summary>
        /// 写消息
        /// </summary>
        /// <param name="message"></param>
        void Info(object message);
        /// <summary>
        /// 写入错误
        /// </summary>
        /// <param name="message"></param>
        void Info(object message, Exception e);
        #endregion
        #region 写警告
        /// <summary>
        /// 写警告
        /// </summary>
        /// <param name="message"></param>
        void Warn(object message);
        /// <summary>
        /// 写错误信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="e"></param>
        void Warn(object message, Exception e);
        #endregion
        #region 写错误
        /// <summary>
        /// 写错误信息
        /// </summary>
        /// <param name="message"></param>
        void Error(object message);
        /// <summary>
        /// 写错误信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="e"></param>
        void Error(object message, Exception e);
        #endregion
        #region 写致命错误
        /// <summary>
        /// Each Is...Enabled property lets callers skip building an expensive message. There is no
        /// IsInfoEnabled, so Info calls cannot be checked this way.
        /// </summary>
        void Fatal(object message);
        void Fatal(object message, Exception e);
        #endregion

        #endregion
    }
}
