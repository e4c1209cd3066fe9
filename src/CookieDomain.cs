/*
 * Holds one configured cookie domain's settings: a name, a host pattern, host, login and
 * cross-domain addresses, a fallback site, and a nested map of further domains. Only the exit-all
 * address is computed; the others are plain settable values.
 */
namespace ZALNERA.SSO.Utility
{
    using System.Collections.Generic;

    public class CookieDomain
    {
        private string _exitAllUrl = string.Empty;
         
        public string Name { get; set; }

        /// <summary>
        /// UrlSecurity matches this pattern against a request host to decide trust and the default
        /// site, and an empty pattern never matches.
        /// </summary>
        public string Regex { get; set; }

        public string myHost { get; set; }

        public string LoginUrl { get; set; }

        public string CrossdomainUrl { get; set; } 

        /// <summary>
        /// 退出所有系统的地址
        /// </summary>
        public string ExitAllUrl
        {
            get
            {
                // The address is built from myHost only while no value is stored, then cached. An
                // explicit set wins, and setting null or empty lets the next read rebuild it. With
                // no host it stays empty.
                if (string.IsNullOrEmpty(_exitAllUrl) && !string.IsNullOrEmpty(myHost))
                {
                    _exitAllUrl = "http://" + myHost + "/wd_sso_logout.axd?action=exitall";
                }
                return _exitAllUrl;
            }
            set
            {
                _exitAllUrl = value;
            }
        }

        /// <summary>
        /// 身份验证失效时默认重定向地址用于非ReturnUrl方式的请求时
        /// </summary>
        public string DefaultSite { get; set; } 

        public Dictionary<string, CookieDomain> Domains { get; set; } 
    }
}
