/*
 * Shared helpers for an SSO web application and its command-line tools. Static classes cache
 * appSettings values, and a page base class exposes the signed-in name, the client IP and an SSO
 * switch. A parser groups "/switch value ..." arguments into Argument objects that offer key=value
 * lookup. File helpers map, copy and back up paths under a configured root, while FileConnect
 * impersonates a network logon until it is disposed. Also included: MD5 and character helpers,
 * synchronous HTTP GET/POST with URL encoding, SSL redirect checks, and a small JsonConverter base
 * with date and color converters.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Web.Configuration;
using System.ComponentModel;

namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// Plain settings holder with no logic of its own; callers fill every property except the two
    /// integer ones, which the constructor presets.
    /// </summary>
    public class ActiveDirectoryConfiguration
    {
        public string Server {set;get;}

        public string Domain { set; get; }

        public string DirectoryPath { set; get; }

        public string GroupName { set; get; }

        public string Filter { set; get; }

        public string FilterReplace { set; get; }

        public string UserName { set; get; }

        public string Password { set; get; }

        public string ExpirationTime { set; get; }

        public int PasswordWarnExpireDays { set; get; }

        public int AdvancePasswordWarnExpireDays { set; get; }

        /// <summary>
        /// Presets 7 and 15 so both integers have a value even when the caller never sets them.
        /// </summary>
        public ActiveDirectoryConfiguration()
        {
            PasswordWarnExpireDays = 7;
            AdvancePasswordWarnExpireDays = 15;
        }

    }

    /// <summary>
    /// Base for web pages that need the current user, the caller's address or the SSO switch; each
    /// property reads the current request or config on every access, so nothing is cached between
    /// requests.
    /// </summary>
    public class BasePage : Page
    {
        /// <summary>
        /// Returns the authenticated identity's name, or an empty string when there is no user, no
        /// identity or an empty name, so callers never get null.
        /// </summary>
        public string UserName
        {
            get
            {
                if (Context.User != null && Context.User.Identity != null && !string.IsNullOrEmpty(Context.User.Identity.Name))
                {
                    return Context.User.Identity.Name;
                }
                else
                    return string.Empty;
            }
        }

        private bool _enabledSSO = true;

        /// <summary>
        /// Prefers the forwarding header so clients behind a proxy report their own address; the
        /// header value is returned as sent, so it may hold several comma-separated addresses.
        /// </summary>
        public string UserIP
        {
            get
            {
                //得到用户的IP
                string ipaddress;
                ipaddress = "";
                try
                {
                    // ServerVariables returns null for a missing header, so the null test picks
                    // REMOTE_ADDR when no proxy header came in.
                    if (Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                        ipaddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
                    else
                        ipaddress = Request.ServerVariables["REMOTE_ADDR"].ToString();
                }
                catch
                {
                    // Fallback when reading the server variables throws; UserHostAddress comes
                    // from the current HttpContext instead of the page's Request.
                    ipaddress = System.Web.HttpContext.Current.Request.UserHostAddress;
                }
                return ipaddress;
            }
        }

        /// <summary>
        /// Missing setting counts as "true", so SSO is on unless the config turns it off.
        /// </summary>
        public bool EnabledSSO
        {
            get
            {
                string enabledSSO = System.Configuration.ConfigurationManager.AppSettings["EnabledSSO"] ?? "true";
                // TryParse writes false into the field when the text is not a boolean, so a value
                // such as "yes" switches SSO off rather than keeping the default.
                bool.TryParse(enabledSSO, out _enabledSSO);
                return _enabledSSO;
            }
        }
    }
}

namespace ZALNERA.Utility.CommandLine
{
    /// <summary>
    /// 命令行参数
    /// </summary>
    public class Argument
    {
        /// <summary>
        /// 获取指定Key的值（key=value）
        /// </summary>
        /// <param name="key">键名</param>
        /// <returns></returns>
        public string GetValueByKey(string key)
        {
            // The key=value table is built once, on the first lookup, from Values; later changes
            // to Values are not seen by later lookups.
            if (_keyValuePairs == null)
            {
                _keyValuePairs = new System.Collections.Generic.Dictionary<string, string>();

                foreach (string value in Values)
                {
                    // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c"; entries
                    // without '=' are skipped.
                    int index = value.IndexOf("=");
                    if (index == -1)
                    {
                        continue;
                    }

                    string keyName = value.Substring(0, index);
                    string keyValue = value.Substring(index + 1);

                    // Entries with an empty key or value, such as "=x" or "x=", never enter the
                    // table.
                    if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(keyValue))
                    {
                        keyName = keyName.Trim().ToLower();//Key名忽略大小写
                        keyValue = keyValue.Trim();
                        // On duplicate keys the first occurrence wins: "Port=1" then "port=2"
                        // leaves "port" mapped to "1".
                        if (! _keyValuePairs.ContainsKey(keyName))
                        {
                            _keyValuePairs.Add(keyName, keyValue);
                        }
                    }
                }

            }

            // The key is lowercased but not trimmed, so " port" does not match a stored "port";
            // unknown keys give an empty string, not null.
            key = key.ToLower();
            if (_keyValuePairs.ContainsKey(key))
            {
                return _keyValuePairs[key];
            }

            return string.Empty;
        }

        private System.Collections.Generic.Dictionary<string, string> _keyValuePairs = null;

        /// <summary>
        ///  参数名 
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 参数值得集合
        /// </summary>
        public string[] Values { set; get; }
    }


    /// <summary>
    /// Holds the raw argument array and parses it lazily into Argument objects the first time
    /// Arguments is read; later lookups reuse that list.
    /// </summary>
    public class CommandLine
    {
        public CommandLine(string[] args)
        {
            _args = args;
        }


        private string[] _args = null;
        private System.Collections.Generic.List<Argument> _arguments = null;

        /// <summary>
        /// 命令参数集合
        /// </summary>
        public System.Collections.Generic.List<Argument> Arguments
        {
            get
            {
                if (_arguments == null)
                {
                    // Parsing happens once; the list returned is the same instance on every read,
                    // so callers that modify it change what later lookups see.
                    _arguments = GetArguments();
                }
                return _arguments;
            }
        }

        /// <summary>
        /// 参数分类
        /// </summary>
        /// <returns>返回参数数据的集合</returns>
        private System.Collections.Generic.List<Argument> GetArguments()
        {
            // Walks the array once: each token starting with "/" opens a new Argument named by the
            // rest of the token, and every other token is collected as a value for the current
            // one. For "/mode key=1 x /v" the result is mode with Values ["key=1","x"] and v with
            // an empty Values array.
            System.Collections.Generic.List<Argument> list = new System.Collections.Generic.List<Argument>();

            if (_args != null)
            {
                Argument argument = null;
                System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();

                for (int i = 0, len = _args.Length; i < len; i++)
                {
                    string arg = _args[i];

                    // A bare "/" gives an Argument whose name is the empty string; null or empty
                    // tokens are treated as values.
                    if (!string.IsNullOrEmpty(arg) && arg.StartsWith("/"))
                    {
                        if (argument != null)
                        {
                            // Before a new switch starts, the values gathered so far are frozen
                            // into the previous Argument and the buffer is emptied for the next
                            // one.
                            argument.Values = values.ToArray();
                            values.Clear();
                        }

                        string commandName = arg.Substring(1);
                        argument = new Argument();
                        argument.Name = commandName;
                        list.Add(argument);
                    }
                    else
                    {
                        values.Add(arg);
                    }

                }

                // Flushes the values that follow the last switch, which the loop never assigns
                // because no further "/" token arrives.
                if (argument != null && values != null)
                {
                    argument.Values = values.ToArray();
                    values.Clear();
                }
            }

            return list;
        }


        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="commandName">命令</param>
        /// <returns>返回对应的参数或NULL</returns>
        public Argument GetArgumentByCommand(string commandName)
        {
            foreach (Argument argument in Arguments)
            {
                // Switch names compare ordinally ignoring case, so "/Help" is found by "help";
                // when a name repeats, the first occurrence is returned.
                if (string.Equals(argument.Name, commandName, StringComparison.OrdinalIgnoreCase))
                {
                    return argument;
                }
            }

            return null;
        }


        /// <summary>
        /// 获取第一个与参数列表匹配的命令行
        /// </summary>
        /// <param name="commandNames"></param>
        /// <returns></returns>
        public Argument GetArgumentByCommand(string[] commandNames)
        {
            // Priority follows the order of the names passed in, not the order on the command
            // line: with ["a","b"] an "/a" switch wins even if "/b" came first.
            foreach (string commandName in commandNames)
            {
                var arg = GetArgumentByCommand(commandName);
                if (arg != null)
                {
                    return arg;
                }
            }
            return null;
        }

        /// <summary>
        /// 检测是否有参数，如果参数为空则返回False
        /// </summary>
        /// <returns></returns>
        public bool HasValue()
        {
            // Checks the raw array only, so input with values but no "/" switch still reports
            // true.
            return _args != null && _args.Length > 0;
        }
    }

    public abstract class CommandLineMetadataBase : ICommandLineMetadata
    {
        /// <summary>
        /// True when the given name equals any entry of Names, ignoring case ordinally; an empty
        /// Names array never matches.
        /// </summary>
        public bool Match(string name)
        {
            foreach (string s in Names)
            {
                if (string.Equals(name, s, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public abstract string[] Names { get; }

        public abstract string Description { get; }

        public abstract string Help { get; }


    }
}

namespace ZALNERA.SSO.Utility.CommandLine
{
    public class Expression
    {
        /// <summary>
        /// Expands fixed date placeholders in a template; null or empty templates come back
        /// unchanged. Matching is exact and case-sensitive, so "{Date.Now.Standard}" is left as is.
        /// </summary>
        public static string Replace(string template)
        {
            if (!string.IsNullOrEmpty(template))
            {
                var dict = new System.Collections.Generic.Dictionary<string, string>();

                // The ".chinese" keys use a format with CJK year, month and day markers, the
                // ".standard" keys use dashes; "log_{date.now.standard}.txt" becomes "log_"
                // followed by the yyyy-MM-dd form and ".txt".
                dict.Add("{datetime.now.chinese}", DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss"));
                dict.Add("{datetime.now.standard}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                dict.Add("{date.now.chinese}", DateTime.Now.ToString("yyyy年MM月dd日"));
                dict.Add("{date.now.standard}", DateTime.Now.ToString("yyyy-MM-dd"));
                dict.Add("{date.yesterday.chinese}", (DateTime.Now.AddDays(-1)).ToString("yyyy年MM月dd日"));
                dict.Add("{date.yesterday.standard}", (DateTime.Now.AddDays(-1)).ToString("yyyy-MM-dd"));

                foreach (var item in dict)
                {
                    // Every occurrence of each placeholder is replaced, so a template may use the
                    // same one several times.
                    template = template.Replace(item.Key, item.Value);
                }
            }
            return template;
        }
    }
}
namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// Reads appSettings through GetAppSetting and keeps the results in static fields shared by all
    /// callers in the process.
    /// </summary>
    public class ConfigSettings
    {
        private static string connection;
        /// <summary>
        /// Re-reads the setting while the cached value is empty, so a missing "connection" key is
        /// looked up again on every access.
        /// </summary>
        public static string Connection
        {
            get
            {
                if (string.IsNullOrEmpty(connection))
                    connection = GetAppSetting("connection");

                return connection;
            }
        }

        private static int _SMS_DelayedSendTimeOut = -1;

        public static int SMS_DelayedSendTimeOut
        {
            get
            {
                // Only a positive value is cached; a missing or non-numeric setting makes TryParse
                // store 0, so the getter returns 0 and reads config again next time, and "-5"
                // returns -5 on every read while still re-reading.
                if (_SMS_DelayedSendTimeOut <= 0)
                {
                    string value = GetAppSetting("SMS_DelayedSendTimeOut");
                    int.TryParse(value, out _SMS_DelayedSendTimeOut);
                }
                return _SMS_DelayedSendTimeOut;
            }
        }

        private static int _SMS_ExpireTimeOut = -1;
        public static int SMS_ExpireTimeOut
        {
            get
            {
                if (_SMS_ExpireTimeOut <= 0)
                {
                    string value = GetAppSetting("SMS_ExpireTimeOut");
                    int.TryParse(value, out _SMS_ExpireTimeOut);
                }
                return _SMS_ExpireTimeOut;
            }
        }

        private static int _SMS_ErrorCount = -1;
        public static int SMS_ErrorCount
        {
            get
            {
                if (_SMS_ErrorCount <= 0)
                {
                    string value = GetAppSetting("SMS_ErrorCount");
                    int.TryParse(value, out _SMS_ErrorCount);
                }
                return _SMS_ErrorCount;
            }
        }

        private static int _AD_PasswordHistoryCount = -1;
        public static int AD_PasswordHistoryCount
        {
            get
            {
                if (_AD_PasswordHistoryCount <= 0)
                {
                    string value = GetAppSetting("AD_PasswordHistoryCount");
                    int.TryParse(value, out _AD_PasswordHistoryCount);
                }
                return _AD_PasswordHistoryCount;
            }
        }

        /// <summary>
        /// Looks in WebConfigurationManager first and falls back to ConfigurationManager; returns
        /// an empty string, never null, when neither has the key.
        /// </summary>
        public static string GetAppSetting(string key)
        {
            if (WebConfigurationManager.AppSettings != null && WebConfigurationManager.AppSettings[key] != null)
            {
                return WebConfigurationManager.AppSettings[key];
            }
            else if (ConfigurationManager.AppSettings != null && ConfigurationManager.AppSettings[key] != null)
            {
                return ConfigurationManager.AppSettings[key];
            }
            else
            {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Container for the enums; OptionType and TaskType both give value 1 to KeyUpdate, so casting
    /// between them by number keeps that meaning.
    /// </summary>
    public class Enumerator
    {
        /// <summary>
        /// OptionType
        /// </summary>
        public enum OptionType
        {
            KeyUpdate = 1,
            SystemUpgrade = 2
        }

        /// <summary>
        /// TaskType
        /// </summary>
        public enum TaskType
        {
            /// <summary>
            /// Key更新
            /// </summary>
            KeyUpdate = 1,
            /// <summary>
            /// .net系统升级
            /// </summary>
            NETSystemUpgrade = 2,
            /// <summary>
            /// java系统升级
            /// </summary>
            JAVASystemUpgrade = 3
        }

        /// <summary>
        /// 数据存储模式 - 1:AD 2:数据库
        /// </summary>
        public enum LocalModelType
        {
            /// <summary>
            /// SSO模式
            /// </summary>
            [Description("SSO模式")]
            SSO = 0,
            /// <summary>
            /// AD模式
            /// </summary>
            [Description("AD模式")]
            AD = 1,
            /// <summary>
            /// 数据库模式
            /// </summary>
            [Description("DB模式")]
            DB = 2
        }
    }
}
namespace ZALNERA.Utility
{
    ///<summary> 
    ///连接文件服务器的类 
    ///</summary> 
    public class FileConnect : IDisposable
    {
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr existingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr duplicateTokenHandle);
        /// <summary>
        /// Logon type and provider values passed to LogonUser; Connect uses only NEW_CREDENTIALS
        /// with the default provider.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        private const int LOGON32_PROVIDER_WINNT50 = 3;
        private const int LOGON32_PROVIDER_WINNT40 = 2;
        private const int LOGON32_PROVIDER_WINNT35 = 1;
        /// <summary>
        /// Impersonation state created by Connect and released by DisConnect; the token handle is
        /// closed last, after the identity that wraps it.
        /// </summary>
        private System.Security.Principal.WindowsIdentity newIdentity = null;
        private System.Security.Principal.WindowsImpersonationContext impersonatedUser = null;

        private bool isSuccess = false;
        public bool IsConnected
        {
            get
            {
                return isSuccess;
            }
        }

        private IntPtr token = IntPtr.Zero;

        /// <summary>
        /// 默认构造 
        /// </summary>
        public FileConnect()
        {
            // Reads the server, user name and password from appSettings; with no "FileServer"
            // setting no logon is attempted and the object counts as connected.
            string remoteAddr = System.Configuration.ConfigurationManager.AppSettings["FileServer"];
            if (!string.IsNullOrEmpty(remoteAddr))
            {
                //有远程文件服务器链接 
                isSuccess = this.Connect(remoteAddr, System.Configuration.ConfigurationManager.AppSettings["FileServerUserName"], System.Configuration.ConfigurationManager.AppSettings["FileServerPassword"]);
            }
            else
            {
                // Marks success without impersonation, so file access runs under the process
                // identity and DisConnect finds nothing to release.
                isSuccess = true;
            }
        }

        /// <summary>
        /// 可以传服务器信息 
        /// </summary>
        /// <param name="remoteAddr">文件服务器地址</param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public FileConnect(string remoteAddr, string userName, string password)
        {
            if (!string.IsNullOrEmpty(remoteAddr))
            {
                //有远程文件服务器链接 
                isSuccess = this.Connect(remoteAddr, userName, password);
            }
            else
            {
                isSuccess = true;
            }
        }

        /// <summary> 
        /// 连接 
        /// </summary> 
        public bool Connect(string remoteAddr, string userName, string password)
        {
            // The server address goes in LogonUser's domain slot; with the new-credentials logon
            // type the returned token keeps the local identity and uses the given credentials for
            // outbound network access.
            bool isOk = LogonUser(userName, remoteAddr, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_DEFAULT, ref token);
            if (!isOk)
                return false;
            newIdentity = new System.Security.Principal.WindowsIdentity(token);
            // From here the calling thread runs as the new identity until DisConnect calls Undo,
            // so callers should wrap the object in a using block.
            impersonatedUser = newIdentity.Impersonate();
            return true;
        }

        /// <summary> 
        /// 断开连接 
        /// </summary> 
        public void DisConnect()
        {
            // Cleanup runs only after a successful connect or the no-server case; each step is
            // guarded so fields never set are skipped.
            if (isSuccess)
            {
                if (impersonatedUser != null)
                    impersonatedUser.Undo();
                if (newIdentity != null)
                    newIdentity.Dispose();
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }
        }

        #region IDisposable 成员

        /// <summary>
        /// Dispose simply ends the impersonation through DisConnect.
        /// </summary>
        public void Dispose()
        {
            DisConnect();
        }

        #endregion
    }
}

namespace ZALNERA.Utility
{

    public static class FileHelper
    {
        /// <summary>
        /// Returns false instead of throwing: a missing source or any exception during directory
        /// creation or copy yields false. The destination folder is created first because File.Copy
        /// does not create it.
        /// </summary>
        public static bool Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                if (!System.IO.File.Exists(sourceFileName))
                    return false;

                string destPath = GetDirectoryPath(destFileName);
                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);
                }

                System.IO.File.Copy(sourceFileName, destFileName, overwrite);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only backslashes count as separators and the trailing one is kept: "C:\a\b.txt" gives
        /// "C:\a\", a bare "b.txt" gives ".\", and null or empty gives null.
        /// </summary>
        public static string GetDirectoryPath(string filePath)
        {
            if ((filePath == null) || (filePath.Length == 0))
                return null;
            else if (filePath.IndexOf('\\') == -1)
            {
                return ".\\";
            }
            else
            {
                return filePath.Substring(0, filePath.LastIndexOf('\\') + 1);
            }
        }

        public static string GetFileName(string filePath)
        {
            if ((filePath == null) || (filePath.Length == 0))
                return null;
            else if (filePath.IndexOf('\\') == -1)
            {
                return filePath;
            }
            else
            {
                // "C:\a\b.txt" gives "b.txt"; a path ending in a backslash gives an empty string.
                return filePath.Substring(filePath.LastIndexOf('\\') + 1);
            }
        }

        /// <summary>
        /// Strips the configured "FilePath" root first and, when that leaves the name unchanged,
        /// tries the web application's root instead. With FilePath "D:\data\" the name
        /// "D:\data\img\a.png" becomes "img\a.png"; a name under neither root comes back unchanged.
        /// </summary>
        public static string GetRelativePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            var pathRoot = GetNetworkAddressStorage();
            var fileUrl = GetRelativePath(pathRoot, fileName);

            if (string.IsNullOrEmpty(fileUrl) || fileUrl == fileName)
            {
                string applicationPath = GetApplicationPath();
                fileUrl = GetRelativePath(applicationPath, fileName);
            }

            return fileUrl;
        }

        static private string GetRelativePath(string pathRoot, string fullFileName)
        {
            if (!string.IsNullOrEmpty(pathRoot) && !string.IsNullOrEmpty(fullFileName))
            {
                // Prefix test uses StartsWith, so "d:\data" does not match a root of "D:\data".
                if (fullFileName.StartsWith(pathRoot)) //路径大小写敏感
                {
                    return fullFileName.Substring(pathRoot.Length);
                }
            }

            // Returning the input unchanged lets the caller detect "no prefix matched" by
            // comparing with the original.
            return fullFileName;
        }

        public static string GetApplicationPath()
        {
            var applicationPath = string.Empty;
            if (System.Web.HttpContext.Current != null)
            {
                // Outside an HTTP request there is no context and the result is an empty string,
                // which makes the second relative-path attempt return the name unchanged.
                applicationPath = System.Web.HttpContext.Current.Server.MapPath("~/");
            }
            return applicationPath;
        }

        /// <summary>
        /// 是否允许创建文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="exception"></param>
        /// <returns>返回false或者exception！=null，就代表不能创建</returns>
        public static bool IWillCreateFile(string filePath, System.Exception exception = null)
        {
            // Creates the directory part of the path when it is missing and returns false if
            // creation throws; an existing directory returns true without further checks.
            string directoryPath = GetDirectoryPath(filePath); //上传文件的保存路径 

            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(directoryPath);
            if (!dirInfo.Exists)
            {
                try
                {
                    dirInfo.Create();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return false;
                }
            }
            return true;
        }

        public static string ReadText(string fileName)
        {
            string content = string.Empty;
            System.IO.FileInfo f = new System.IO.FileInfo(fileName);
            // A missing file gives an empty string rather than an exception; the reader is closed
            // in finally even when reading fails.
            if (f.Exists)
            {
                System.IO.StreamReader sr = null;
                try
                {
                    sr = f.OpenText();
                    content = sr.ReadToEnd();
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                }
            }
            return content;
        }

        public static string MapPath(string path)
        {
            try
            {
                if (path == null)
                    return string.Empty;

                // Without a configured "FilePath" root, paths map through the web server via
                // MapPathLocal instead.
                var pathRoot = GetNetworkAddressStorage();

                if (string.IsNullOrEmpty(pathRoot))
                {
                    return MapPathLocal(path);
                }

                // A path already under the root is returned as is, so mapping twice does not
                // prefix the root twice.
                if (path.StartsWith(pathRoot))
                {
                    return path;
                }

                // Joins root and path with exactly one backslash: root "D:\data" with "img\a.png"
                // gives "D:\data\img\a.png", and root "D:\data\" with "\img" gives "D:\data\img".
                if (path.StartsWith("\\") && pathRoot.EndsWith("\\"))
                {
                    path = path.Substring(1);
                }
                else if (!path.StartsWith("\\") && !pathRoot.EndsWith("\\"))
                {
                    path = "\\" + path;
                }

                return pathRoot + path;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static string GetNetworkAddressStorage()
        {
            string pathRoot = ConfigurationManager.AppSettings["FilePath"];
            return pathRoot;
        }

        public static string MapPathLocal(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            try
            {
                // Server.MapPath throws when there is no current request or the path is already
                // physical; the catch handles both.
                return System.Web.HttpContext.Current.Server.MapPath(path);
            }
            catch (System.Exception ex)
            {
                // Falls back to returning the input when it names an existing file or contains a
                // drive colon; any other failing path rethrows.
                if (System.IO.File.Exists(path) || path.IndexOf(':') != -1)
                {
                    return path;
                }
                else
                    throw ex;
            }
        }

        /// <summary>
        /// 文件备份
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string Backup(string filePath)
        {
            string bakFilePath = string.Empty;
            if (System.IO.File.Exists(filePath))
            {
                string dir = GetDirectoryPath(filePath);
                string name = GetFileName(filePath);
                // ".yyyyMMddHHmmss.bak" is 19 characters; if the name ends in ".bak" and has a dot
                // 19 characters from its end, that stamp is cut off, so backing up
                // "a.txt.<stamp>.bak" yields a fresh "a.txt.<stamp>.bak" instead of stacking
                // stamps.
                if (name.EndsWith(".bak"))
                {
                    int index = name.Length - ".yyyyMMddHHmmss.bak".Length;
                    if (index > 0 && name[index] == '.')
                    {
                        name = name.Substring(0, index);
                    }
                }
                // The backup sits beside the source with a second-resolution stamp; two backups in
                // the same second overwrite each other because Copy is called with overwrite true.
                name = name + "." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak";
                dir = dir + name;

                // Returns the backup path on success and an empty string when the source is
                // missing or the copy fails.
                if (Copy(filePath, dir, true))
                {
                    bakFilePath = dir;
                }
            }
            return bakFilePath;
        }
    }


}
namespace ZALNERA.SSO.Utility.Helpers
{
    public class MD5Helper
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of the input and returns 32 lowercase hex characters.
        /// </summary>
        public static string GetMD5(string sDataIn)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider mD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

            byte[] bytValue, bytHash;
            bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
            bytHash = mD5.ComputeHash(bytValue);
            mD5.Clear();

            string sTemp = "";

            for (int i = 0; i < bytHash.Length; i++)
            {
                // ToString("x") drops the leading zero of small bytes, so byte 10 gives "a" and
                // PadLeft restores "0a" to keep two characters per byte.
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sTemp;
        }
    }
}

namespace ZALNERA.SSO.Utility
{
    public sealed class StringHelper
    {
        /// <summary>
        /// Rewrites single UTF-16 characters by code: 12288 becomes 32, and codes 65281 through
        /// 65374 shift down by 65248, so 65281 becomes 33 and 65374 becomes 126; all other
        /// characters pass through unchanged.
        /// </summary>
        public static string ToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        public static string ReverseString(string s)
        {
            // Reverses the UTF-16 char sequence of the string.
            char[] arr = s.ToCharArray();
            Array.Reverse(arr);
            return new string(arr);
        }
    }
}

namespace ZALNERA.SSO.Utility.Http
{
    public class SyncHttp
    {
        /// <summary>
        /// Shared evaluator that uppercases each matched percent escape, turning "%2f" into "%2F".
        /// </summary>
        private static System.Text.RegularExpressions.MatchEvaluator matchUrlEncodingEvaluator=new System.Text.RegularExpressions.MatchEvaluator((m) =>
            {
                return m.Value.ToUpperInvariant();
            });

        /// <summary>
        /// Appends the query after "?" only when one is given, so the url must not already contain
        /// a query string; failures, including non-success HTTP statuses that surface as
        /// WebException, propagate to the caller.
        /// </summary>
        public static string HttpGet(string url, string queryString)
        {
            string responseData = null;

            if (!string.IsNullOrEmpty(queryString))
            {
                url = url + "?" + queryString;
            }

            var req = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
            req.Method = "GET";
            // Disables the 100-continue handshake on the service point shared by requests to the
            // same host, so it applies beyond this single request.
            req.ServicePoint.Expect100Continue = false;
            // Timeout is in milliseconds, so requests give up after 20 seconds.
            req.Timeout = 20000;
            StreamReader sr = null;
            Stream stream = null;
            try
            {
                stream = req.GetResponse().GetResponseStream();
                sr = new StreamReader(stream);
                responseData = sr.ReadToEnd();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                req = null;
            }

            return responseData;
        }

        /// <summary>
        /// Matches only lowercase hex escapes; escapes made of digits only, such as "%20", match
        /// too but uppercasing leaves them unchanged.
        /// </summary>
        public static System.Text.RegularExpressions.Regex REG_URL_ENCODING = new System.Text.RegularExpressions.Regex("%[a-f0-9]{2}");
        /// <summary>
        /// '-' | '_' | '.' | '!' | '~' | '*' | '\'' | '(' | ')'
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UrlEncode(string str, Encoding e)
        {

            if (str == null)
            {
                return null;
            }

            // HttpUtility.UrlEncode writes spaces as "+" and leaves "*", "(" and ")" unescaped;
            // these replacements escape them, so "a b*" becomes "a%20b%2A".
            string ret = HttpUtility.UrlEncode(str, e)
                .Replace("+", "%20")
                .Replace("*", "%2A")
                .Replace("(", "%28")
                .Replace(")", "%29");

            // Uppercases the hex digits HttpUtility produces, so with UTF-8 "é" goes from "%c3%a9"
            // to "%C3%A9"; a null input returns null.
            return REG_URL_ENCODING.Replace(ret, matchUrlEncodingEvaluator);
        }

        public static string HttpGet(string url, string queryString, string webIP)
        {
            // Expects "host" or "host:port"; "proxyhost:8080" uses port 8080, a bare host uses
            // port 80, and a non-numeric port makes Convert.ToInt32 throw.
            string[] webIPArray = webIP.Split(new char[] { ':' });
            int port = 80;
            if (webIPArray.Length > 1)
            {
                port = System.Convert.ToInt32(webIPArray[1]);
            }
            string responseData = null;

            if (!string.IsNullOrEmpty(queryString))
            {
                url = url + "?" + queryString;
            }

            var req = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
            // Sends the request through this proxy; everything after is the same as the
            // two-argument HttpGet.
            var proxy = new System.Net.WebProxy(webIPArray[0], port);

            req.Proxy = proxy;
            req.Method = "GET";
            req.ServicePoint.Expect100Continue = false;
            req.Timeout = 20000;
            StreamReader sr = null;
            Stream stream = null;
            try
            {
                stream = req.GetResponse().GetResponseStream();
                sr = new StreamReader(stream);
                responseData = sr.ReadToEnd();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                req = null;
            }

            return responseData;
        }

        /// <summary>
        /// Sends the query string as a form-urlencoded body and returns the response text; errors
        /// propagate like HttpGet.
        /// </summary>
        public static string HttpPost(string url, string queryString)
        {
            StreamWriter sw = null;
            StreamReader sr = null;

            string responseData = null;

            var req = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ServicePoint.Expect100Continue = false;
            req.Timeout = 20000;

            Stream stream = null;
            try
            {
                // The writer is closed before GetResponse so the whole body is flushed and the
                // request stream ended before the response is requested; nulling it keeps finally
                // from closing it twice.
                sw = new StreamWriter(req.GetRequestStream());
                sw.Write(queryString);
                sw.Close();
                sw = null;

                stream = req.GetResponse().GetResponseStream();
                sr = new StreamReader(stream);

                responseData = sr.ReadToEnd();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }

                req = null;
            }

            return responseData;
        }
    }

    public class Uri
    {
        /// <summary>
        /// True only when "RequireSSL" equals "true" ignoring case and the request host is in the
        /// semicolon-separated "RequireSSLHosts" list; entries are trimmed, so "a.example;
        /// b.example" matches both hosts.
        /// </summary>
        public static bool IsSSORequireSSL(System.Uri uri)
        {
            if (0 == string.Compare(ConfigurationManager.AppSettings["RequireSSL"], "true", StringComparison.CurrentCultureIgnoreCase))
            {
                string hosts = ConfigurationManager.AppSettings["RequireSSLHosts"];
                if (!string.IsNullOrEmpty(hosts))
                {
                    string[] sslHosts = hosts.Split(';');
                    if (null != sslHosts && sslHosts.Length > 0)
                    {
                        for (int i = 0, len = sslHosts.Length; i < len; i++)
                        {
                            string tempHost = sslHosts[i].Trim();
                            // Host comparison ignores case under the current culture; an empty
                            // entry from a trailing ";" never matches a real host.
                            if (0 == string.Compare(uri.Host, tempHost,StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static bool IsSchemeHTTP(System.Uri uri)
        {
            return 0 == string.Compare(uri.Scheme, "http", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool TryGetSSLUrl(System.Uri uri, out string sslUrl)
        {
            sslUrl = null;
            if (IsSchemeHTTP(uri))
            {
                // AbsoluteUri writes the scheme in lowercase, so dropping its first four
                // characters always leaves "://..." to append to "https"; an explicit non-default
                // port is carried over unchanged.
                sslUrl = "https" + uri.AbsoluteUri.Substring("http".Length);
                return true;
            }
            return false;
        }

    }
}


namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Serializes DateTime values as "@&lt;ticks&gt;@" strings and parses them back, using
    /// JavaScriptConvert for the tick conversion in both directions.
    /// </summary>
    public class AspNetAjaxDateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value)
        {
            // The value is cast without checks, so the serializer must only route DateTime values
            // here, as CanConvert ensures.
            DateTime dt = (DateTime)value;

            // Ticks are formatted with the invariant culture so the number has no locale-specific
            // separators.
            writer.WriteValue
                (
                    "@" + JavaScriptConvert.ConvertDateTimeToJavaScriptTicks(dt).ToString(null, System.Globalization.CultureInfo.InvariantCulture) + "@"
                    );
        }


        public override object ReadJson(JsonReader reader, Type objectType)
        {
            string value = (string)reader.Value;
            // Drops the first and last character, so "@1234@" yields 1234, which goes back through
            // JavaScriptConvert.
            value = value.Substring(1, value.Length - 2);
            long ticks = System.Convert.ToInt64(value);
            return JavaScriptConvert.ConvertJavaScriptTicksToDateTime(ticks);
        }

        /// <summary>
        /// 检查指定的type是否可以转换
        /// </summary>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type valueType)
        {
            return typeof(System.DateTime).IsAssignableFrom(valueType);
        }
    }

    /// <summary>
    /// 用于转换颜色字段数据类型（System.Drawing.Color）到Html颜色类型
    /// </summary>
    public class HtmlColorConverter : JsonConverter
    {
        /// <summary>
        /// Writes the color as ColorTranslator.ToHtml gives it: a known color such as Red comes out
        /// as its name, others as "#RRGGBB".
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value)
        {
            writer.WriteValue(System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)value));
        }

        /// <summary>
        /// 检查指定的type是否可以转换
        /// </summary>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type valueType)
        {
            // No ReadJson override exists here, so reading a color uses the base method and throws
            // NotImplementedException.
            return typeof(System.Drawing.Color).IsAssignableFrom(valueType);
        }
    }


}
namespace Newtonsoft.Json
{
    /// <summary>
    /// Minimal converter contract used by the converters above: CanConvert selects the type,
    /// WriteJson defaults to plain serialization and ReadJson must be overridden.
    /// </summary>
    public abstract class JsonConverter
    {
        public abstract bool CanConvert(Type objectType);

        public virtual void WriteJson(JsonWriter writer, object value)
        {
            // Each call creates a fresh JsonSerializer with default settings, so settings of the
            // outer serializer are not applied here.
            JsonSerializer jsonSerializer = new JsonSerializer();
            jsonSerializer.Serialize(writer, value);
        }

        public virtual object ReadJson(JsonReader reader, Type objectType)
        {
            // Throws for any converter that does not override ReadJson, with the converter's type
            // name in the message.
            throw new NotImplementedException(string.Format("{0} has not overriden FromJson method.", GetType().Name));
        }
    }

}
