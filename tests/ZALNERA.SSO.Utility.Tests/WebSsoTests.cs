/*
 * Tests the SSO utility's redirect helpers, return-URL check and login-name lookup by running
 * small code snippets and the example page inside hosted copies of the example site, then
 * asserting on status, Location and body. Two configurations are used. Site keeps the example
 * Web.config unchanged; OtherSite overrides three settings. Each is built once and shared through
 * WebSite.With's cache. Expected URLs are built with the same UrlEncode, so they follow
 * HttpUtility's encoding.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace ZALNERA.SSO.Utility.Tests
{
    public class WebSsoTests
    {
        private static WebSite Site
        {
            // Example site with no overridden settings.
            get { return WebSite.With(); }
        }

        /// <summary>Proxy return URLs, Session logins (DB mode) and SSO switched off.</summary>
        private static WebSite OtherSite
        {
            // Key/value pairs; each key must exist in the example Web.config.
            get { return WebSite.With("UseProxyUrl", "true", "LocalModelSource", "DB", "EnabledSSO", "false"); }
        }

        private static string Encode(string value)
        {
            // Spaces become "+" and ":" and "/" are escaped, e.g. "c 1" becomes "c+1".
            return HttpUtility.UrlEncode(value);
        }

        [Fact]
        public void RedirectLoginSendsToTheDomainsLoginPage()
        {
            // The return URL is on port 9090, but the expected RetutnUrl is on 8080: the helper
            // moves it to the default site's port.
            PageResult result = Site.Run("HttpResponseExtensions.RedirectLogin(\"c 1\", \"S01\", \"http://localhost:9090/app/x.aspx\", \"hi there\");");
            // The body is the failure message, so a failing test shows the error page.
            Assert.True(302 == result.Status, result.Body);
            Assert.Equal("http://localhost:8080/Login.aspx?RetutnUrl=" + Encode("http://localhost:8080/app/x.aspx")
                + "&SystemCode=S01&ChallengeNumber=c+1&message=hi+there", result.Location);
        }

        [Fact]
        public void RedirectLoginWrapsTheReturnUrlInTheProxy()
        {
            // With a null challenge number and no message, the expected Location carries neither
            // parameter.
            PageResult result = OtherSite.Run("HttpResponseExtensions.RedirectLogin(null, \"S01\", \"http://localhost:8080/app/x.aspx\");");
            Assert.True(302 == result.Status, result.Body);
            // The return URL is encoded twice, first as gotoUrl inside the proxy URL and then the
            // whole proxy URL as RetutnUrl.
            Assert.Equal("http://localhost:8080/Login.aspx?RetutnUrl="
                + Encode("http://localhost:8080/Proxy.aspx?gotoUrl=" + Encode("http://localhost:8080/app/x.aspx")) + "&SystemCode=S01", result.Location);
        }

        [Fact]
        public void RedirectsGoToTheCurrentHostsDomain()
        {
            Assert.Equal("http://localhost:8080/Default.aspx", Site.Run("HttpResponseExtensions.RedirectDefaultSite();").Location);
            // The target goes in as one encoded parameter, so its own "&" does not split the
            // logout query.
            Assert.Equal("http://localhost:8080/wd_sso_logout.axd?action=exitall&url=" + Encode("http://localhost:8080/bye?a=1&b=2"),
                Site.Run("HttpResponseExtensions.RedirectSSOExitAll(\"http://localhost:8080/bye?a=1&b=2\");").Location);

            PageResult error = Site.Run("HttpResponseExtensions.RedirectError(\"no access\", ErrorCode.NotAccessAuthorization, \"http://localhost:8080/x\");");
            Assert.Equal(302, error.Status);
            // ErrorCode.NotAccessAuthorization appears as ErrCode=1, ahead of the encoded return
            // URL.
            Assert.Equal("http://localhost:8080/Login.aspx?ErrCode=1&ErrMessage=no+access&RetutnUrl=" + Encode("http://localhost:8080/x"), error.Location);
        }

        [Fact]
        public void RedirectSafetyLogoutLogsOutOfEveryDomain()
        {
            string body = Site.Run("HttpResponseExtensions.RedirectSafetyLogout(\"http://localhost:8080/bye\");").Body;
            // The body must link to each configured domain's exitcurrent handler and send the
            // browser on through both a meta refresh and a script.
            Assert.Contains("<link href=\"http://localhost:8080/wd_sso_logout.axd?action=exitcurrent\"", body);
            Assert.Contains("<link href=\"http://sso.partner.example.org/wd_sso_logout.axd?action=exitcurrent\"", body);
            Assert.Contains("content=\"0;url=http://localhost:8080/bye\"", body);
            Assert.Contains("window.location.replace(\"http://localhost:8080/bye\")", body);
        }

        [Fact]
        public void RedirectTipUrlShowsTheDisabledSystemPage()
        {
            // Checks the page body, since this helper writes a page instead of redirecting.
            Assert.Contains("系统被禁用，无法访问！", Site.Run("HttpResponseExtensions.RedirectTipUrl();").Body);
        }

        [Fact]
        public void RedirectAndPostWritesASubmittingForm()
        {
            // The note value a"b<c checks attribute encoding: the expected input holds &quot; and
            // &lt;.
            string body = Site.Run("HttpResponseExtensions.RedirectAndPOST(this, \"http://localhost:8080/post.aspx\", new System.Collections.Specialized.NameValueCollection { { \"token\", \"t1\" }, { \"note\", \"a\\\"b<c\" } });").Body;
            Assert.Contains("<form id=\"PostForm\" name=\"PostForm\" action=\"http://localhost:8080/post.aspx\" method=\"POST\">", body);
            Assert.Contains("<input type=\"hidden\" name=\"token\" value=\"t1\">", body);
            Assert.Contains("<input type=\"hidden\" name=\"note\" value=\"a&quot;b&lt;c\">", body);
            Assert.Contains("vPostForm.submit();", body);
        }

        [Fact]
        public void ReplaceUrlPortTakesTheDefaultSitesPort()
        {
            // Five results are joined with "|"; Response.End stops the page, so the body holds
            // only this text.
            string body = Site.Run(
                "Response.Write(HttpResponseExtensions.ReplaceUrlPort(\"http://localhost:9090/a\", \"http://localhost:8080/\") + \"|\" +" +
                " HttpResponseExtensions.ReplaceUrlPort(\"http://localhost:8080/a\", \"http://localhost:9090/\") + \"|\" +" +
                " HttpResponseExtensions.ReplaceUrlPort(\"http://other:8080/a\", \"http://localhost:8080/\") + \"|\" +" +
                " HttpResponseExtensions.ReplaceUrlPort(\"http://localhost:9090/a\") + \"|\" +" +
                " HttpResponseExtensions.ReplaceUrlPort(\"http://localhost/a\")); Response.End();").Body;
            // The first two take the second argument's port. The third keeps other:8080 because
            // its host differs. The one-argument calls come back URL-encoded: the fourth moved to
            // 8080, the port-less one unchanged.
            Assert.Equal("http://localhost:8080/a|http://localhost:9090/a|http://other:8080/a|" + Encode("http://localhost:8080/a") + "|" + Encode("http://localhost/a"), body);
        }

        [Fact]
        public void GetSafetyReturnUrlKeepsOnlyTrustedTargets()
        {
            // Four cases: same-host absolute URL, foreign host, relative path, and
            // protocol-relative foreign host.
            string body = Site.Run("foreach (string url in new[] { \"http://localhost:8080/x\", \"http://evil.example.org/\", \"app/x.aspx?id=1\", \"//evil.example.org/x\" })" +
                " Response.Write(ZALNERA.SSO.Utility.Security.UrlSecurity.GetSafetyReturnUrl(url) + \"|\"); Response.End();").Body;
            // Both foreign targets become the default page; the relative path passes through
            // unchanged.
            Assert.Equal("http://localhost:8080/x|http://localhost:8080/Default.aspx|app/x.aspx?id=1|http://localhost:8080/Default.aspx|", body);

            // The rejected URL is logged at Info level into that day's file under the site's log
            // folder.
            string log = File.ReadAllText(Path.Combine(Site.Dir, "log", "sso" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
            Assert.Contains("[Info] ZALNERA.SSO.Utility.Security.UrlSecurity - 该ReturnUrl不在授信列表中：http://evil.example.org/", log);
        }

        [Fact]
        public void GetLoginNameReadsItemsInSsoModeAndSessionOtherwise()
        {
            const string show = "Response.Write(OptionMananger.Instance.GetLoginName() ?? \"(null)\"); Response.End();";
            // In SSO mode the Items value wins even though Session holds another name.
            Assert.Equal("alice", Site.Run("Context.Items[\"ZALNERA_SSO_UserName\"] = \"alice\"; Session[\"ZALNERA_SSO_UserName\"] = \"bob\"; " + show).Body);
            // With SSO switched off, Session is read instead of Items.
            Assert.Equal("bob", OtherSite.Run("Context.Items[\"ZALNERA_SSO_UserName\"] = \"alice\"; Session[\"ZALNERA_SSO_UserName\"] = \"bob\"; " + show).Body);
            // With neither set, GetLoginName returns null, written as "(null)".
            Assert.Equal("(null)", OtherSite.Run(show).Body);
        }

        [Fact]
        public void BasePageGivesUserIpAndUserName()
        {
            const string show = "Response.Write(UserIP + \"|\" + UserName + \"|\" + EnabledSSO); Response.End();";
            Assert.Equal("127.0.0.1||True", Site.Run(show).Body);
            // X-Forwarded-For, passed through CapturingRequest, replaces the client IP, and
            // UserName comes from the identity on Context.User.
            Assert.Equal("203.0.113.9|alice|True", Site.Run("Context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(\"alice\"), null); " + show,
                "X-Forwarded-For: 203.0.113.9").Body);
        }

        [Fact]
        public void ExamplePageSendsUntrustedReturnUrlsToTheDefaultSite()
        {
            // The example page is requested with an untrusted ReturnUrl.
            PageResult result = Site.Get("Default.aspx", "SystemCode=S01&ReturnUrl=http://evil.example.org/");
            Assert.True(302 == result.Status, result.Body);
            // The login redirect carries the default page, not the foreign URL.
            Assert.Equal("http://localhost:8080/Login.aspx?RetutnUrl=" + Encode("http://localhost:8080/Default.aspx") + "&SystemCode=S01", result.Location);

            // On OtherSite the same page renders with status 200 and shows the client IP instead
            // of redirecting.
            PageResult shown = OtherSite.Get("Default.aspx", "SystemCode=S01");
            Assert.Equal(200, shown.Status);
            Assert.Contains("IP：127.0.0.1", shown.Body);
        }
    }
}
