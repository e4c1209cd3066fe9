/*
 * Gives web code one shared helper for the logged-in account name, JSON deserialization and a
 * reachability probe. GetLoginName reads the name from per-request items when SSOSettings selects
 * the SSO local model, and from session state otherwise. Instance returns the single static object
 * that is created when the type is first used.
 */
using System;
using System.Web;
using System.Net;

using Newtonsoft.Json;

namespace ZALNERA.SSO.Utility
{
    public class OptionMananger
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static OptionMananger Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// This public field and the property hand out the same object, unless the field is
        /// reassigned.
        /// </summary>
        public static OptionMananger _Instance = new OptionMananger();
        
        /// <summary>
        /// 获取登录账号
        /// </summary>
        /// <returns></returns>
        public string GetLoginName()
        {
            string loginName = string.Empty;

             
            // The configured text is compared ordinally with the enum member's name, so the
            // setting must spell that name exactly, including case.
            if (SSOSettings.Instance.LocalModelSource == Enum.GetName(typeof (Enumerator.LocalModelType), Enumerator.LocalModelType.SSO))
            {
                // In SSO mode a missing item yields an empty string, not null.
                loginName = HttpContext.Current.Items["ZALNERA_SSO_UserName"] != null ? HttpContext.Current.Items["ZALNERA_SSO_UserName"].ToString() : string.Empty;
            }
            else
            {
                // In session mode a missing session or value returns null, so callers can get null
                // or empty depending on the mode.
                if (HttpContext.Current.Session == null || HttpContext.Current.Session["ZALNERA_SSO_UserName"] == null)
                {
                    return null;
                }

                loginName = HttpContext.Current.Session["ZALNERA_SSO_UserName"] != null ? HttpContext.Current.Session["ZALNERA_SSO_UserName"].ToString() : string.Empty;
            }

            return loginName;
        }

        public T FromJson<T>(string value)
        { 
            return JavaScriptConvert.DeserializeObject<T>(value);
        }

        public bool CheckUri(string strUri)
        {
            try
            {
                // Any exception (a bad URI, an unsupported scheme, a network error, or an error
                // status that makes GetResponse throw) yields false. On success the response is
                // closed to release the connection.
                WebRequest webRequest = WebRequest.Create(strUri);
                webRequest.GetResponse().Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
