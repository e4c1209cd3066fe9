/*
 * Converts between query strings and NameValueCollection: FromUrl parses a query and URL-decodes
 * its values, and MakeUrl builds a query string with encoded values.
 */
namespace ZALNERA.SSO.Utility
{
    using System;
    using System.Collections.Specialized;
    using System.Web;

    public sealed class QueryStringHelper
    {
        /// <summary>
        /// 将 QueryString 转换为 <see cref="NameValueCollection"/>
        /// </summary>
        /// <param name="url">待格式化的字符串</param>
        /// <returns>已转换的 <see cref="NameValueCollection"/> 对象</returns>
        public static NameValueCollection FromUrl(string url)
        {
            NameValueCollection data = new NameValueCollection();
            if (url != null)
            {
                // Everything up to the first "?" is dropped, then one more leading "?" is
                // stripped, so "page?x=1&y=a%20b&z" gives x="1", y="a b" and z="".
                int i = url.IndexOf("?");
                if (i >= 0)
                {
                    url = url.Substring(i + 1);
                }

                if (url.Length > 0 && url.Substring(0, 1) == "?")
                {
                    url = url.Substring(1);
                }

                string[] values = url.Split('&');
                foreach (var item in values)
                {
                    string name = string.Empty;
                    string value = string.Empty;
                    int j = 0;
                    // Each pair is split at its first "=" only, so "k=a=b" gives k="a=b".
                    foreach (var part in item.Split(new char[] { '=' }, 2))
                    {
                        if (j == 0)
                        { name = part; }
                        else
                        { value = part; }
                        j++;
                    }
                    // A repeated name overwrites the earlier one, so the last value wins; an empty
                    // input adds one entry with an empty name and an empty value.
                    data[name] = System.Web.HttpUtility.UrlDecode(value);
                }
            }
            return data;
        }

        /// <summary>
        /// Only values are encoded and keys are written as given; an empty key writes just the
        /// value, and the trailing "&amp;" is trimmed, so {x:"a b"} gives "x=a+b".
        /// </summary>
        public static string MakeUrl(NameValueCollection param)
        {
            string result = "";
            foreach (string key in param.AllKeys)
            {
                string value = param[key];
                if (value == null)
                    value = "";
                if (!String.IsNullOrEmpty(key))
                {
                    result += String.Format("{0}={1}&", key, System.Web.HttpUtility.UrlEncode(value));
                }
                else
                {
                    result += String.Format("{0}&", System.Web.HttpUtility.UrlEncode(value));
                }
            }

            return result.TrimEnd('&');
        }
    }
}
