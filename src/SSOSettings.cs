/*
 * Holds the single sign-on options, read from appSettings through ConfigSettings.GetAppSetting
 * once, when the static instance is built. Later changes to the configuration are not seen. The
 * cookie-domain setting is JSON and is turned into a dictionary keyed by domain name.
 */
using System.Collections.Generic;

namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// 单点登录配置，从 appSettings 读取一次
    /// </summary>
    public class SSOSettings
    {
        /// <summary>
        /// This field is set during type initialisation, so an exception in the constructor reaches
        /// callers as a TypeInitializationException on first access.
        /// </summary>
        private static readonly SSOSettings _Instance = new SSOSettings();

        /// <summary>
        /// 单例
        /// </summary>
        public static SSOSettings Instance
        {
            get { return _Instance; }
        }

        private SSOSettings()
        {
            this.LocalModelSource = ConfigSettings.GetAppSetting("LocalModelSource");
            bool useProxyUrl;
            // TryParse leaves false for a missing or unparsable value, so only text such as "true"
            // turns the proxy on.
            bool.TryParse(ConfigSettings.GetAppSetting("UseProxyUrl"), out useProxyUrl);
            this.UseProxyUrl = useProxyUrl;
            this.ProxyUrl = ConfigSettings.GetAppSetting("ProxyUrl");

            string cookieDomains = ConfigSettings.GetAppSetting("CookieDomains");
            // An empty setting gives an empty dictionary rather than null. Otherwise the whole
            // value is parsed as JSON.
            this.CookieDomains = string.IsNullOrEmpty(cookieDomains)
                ? new Dictionary<string, CookieDomain>()
                : OptionMananger.Instance.FromJson<Dictionary<string, CookieDomain>>(cookieDomains);
        }

        /// <summary>
        /// 数据存储模式（SSO、AD、DB）
        /// </summary>
        public string LocalModelSource { get; private set; }

        /// <summary>
        /// 是否通过代理地址返回
        /// </summary>
        public bool UseProxyUrl { get; private set; }

        /// <summary>
        /// 代理地址
        /// </summary>
        public string ProxyUrl { get; private set; }

        /// <summary>
        /// 单点登录的域，键为域名
        /// </summary>
        public Dictionary<string, CookieDomain> CookieDomains { get; private set; }
    }
}
