/*
 * Sends the browser to the single sign-on pages of the cookie domain whose Regex matches the
 * current request host, found by walking SSOSettings.Instance.CookieDomains, or writes whole HTML
 * pages for logout and for a disabled system. Login redirects first wrap the return URL in the
 * proxy URL when that is enabled, then align its port with the domain's DefaultSite through
 * ReplaceUrlPort. A POST path renders a self-submitting hidden form into a WebForms page. The
 * redirect and page-writing methods act on HttpContext.Current, so they need a live request.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ZALNERA.SSO.Utility.Logging;

namespace ZALNERA.SSO.Utility
{
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Used only for the debug output of the page-writing methods.
        /// </summary>
        private static readonly ILogger logger = LogManager.GetLogger(typeof(HttpResponseExtensions));

        /// <summary>
        /// The query carries the numeric value of errCode plus the URL-encoded message and return
        /// URL; for example, code 3 and message "a b" give
        /// ErrCode=3&amp;ErrMessage=a+b&amp;RetutnUrl=…. When no cookie domain matches the host,
        /// nothing happens and the request goes on.
        /// </summary>
        public static void RedirectError(string message, ErrorCode errCode, string returnUrl)
        {
            String ErrParam = string.Format("ErrCode={0}", (int)errCode);
            ErrParam += string.Format("&ErrMessage={0}", HttpUtility.UrlEncode(message));
            ErrParam += string.Format("&RetutnUrl={0}", HttpUtility.UrlEncode(returnUrl));
            CookieDomain domain = GetCurrentHostDomain();
            if (domain != null)
            {
                HttpContext.Current.Response.Redirect(domain.LoginUrl + "?" + ErrParam);
            }
        }

        public static void RedirectLogin(string challengeNumber, string systemCode, string returnUrl, string message = null)
        {
            if (SSOSettings.Instance.UseProxyUrl)
            {
                returnUrl = string.Format("{0}?gotoUrl={1}", SSOSettings.Instance.ProxyUrl, HttpUtility.UrlEncode(returnUrl));
            }

            var context = HttpContext.Current;
            string host = context.Request.Url.Host;
            foreach (string key in SSOSettings.Instance.CookieDomains.Keys)
            {
                CookieDomain domain = SSOSettings.Instance.CookieDomains[key];
                if (RegexUtils.ContainsRegex(host, domain.Regex))
                {
                    string loginUrl = domain.LoginUrl;
                    string param = "";
                    if (!string.IsNullOrEmpty(returnUrl))
                    {
                        // Rewrites any explicit port in the return URL to DefaultSite's port
                        // before it is encoded into RetutnUrl.
                        returnUrl = ReplaceUrlPort(returnUrl, domain.DefaultSite);
                        param += string.Format("RetutnUrl={0}", HttpUtility.UrlEncode(returnUrl));
                    }

                    if (!string.IsNullOrEmpty(systemCode))
                    {
                        param += string.Format("&SystemCode={0}", systemCode);
                    }

                    if (!string.IsNullOrEmpty(challengeNumber))
                    {
                        param += string.Format("&ChallengeNumber={0}", HttpUtility.UrlEncode(challengeNumber));
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        param += string.Format("&message={0}", HttpUtility.UrlEncode(message));
                    }

                    // param stays empty only when all four inputs are empty, which leaves the bare
                    // login URL.
                    if (!string.IsNullOrEmpty(param))
                    {
                        loginUrl = loginUrl + "?" + param;
                    }

                    // The default Response.Redirect ends the response by throwing
                    // ThreadAbortException, so only the first matching domain in key order is
                    // used; with no match, the method returns without redirecting.
                    HttpContext.Current.Response.Redirect(loginUrl);
                }
            }
        }

        /// <summary>
        /// Goes to the matching domain's DefaultSite and does nothing when no domain matches.
        /// </summary>
        public static void RedirectDefaultSite()
        {
            CookieDomain domain = GetCurrentHostDomain();
            if (domain != null)
            {
                HttpContext.Current.Response.Redirect(domain.DefaultSite);
            }
        }

        #region Redirect with POST

        /// <summary>
        /// Builds a form named PostForm that posts to url, with one hidden input per key and every
        /// attribute HTML-attribute-encoded, followed by a script that submits it as soon as the
        /// browser parses it; a key with several values yields them comma-joined through data[key].
        /// </summary>
        private static string PreparePOSTForm(string url, NameValueCollection data)
        {
            //prepares the form id and name
            string formID = "PostForm";

            //creates the html text
            StringBuilder strForm = new StringBuilder();
            strForm.Append("<form id=\"" + formID + "\" name=\"" +
                           formID + "\" action=\"" + HttpUtility.HtmlAttributeEncode(url) +
                           "\" method=\"POST\">");
            foreach (string key in data)
            {
                strForm.Append("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(key) +
                               "\" value=\"" + HttpUtility.HtmlAttributeEncode(data[key]) + "\">");
            }

            strForm.Append("</form>");

            //builds the script
            StringBuilder strScript = new StringBuilder();
            strScript.Append("<script language='javascript'>");
            //replace strFormID with the form's ID. this will help locate the appropriate form when used.
            strScript.Append("var v" + formID + " = document." + formID + ";");
            strScript.Append("v" + formID + ".submit();");
            strScript.Append("</script>");

            // The script comes after the form so that document.PostForm already exists when the
            // script runs.
            return strForm.ToString() + strScript.ToString();
        }

        public static void RedirectAndPOST(Page page, string destinationUrl,
                                           NameValueCollection data)
        {
            string strForm = PreparePOSTForm(destinationUrl, data);
            // The markup reaches the browser only if the control is added before the page renders,
            // and document.PostForm resolves to a single form only while one such form is on the
            // page.
            page.Controls.Add(new LiteralControl(strForm));
        }

        #endregion

        /// <summary>
        /// Writes a page that replaces the whole response and then ends the request. Its link tags
        /// make the browser fetch each cookie domain's logout handler as a stylesheet, and its
        /// script and meta refresh then send the browser to returnUrl.
        /// </summary>
        public static void RedirectSafetyLogout(string returnUrl)
        {
            logger.Debug("------------RedirectSafetyLogout starting------------");
            logger.Debug("returnUrl = " + returnUrl);
            var siteUrl = string.Empty;
            // The script waits refreshTime*100 ms and the meta tag waits refreshTime seconds; at
            // 0, both navigate at once.
            var refreshTime = 0;
            var cssLink = string.Empty;
            var cssLinkPrefix = @"<link href=""http://";
            var cssLinkSuffix = @"/wd_sso_logout.axd?action=exitcurrent"" type=""text/css"" rel=""stylesheet"" />";
            // returnUrl lands both in a JavaScript string and in an HTML attribute, so it is
            // encoded once for each, with null treated as empty.
            var scriptReturnUrl = HttpUtility.JavaScriptStringEncode(returnUrl ?? string.Empty);
            var attributeReturnUrl = HttpUtility.HtmlAttributeEncode(returnUrl ?? string.Empty);
            foreach (var key in SSOSettings.Instance.CookieDomains.Keys)
            {
                var domain = SSOSettings.Instance.CookieDomains[key];
                var host = domain.myHost.Trim();
                cssLink += cssLinkPrefix + host + cssLinkSuffix;
                // The first domain's host serves the loading image; with no cookie domains, there
                // are no link tags and siteUrl stays empty.
                if (string.IsNullOrEmpty(siteUrl))
                {
                    siteUrl = host;
                }
            }

            string html = @"<!DOCTYPE html>
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    " + cssLink + @"
    <title>单点登录安全退出</title>
    <meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
    <style type=""text/css"">
        .jumpStyle
        {
            text-align: center;
            font-weight: bold;
            font-size: 44px;
            color: #e9e8e8;
        }
        .copyrightStyle
        {
            text-align: center;
            font-size: 18px;
            color: #e9e8e8;
            margin-top:70px;
        }
    </style>
    <script type=""text/javascript"">
        function SSO_refeshPage() {
            setTimeout(function () {
                window.location.replace(""" + scriptReturnUrl + @""");
            }, " + (refreshTime * 100) + @");
        }
        SSO_refeshPage();
    </script>
    <meta http-equiv=""refresh"" content=""" + refreshTime + ";url=" + attributeReturnUrl + @""" />
</head>
<body>
    <form id=""form1"" runat=""server"">
        <div class=""jumpStyle"">
            <img src=""http://" + siteUrl + @"/Images/loading.gif"" alt="""" />正在安全退出……
        </div>
        <div class=""copyrightStyle"">
            示例企业
        </div>
    </form>
</body>
</html>";
            logger.Debug("html = " + html);
            // Clear drops any buffered output so the page is the whole body; End stops the request
            // by throwing ThreadAbortException.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(html);
            HttpContext.Current.Response.End();

            logger.Debug("------------RedirectSafetyLogout end------------");
        }

        /// <summary>
        /// Writes a fixed page saying the system is disabled, replacing any buffered output, and
        /// ends the request.
        /// </summary>
        public static void RedirectTipUrl()
        {
            string html = @"<!DOCTYPE html>
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
   
    <title>该系统被禁用，无法访问</title>
    <meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
    <style type=""text/css"">
        .jumpStyle
        {
            text-align: center;
            font-weight: bold;
            font-size: 44px;
            color: #e9e8e8;
        }
        .copyrightStyle
        {
           
            margin-top:13px;
        }
    </style>
   
</head>
<body style=""background:#f1f1f1;"">
    <form id=""form1"" runat=""server"">

        <div style=""width:1250px; height:150px; background:#fff; padding-left:50px; padding-top:1px; padding-right:50px;"">	
                <div class=""jumpStyle"" style=""color:#000; padding-top:100px;font-size:20px; "">
                   <p style=""padding-top:10px; font-size:24px;color:red; font-weight:bold;"" >系统被禁用，无法访问！</p>
                </div>
                <div style=""border-bottom:2px solid #ccc; margin-top:-11px;""></div>
                <div class=""copyrightStyle"">
                    <span style=""color:#333333;"">请咨询信息管理中心</span>
                </div>
        </div>
    </form>
</body>
</html>";
            logger.Debug("html = " + html);
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(html);
            HttpContext.Current.Response.End();

            logger.Debug("------------RedirectSafetyLogout end------------");
        }

        public static void RedirectSSOExitAll(string returnUrl)
        {
            CookieDomain domain = GetCurrentHostDomain();
            if (domain != null)
            {
                // ExitAllUrl must already hold a query string, since url is appended with '&'.
                // Passing false keeps the request running after the redirect, unlike the other
                // redirects here.
                HttpContext.Current.Response.Redirect(domain.ExitAllUrl + "&url=" + HttpUtility.UrlEncode(returnUrl), false);
            }
        }

        /// <summary>
        /// Returns the first domain in key order whose Regex matches the request host, or null.
        /// </summary>
        private static CookieDomain GetCurrentHostDomain()
        {
            var context = HttpContext.Current;
            string host = context.Request.Url.Host;
            foreach (string key in SSOSettings.Instance.CookieDomains.Keys)
            {
                CookieDomain domain = SSOSettings.Instance.CookieDomains[key];
                if (RegexUtils.ContainsRegex(host, domain.Regex))
                {
                    return domain;
                }
            }
            return null;
        }

        public static string ReplaceUrlPort(string ReturnUrl, string defaultSiteUrl)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(?<proto>\w+)://[^/]+?(?<port>:\d+)?/", System.Text.RegularExpressions.RegexOptions.Compiled);
            System.Text.RegularExpressions.Match m = regex.Match(ReturnUrl);
            string defaultSitePort;
            if (m.Success)
            {
                string currentPort = m.Result("${port}");
                if (currentPort != "")
                {
                    defaultSitePort = regex.Match(defaultSiteUrl).Result("${port}");
                    if (currentPort != defaultSitePort)
                    {
                        return ReturnUrl.Remove(m.Groups["port"].Index, currentPort.Length).Insert(m.Groups["port"].Index, defaultSitePort);
                    }
                }
            }
            return ReturnUrl;
        }

        //跳转到用户访问的原始url，如带应用端口则跳转到应用,不带应用端口跳转到登录端
        public static string ReplaceUrlPort(string ReturnUrl)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(?<proto>\w+)://[^/]+?(?<port>:\d+)?/", System.Text.RegularExpressions.RegexOptions.Compiled);
            System.Text.RegularExpressions.Match m = regex.Match(ReturnUrl);
            string defaultSitePort;
            string defaultSiteUrl = "";
            if (m.Success)
            {
                string currentPort = m.Result("${port}");
                if (currentPort != "")
                {
                    Uri urlObj = new Uri(ReturnUrl);
                    // Unlike GetCurrentHostDomain, this loop does not stop at a match, so the last
                    // matching domain's DefaultSite wins.
                    foreach (var key in SSOSettings.Instance.CookieDomains.Keys)
                    {
                        CookieDomain domain = SSOSettings.Instance.CookieDomains[key];
                        if (RegexUtils.ContainsRegex(urlObj.Host, domain.Regex))
                        {
                            defaultSiteUrl = domain.DefaultSite;
                        }
                    }
                    // With no matching domain, the URL keeps its port.
                    if (defaultSiteUrl != "")
                    {
                        defaultSitePort = regex.Match(defaultSiteUrl).Result("${port}");
                        if (currentPort != defaultSitePort)
                        {
                            return HttpUtility.UrlEncode(ReturnUrl.Remove(m.Groups["port"].Index, currentPort.Length).Insert(m.Groups["port"].Index, defaultSitePort), System.Text.Encoding.UTF8);
                        }
                    }

                }
            }
            // Every path returns the URL form-encoded in UTF-8, ready to use as a query value, so
            // callers must not encode it again.
            return HttpUtility.UrlEncode(ReturnUrl, System.Text.Encoding.UTF8);
        }
    }
}
