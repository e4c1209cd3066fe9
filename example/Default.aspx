<%@ Page Language="C#" Inherits="ZALNERA.SSO.Utility.BasePage" %>
<%@ Import Namespace="ZALNERA.SSO.Utility" %>
<%@ Import Namespace="ZALNERA.SSO.Utility.Security" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (EnabledSSO && string.IsNullOrEmpty(OptionMananger.Instance.GetLoginName()))
        {
            HttpResponseExtensions.RedirectLogin(null, Request.QueryString["SystemCode"], UrlSecurity.GetSafetyReturnUrl(Request.QueryString["ReturnUrl"]));
        }
    }
</script>
<html>
<body>
    <p>用户：<%= Server.HtmlEncode(UserName) %></p>
    <p>IP：<%= Server.HtmlEncode(UserIP) %></p>
</body>
</html>
