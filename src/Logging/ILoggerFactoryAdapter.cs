namespace ZALNERA.SSO.Utility.Logging
{
    using System;

    /// <summary>
    /// 日志工厂适配器
    /// </summary>
    public interface ILoggerFactoryAdapter
    {
        /// <summary>
        /// 按类型获取日志对象
        /// </summary>
        /// <param name="type"></param>
        ILogger GetLogger(Type type);

        /// <summary>
        /// 按名称获取日志对象
        /// </summary>
        /// <param name="name"></param>
        ILogger GetLogger(string name);
    }
}
