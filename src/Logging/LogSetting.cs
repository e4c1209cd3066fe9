/*
 * Holds a factory adapter type together with the name/value properties meant for it; both are set
 * once in the constructor and are only read afterwards.
 */
namespace ZALNERA.SSO.Utility.Logging
{
    using System;
    using System.Collections.Specialized;

    internal class LogSetting
    {
        private readonly Type factoryAdapterType = null;
        private readonly NameValueCollection properties = null;

        public LogSetting(Type factoryAdapterType, NameValueCollection properties)
        {
            this.factoryAdapterType = factoryAdapterType;
            this.properties = properties;
        }

        public Type FactoryAdapterType
        {
            get
            {
                return this.factoryAdapterType;
            }
        }

        public NameValueCollection Properties
        {
            get
            {
                return this.properties;
            }
        }
    }
}
