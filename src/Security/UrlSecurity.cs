/*
 * Screens return addresses before a redirect. GetSafetyReturnUrl keeps an absolute URL only when
 * its host matches the Regex of some cookie domain in SSOSettings. Otherwise it substitutes a
 * default site, chosen by the current request's host. Strings that cannot be parsed as absolute
 * URIs land in the catch. There, empty strings and relative paths pass through, and everything
 * else is replaced by the default. Each outcome is logged.
 */
using System;
using System.Web;

using ZALNERA.SSO.Utility.Logging;

namespace ZALNERA.SSO.Utility.Security
{
    public class UrlSecurity
    {
        private static readonly ILogger logger = LogManager.GetLogger(typeof(UrlSecurity));


        /// <summary>
        /// 获取安全的ReturnUrl
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        public static string GetSafetyReturnUrl(string returnUrl)
        {
            string safetyReturnUrl = string.Empty;
            logger.Info("获取安全ReturnUrl的原始Url为："+ returnUrl);
            try
            {
                // The Uri constructor throws on null, on relative strings such as "/home", and on
                // malformed text, which sends them to the catch.
                Uri uri = new Uri(returnUrl);
                string host = uri.Host;
                // This is containment matching on the host, so an unanchored pattern accepts any
                // host that merely contains it.
                if (IsInSafetyDomain(host))//只有在该Url在授信站点列表才允许跳转
                {
                    safetyReturnUrl = returnUrl;
                }
                else
                {
                    logger.Info("该ReturnUrl不在授信列表中：" + returnUrl);
                    safetyReturnUrl = GetDefaultUrl();
                }
            }
            catch(Exception ex)
            {
                logger.Error("GetSafetyReturnUrl(\"" + returnUrl + "\")出现异常！", ex);
                // Null or empty input is returned unchanged, as is a path that IsRelativeUrl
                // accepts.
                if (string.IsNullOrEmpty(returnUrl) || IsRelativeUrl(returnUrl))
                {
                    safetyReturnUrl = returnUrl;
                }
                else
                {
                    safetyReturnUrl = GetDefaultUrl();
                }
            }

            logger.Info("返回的安全ReturnUrl为："+safetyReturnUrl);
            return safetyReturnUrl;
        }

        /// <summary>
        /// 判断是否为本站相对地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool IsRelativeUrl(string url)
        {
            string trimmed = url.Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
            // Browsers read a leading "//" or a backslash as the start of another host, so such
            // prefixes are refused before the relative test. Tabs and line breaks are stripped
            // first because they could hide such a prefix.
            if (trimmed.StartsWith("//") || trimmed.StartsWith("\\") || trimmed.StartsWith("/\\"))
            {
                return false;
            }
            Uri relativeUri;
            // For example, "/account" is accepted here.
            return Uri.TryCreate(trimmed, UriKind.Relative, out relativeUri);
        }

        /// <summary>
        /// 判断授信任站点
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        private static bool IsInSafetyDomain(string host)
        { 
            // Domains are tried in dictionary order, and the first matching pattern returns true.
            // An empty configuration trusts no host.
            foreach (string key in SSOSettings.Instance.CookieDomains.Keys)
            {
                CookieDomain domain = SSOSettings.Instance.CookieDomains[key];

                if (RegexUtils.ContainsRegex(host, domain.Regex))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 获取当前默认站点
        /// </summary>
        /// <returns></returns>
        private static string GetDefaultUrl()
        {
            // This requires a current HTTP request.
            string host = HttpContext.Current.Request.Url.Host;
            return GetDefaultUrl(host);
        }

        /// <summary>
        /// 获取默认站点
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        private static string GetDefaultUrl(string host)
        {
            string defaultUrl = string.Empty;
            foreach (string key in SSOSettings.Instance.CookieDomains.Keys)
            {
                CookieDomain cookieDomain = SSOSettings.Instance.CookieDomains[key];

                // This keeps the first non-empty DefaultSite in enumeration order as the fallback.
                // For example, with domain A (no default) and domain B (default b), a host
                // matching neither returns b.
                if (string.IsNullOrEmpty(defaultUrl))
                {
                    defaultUrl = cookieDomain.DefaultSite;
                }
                if (RegexUtils.ContainsRegex(host, cookieDomain.Regex))
                {
                    // A matching domain's default is returned even when it is empty.
                    return cookieDomain.DefaultSite;
                }
            }
            return defaultUrl;
        }
    }
}
