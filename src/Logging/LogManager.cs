/*
 * Keeps one logger factory adapter for the whole process and passes every GetLogger request to it.
 * The adapter is created on the first request. That request reads the "logging" configuration
 * section, resolves the adapter type from it and constructs the adapter with the whole section as
 * its argument. Later calls reuse the stored instance.
 */
namespace ZALNERA.SSO.Utility.Logging
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using ZALNERA.SSO.Utility.Logging.Impl;

    /// <summary>
    /// 日志管理：按配置节 logging 创建一个日志工厂适配器并保留，之后由它提供日志对象
    /// </summary>
    public static class LogManager
    {
        private static readonly object _syncObject = new object();
        private static ILoggerFactoryAdapter _adapter;

        #region 方法
        /// <summary>
        /// 按类型获取日志对象
        /// </summary>
        /// <param name="type"></param>
        public static ILogger GetLogger(Type type)
        {
            return Adapter.GetLogger(type);
        }

        /// <summary>
        /// 当前的日志工厂适配器，首次使用时创建
        /// </summary>
        private static ILoggerFactoryAdapter Adapter
        {
            get
            {
                // The lock ensures only one adapter is created when callers arrive together, and
                // every later call still takes the lock.
                lock (_syncObject)
                {
                    if (_adapter == null)
                    {
                        LogSetting setting = ReadSetting();
                        // The adapter type needs a public constructor taking a
                        // NameValueCollection. If construction throws, _adapter stays null and the
                        // next call tries again.
                        _adapter = (ILoggerFactoryAdapter)Activator.CreateInstance(setting.FactoryAdapterType, setting.Properties);
                    }
                    return _adapter;
                }
            }
        }

        /// <summary>
        /// 读取配置节 logging：factoryAdapter 为适配器类型，整个集合为适配器的属性；
        /// 没有配置时使用 FileLoggerFA
        /// </summary>
        private static LogSetting ReadSetting()
        {
            // A missing section becomes an empty collection, which selects FileLoggerFA.
            NameValueCollection properties = ConfigurationManager.GetSection("logging") as NameValueCollection ?? new NameValueCollection();
            string factoryAdapter = properties["factoryAdapter"];
            // Passing true makes an unknown type name throw instead of returning null.
            Type factoryAdapterType = string.IsNullOrEmpty(factoryAdapter) ? typeof(FileLoggerFA) : Type.GetType(factoryAdapter, true);
            return new LogSetting(factoryAdapterType, properties);
        }
        #endregion
    }
}
