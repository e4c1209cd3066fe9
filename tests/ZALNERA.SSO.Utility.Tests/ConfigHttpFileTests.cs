/*
 * Checks configuration reading, the SSL host rules, the synchronous HTTP helpers, URL encoding,
 * reachability checks, the file helpers and the file-share connection. Most HTTP checks run
 * against a loopback HttpListener that Echo opens for a single call and disposes afterwards. The
 * proxy check uses a raw TcpListener instead, because it must accept a request addressed to
 * another host. Expected values such as the connection string, SMS timeouts and file root must
 * match the test configuration.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZALNERA.SSO.Utility.Http;
using ZALNERA.Utility;

namespace ZALNERA.SSO.Utility.Tests
{
    public class ConfigHttpFileTests
    {
        [Fact]
        public void ConfigSettingsReadsAppSettings()
        {
            // An absent key reads as an empty string, not null.
            Assert.Equal("Server=localhost;Database=sso", ConfigSettings.Connection);
            Assert.Equal(60, ConfigSettings.SMS_DelayedSendTimeOut);
            Assert.Equal(300, ConfigSettings.SMS_ExpireTimeOut);
            Assert.Equal(5, ConfigSettings.SMS_ErrorCount);
            Assert.Equal(24, ConfigSettings.AD_PasswordHistoryCount);
            Assert.Equal(string.Empty, ConfigSettings.GetAppSetting("NoSuchSetting"));
        }

        [Fact]
        public void SslIsRequiredForListedHostsOnly()
        {
            // The upper-case host is still recognised, so the listed-host match ignores case.
            Assert.True(ZALNERA.SSO.Utility.Http.Uri.IsSSORequireSSL(new System.Uri("http://LOGIN.example.org/a")));
            Assert.False(ZALNERA.SSO.Utility.Http.Uri.IsSSORequireSSL(new System.Uri("http://www.example.org/a")));

            string sslUrl;
            // Only the scheme changes; the port, path and query are kept. A URL already on https
            // gives false and sets the out value to null.
            Assert.True(ZALNERA.SSO.Utility.Http.Uri.TryGetSSLUrl(new System.Uri("http://sso.example.org:8080/p?q=1"), out sslUrl));
            Assert.Equal("https://sso.example.org:8080/p?q=1", sslUrl);
            Assert.False(ZALNERA.SSO.Utility.Http.Uri.TryGetSSLUrl(new System.Uri("https://sso.example.org/"), out sslUrl));
            Assert.Null(sslUrl);
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
        internal static int FreePort()
        {
            // Port 0 makes the operating system pick a free port. The listener stops at once, so
            // the port is free when returned, though nothing reserves it afterwards.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>Answers each request on 127.0.0.1 with "METHOD RawUrl|body".</summary>
        private static string Echo(Func<string, string> call)
        {
            string root = "http://127.0.0.1:" + FreePort() + "/";

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(root);
                listener.Start();
                // This loop answers requests in the background until the using block disposes the
                // listener after call returns.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // The reply is the method, a space, the raw path and query, then "|" and
                        // the request body, so a test can see exactly what was sent.
                        byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.RawUrl + "|" + body);
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
                return call(root);
            }
        }

        [Fact]
        public void SyncHttpGetsAndPosts()
        {
            // A GET carries the data after "?" with an empty body. A POST carries the form as the
            // body, which appears after "|" unchanged, including the already-escaped %20.
            Assert.Equal("GET /echo?a=1&b=x|", Echo(root => SyncHttp.HttpGet(root + "echo", "a=1&b=x")));
            Assert.Equal("POST /form|user=alice&pwd=%20", Echo(root => SyncHttp.HttpPost(root + "form", "user=alice&pwd=%20")));
        }

        [Fact]
        public void SyncHttpGetGoesThroughTheProxy()
        {
            // HttpListener refuses a request for another host, so the proxy is a plain socket.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // This fake proxy reads the request line, skips the headers up to the blank line and
            // sends that request line back as the response body.
            Task serve = Task.Run(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream());
                    string requestLine = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // Content-Length counts characters here. That equals the byte count because
                    // the request line is ASCII.
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + requestLine.Length + "\r\nConnection: close\r\n\r\n" + requestLine);
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            });

            // The third argument is the proxy as host:port. The target host cannot resolve, so an
            // answer proves the request went through the proxy.
            string seen = SyncHttp.HttpGet("http://sso.example.invalid/target", "q=1", "127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            // The wait is bounded so a connection that never arrives cannot hang the test.
            serve.Wait(TimeSpan.FromSeconds(20));
            proxy.Stop();
            // A request sent through a proxy names the absolute URI in its request line, with the
            // query appended.
            Assert.Equal("GET http://sso.example.invalid/target?q=1 HTTP/1.1", seen);
        }

        [Fact]
        public void UrlEncodeUsesUpperCaseEscapesAndEscapesReservedMarks()
        {
            // Space, "*", "(", ")" and "/" are all escaped, with upper-case hex digits. The é
            // becomes its two UTF-8 bytes, %C3%A9. A null input returns null.
            Assert.Equal("a%20b%2A%28c%29%2F%C3%A9", SyncHttp.UrlEncode("a b*(c)/é", Encoding.UTF8));
            Assert.Null(SyncHttp.UrlEncode(null, Encoding.UTF8));
        }

        [Fact]
        public void CheckUriTellsWhetherTheServerAnswers()
        {
            // CheckUri's bool is carried through Echo's string result and parsed back.
            Assert.True(bool.Parse(Echo(root => OptionMananger.Instance.CheckUri(root).ToString())));

            // Nothing listens on a freshly freed port, so the connection fails and CheckUri
            // returns false.
            Assert.False(OptionMananger.Instance.CheckUri("http://127.0.0.1:" + FreePort() + "/"));

            // Each check must give its connection back, or the third one waits for a free one.
            Echo(root =>
            {
                // Three checks run in a row against one server. This passes only if each check
                // releases its connection.
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(OptionMananger.Instance.CheckUri(root));
                }
                return string.Empty;
            });
        }

        [Fact]
        public void FileHelperCopiesAndBacksUp()
        {
            // Each run gets its own temporary folder, so leftovers from earlier runs cannot affect
            // it.
            string dir = Path.Combine(Path.GetTempPath(), "sso-files-" + Guid.NewGuid().ToString("N"));
            string source = dir + @"\a.txt";
            // WriteAllText on the next line succeeds in a brand-new folder only if IWillCreateFile
            // has created that folder.
            Assert.True(FileHelper.IWillCreateFile(source));
            File.WriteAllText(source, "内容");
            Assert.Equal("内容", FileHelper.ReadText(source));
            // Reading a missing file gives an empty string, not an exception.
            Assert.Equal(string.Empty, FileHelper.ReadText(dir + @"\missing.txt"));

            // Copy creates the missing "sub" folder. A missing source gives false rather than
            // throwing.
            Assert.True(FileHelper.Copy(source, dir + @"\sub\b.txt", false));
            Assert.Equal("内容", File.ReadAllText(dir + @"\sub\b.txt"));
            Assert.False(FileHelper.Copy(dir + @"\missing.txt", dir + @"\sub\c.txt", true));

            // A backup goes in the same folder, named as the original plus ".", a 14-digit time
            // stamp and ".bak".
            string backup = FileHelper.Backup(source);
            Assert.Equal(dir + @"\", FileHelper.GetDirectoryPath(backup));
            Assert.Matches(@"^a\.txt\.\d{14}\.bak$", FileHelper.GetFileName(backup));
            Assert.Equal("内容", File.ReadAllText(backup));

            // The backup is renamed with an old stamp and then backed up again. The asserts expect
            // that old stamp to be replaced by a fresh one rather than a second stamp being added.
            File.Move(backup, dir + @"\a.txt.20000101000000.bak");
            string again = FileHelper.Backup(dir + @"\a.txt.20000101000000.bak");
            Assert.Matches(@"^a\.txt\.2\d{13}\.bak$", FileHelper.GetFileName(again));
            Assert.NotEqual("a.txt.20000101000000.bak", FileHelper.GetFileName(again));
            // Backing up a missing file returns an empty string.
            Assert.Equal(string.Empty, FileHelper.Backup(dir + @"\missing.txt"));
        }

        [Fact]
        public void FileHelperMapsPathsUnderFilePath()
        {
            // Relative paths, and paths starting with a single backslash, map under the configured
            // file root. A path already under the root is returned unchanged, and GetRelativePath
            // strips the root again. Outside a web request, GetApplicationPath is empty.
            Assert.Equal(@"\\files\sso\docs\a.txt", FileHelper.MapPath(@"docs\a.txt"));
            Assert.Equal(@"\\files\sso\a.txt", FileHelper.MapPath(@"\a.txt"));
            Assert.Equal(@"\\files\sso\a.txt", FileHelper.MapPath(@"\\files\sso\a.txt"));
            Assert.Equal(@"docs\a.txt", FileHelper.GetRelativePath(@"\\files\sso\docs\a.txt"));
            Assert.Equal(string.Empty, FileHelper.GetApplicationPath());
        }

        [Fact]
        public void FileHelperMapsPathsInsideARequest()
        {
            // WebSite runs the given code inside a real request. There the application path is the
            // site folder with "/", and MapPathLocal resolves "~/" against it.
            WebSite site = WebSite.With();
            string body = site.Run("Response.Write(ZALNERA.Utility.FileHelper.GetApplicationPath() + \"|\" + ZALNERA.Utility.FileHelper.MapPathLocal(\"~/log/x.txt\")" +
                " + \"|\" + ZALNERA.Utility.FileHelper.GetRelativePath(ZALNERA.Utility.FileHelper.MapPathLocal(\"~/log/x.txt\"))); Response.End();").Body;
            Assert.Equal(site.Dir + "/|" + site.Dir + "/log/x.txt|log/x.txt", body);
        }

        [Fact]
        public void FileConnectWithoutFileServerIsConnectedWithoutLogon()
        {
            // With no file server configured, the connection counts as connected without any
            // logon.
            using (var connection = new FileConnect())
            {
                Assert.True(connection.IsConnected);
            }
        }
    }
}
