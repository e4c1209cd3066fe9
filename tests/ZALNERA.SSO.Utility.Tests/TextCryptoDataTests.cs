/*
 * Covers the text, crypto, serialization, JSON, result, command-line and exception helpers using
 * only in-memory inputs. Several helpers are checked for failing quietly. A wrong key, malformed
 * input or an unknown name gives an empty string, and null input gives false or null. Truncated
 * XML is the one input expected to throw.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xunit;
using ZALNERA.SSO.Utility;
using ZALNERA.SSO.Utility.CommandLine;
using ZALNERA.SSO.Utility.Helpers;
using ZALNERA.SSO.Utility.LDAP;
using ZALNERA.Utility.CommandLine;

namespace ZALNERA.SSO.Utility.Tests
{
    public class TextCryptoDataTests
    {
        [Fact]
        public void TripleDesRoundTripsAndFailsQuietly()
        {
            // Chinese and ASCII text are both used, so non-ASCII characters must survive
            // encryption and decryption.
            string secret = TripleDESHelper.Encrypt("单点登录 user=alice", "key-1");
            Assert.NotEqual(string.Empty, secret);
            Assert.Equal("单点登录 user=alice", TripleDESHelper.Decrypt(secret, "key-1"));
            // Decrypting with the wrong key or from non-Base64 text gives an empty string rather
            // than an exception.
            Assert.Equal(string.Empty, TripleDESHelper.Decrypt(secret, "key-2"));
            Assert.Equal(string.Empty, TripleDESHelper.Decrypt("not base64!", "key-1"));
        }

        [Fact]
        public void Md5GivesTheKnownHexDigest()
        {
            // The digest is expected in lower-case hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.GetMD5("abc"));
        }

        [Fact]
        public void SqlCheckFlagsAttacksForBothTypes()
        {
            // True means the input passed the check. Both type 1 and type 2 are covered. A null
            // input fails, and so do upper-case keywords and a tab used as the separator.
            Assert.True(InjectionUntainter.SQLCheck("alice", 1));
            Assert.False(InjectionUntainter.SQLCheck("1; delete from users", 1));
            Assert.True(InjectionUntainter.SQLCheck("bob", 2));
            Assert.False(InjectionUntainter.SQLCheck("1 and 1=1", 2));
            Assert.False(InjectionUntainter.SQLCheck(null, 1));
            Assert.False(InjectionUntainter.SQLCheck("DELETE FROM users", 1));
            Assert.False(InjectionUntainter.SQLCheck("select\tname from users", 1));
            Assert.False(InjectionUntainter.SQLCheck("1 AND 1=1", 2));
        }

        [Fact]
        public void StringHelperConvertsFullWidthAndReverses()
        {
            // Full-width letters and digits and the full-width space become their ASCII forms;
            // characters already in ASCII are left alone.
            Assert.Equal("AB1 x", StringHelper.ToDBC("ＡＢ１　x"));
            Assert.Equal("cba", StringHelper.ReverseString("abc"));
        }

        [Fact]
        public void StringGlobalizationLooksUpConstantsByName()
        {
            // Constants are looked up by field name; an unknown name gives an empty string.
            Assert.Equal("日志", StringGlobalization.Get("RIGHT_Log"));
            Assert.Equal(StringGlobalization.NoAccessFeature, StringGlobalization.Get("NoAccessFeature"));
            Assert.Equal(string.Empty, StringGlobalization.Get("NoSuchKey"));
        }

        [Fact]
        public void ContainsRegexMatchesAndRejectsEmptyInput()
        {
            // The pattern is used as written, so the "$" anchors it to the end of the input. A
            // null input gives false.
            Assert.True(RegexUtils.ContainsRegex("sso.localhost", @"localhost$"));
            Assert.False(RegexUtils.ContainsRegex("example.org", @"localhost$"));
            Assert.False(RegexUtils.ContainsRegex(null, @"localhost$"));
        }

        [Fact]
        public void QueryStringHelperDecodesValuesAndEncodesThem()
        {
            // Values are URL-decoded, so %20 becomes a space. A value keeps its own "==" because
            // only the first "=" separates key and value. A key without "=" maps to an empty
            // string.
            NameValueCollection data = QueryStringHelper.FromUrl("http://h/p?a=1&b=x%20y&c&d=YQ==");
            Assert.Equal("1", data["a"]);
            Assert.Equal("YQ==", data["d"]);
            Assert.Equal("x y", data["b"]);
            Assert.Equal(string.Empty, data["c"]);

            var param = new NameValueCollection { { "a", "x y" }, { "", "z&" }, { "n", null } };
            // A space is written as "+", and "&" inside a value as %26. An empty key writes only
            // the encoded value, and a null value gives "n=".
            Assert.Equal("a=x+y&z%26&n=", QueryStringHelper.MakeUrl(param));
        }

        [Fact]
        public void ExpressionReplacesDatePlaceholders()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            // Each placeholder becomes a yyyy-MM-dd date: "now" gives today and "yesterday" gives
            // the day before.
            Assert.Equal("log " + today + " / " + yesterday, Expression.Replace("log {date.now.standard} / {date.yesterday.standard}"));
        }

        [Fact]
        public void SerializeUtilsRoundTripsAndRejectsMalformedXml()
        {
            var field = new SQLOrderField { FieldName = "CreateTime", CaptionName = "创建时间", SortBy = SortBy.Desc };
            string xml = SerializeUtils.Serialize(field);
            // The serialized XML carries no xsi namespace declaration.
            Assert.DoesNotContain("xmlns:xsi", xml);

            SQLOrderField back = SerializeUtils.Deserialize<SQLOrderField>(xml);
            Assert.Equal("CreateTime", back.FieldName);
            Assert.Equal("创建时间", back.CaptionName);
            Assert.Equal(SortBy.Desc, back.SortBy);
            // A truncated document throws XmlException or a subtype of it.
            Assert.ThrowsAny<System.Xml.XmlException>(() => SerializeUtils.Deserialize<SQLOrderField>("<SQLOrderField>"));
        }

        [Fact]
        public void SqlOrderFieldIsValidOnlyWithAFieldName()
        {
            // Valid depends only on FieldName being set.
            Assert.True(new SQLOrderField { FieldName = "Name" }.Valid);
            Assert.False(new SQLOrderField().Valid);
        }

        [Fact]
        public void FromJsonReadsACookieDomain()
        {
            // Single-quoted JSON is accepted.
            CookieDomain domain = OptionMananger.Instance.FromJson<CookieDomain>("{'Regex':'localhost','myHost':'sso.local:8081','LoginUrl':'http://sso.local/Login.aspx'}");
            Assert.Equal("localhost", domain.Regex);
            Assert.Equal("http://sso.local/Login.aspx", domain.LoginUrl);
            // ExitAllUrl is built from the host in myHost plus a fixed logout path and query, not
            // from LoginUrl.
            Assert.Equal("http://sso.local:8081/wd_sso_logout.axd?action=exitall", domain.ExitAllUrl);
        }

        [Fact]
        public void DateConverterRoundTripsThroughJsonTextWriterAndReader()
        {
            var converter = new AspNetAjaxDateTimeConverter();
            Assert.True(converter.CanConvert(typeof(DateTime)));
            Assert.False(converter.CanConvert(typeof(string)));

            var time = new DateTime(2024, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc);
            var text = new StringWriter();
            // The time is written as a JSON string: milliseconds since the Unix epoch in UTC,
            // between two "@" marks.
            converter.WriteJson(new JsonTextWriter(text), time);
            Assert.Equal("\"@1714979289123@\"", text.ToString());

            var reader = new JsonTextReader(new StringReader(text.ToString()));
            // The reader must be moved onto the string token before ReadJson. Reading back gives
            // the same UTC time to the millisecond.
            reader.Read();
            Assert.Equal(time, (DateTime)converter.ReadJson(reader, typeof(DateTime)));
        }

        [Fact]
        public void ColorConverterWritesHtmlColours()
        {
            var converter = new HtmlColorConverter();
            Assert.True(converter.CanConvert(typeof(System.Drawing.Color)));
            var text = new StringWriter();
            converter.WriteJson(new JsonTextWriter(text), System.Drawing.Color.FromArgb(255, 16, 32));
            // Each channel becomes two upper-case hex digits: 255 gives FF, 16 gives 10 and 32
            // gives 20, so the result is "#FF1020".
            Assert.Equal("\"#FF1020\"", text.ToString());
        }

        [Fact]
        public void ServiceResultAddReplacesAndChains()
        {
            // Adding "Message" replaces the constructor's message. Add returns the result itself,
            // so calls chain, and the indexer reads added keys.
            ServiceResult result = new ServiceResult(false, "失败").Add("Message", "已替换").Add("Count", 2);
            Assert.False(result.Success);
            Assert.Equal("已替换", result.Message);
            Assert.Equal(2, result["Count"]);

            var typed = new ServiceResult<int>(true, "ok", 7);
            Assert.Equal(7, typed.Data);
            // A parameterless ServiceResult<int> leaves Data at the default value, 0.
            Assert.Equal(0, new ServiceResult<int>().Data);
        }

        private class RunCommand : CommandLineMetadataBase
        {
            /// <summary>
            /// Both names are aliases that Match accepts.
            /// </summary>
            public override string[] Names { get { return new[] { "run", "r" }; } }
            public override string Description { get { return "runs"; } }
            public override string Help { get { return "/run key=value"; } }
        }

        [Fact]
        public void CommandLineSplitsCommandsAndValues()
        {
            // An item starting with "/" opens a new command, and the items after it are its values
            // until the next "/". So this array holds two arguments, run and stop.
            var line = new ZALNERA.Utility.CommandLine.CommandLine(new[] { "/Run", "Mode = Fast", "plain", "/stop" });
            Assert.True(line.HasValue());
            Assert.Equal(2, line.Arguments.Count);

            Argument run = line.GetArgumentByCommand("run");
            Assert.Equal(new[] { "Mode = Fast", "plain" }, run.Values);
            // Key lookup ignores case and trims the spaces around "=". A value with no "=" gives
            // an empty string.
            Assert.Equal("Fast", run.GetValueByKey("MODE"));
            Assert.Equal(string.Empty, run.GetValueByKey("plain"));
            // With an array of names, the first command that matches, ignoring case, is returned;
            // stop has no values. A single unknown name gives null, and a null argument array
            // counts as having no value.
            Assert.Empty(line.GetArgumentByCommand(new[] { "missing", "STOP" }).Values);
            Assert.Null(line.GetArgumentByCommand("missing"));
            Assert.False(new ZALNERA.Utility.CommandLine.CommandLine(null).HasValue());

            ICommandLineMetadata command = new RunCommand();
            // Match ignores case and checks every name, so the alias "R" matches.
            Assert.True(command.Match("R"));
            Assert.False(command.Match("stop"));
        }

        [Fact]
        public void ExceptionsKeepTheirDetails()
        {
            var denied = new NotAccessAuthorizationException("S01", "alice", "denied");
            Assert.Equal("S01", denied.SystemCode);
            Assert.Equal("alice", denied.UserID);
            // The parameterless constructor uses the fixed no-access message.
            Assert.Equal("没有访问系统的权限", new NotAccessAuthorizationException().Message);

            var stream = new MemoryStream();
            // The BinaryFormatter round trip must keep the extra ErrorCode field as well as the
            // message.
            new BinaryFormatter().Serialize(stream, new PrincipalOperationException("ldap failed", 49));
            stream.Position = 0;
            var back = (PrincipalOperationException)new BinaryFormatter().Deserialize(stream);
            Assert.Equal(49, back.ErrorCode);
            Assert.Equal("ldap failed", back.Message);
        }
    }
}
