/*
 * Exercises the logging stack in four areas: the database logger against a MariaDB Log table
 * reached with MySqlConnector, FileLogger's console branch, concurrent use of both factories, and
 * the buffered ZALNERA.Utility.Logger file writer. Database tests either clear their logger's rows
 * first or use a unique logger name, so each one asserts only on its own rows, read back through
 * Rows. Messages of the form "user^text" are checked to land in separate UserId and Message
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using MySqlConnector;
using Xunit;
using ZALNERA.SSO.Utility.Logging;
using ZALNERA.SSO.Utility.Logging.Impl;

namespace ZALNERA.SSO.Utility.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// This is the same "logging" section LogManager reads; the cast throws if the section is
        /// missing.
        /// </summary>
        private static readonly NameValueCollection Settings = (NameValueCollection)ConfigurationManager.GetSection("logging");

        /// <summary>
        /// This empty type serves only to supply a second logger name, through its full name,
        /// separate from LoggingTests.
        /// </summary>
        private class LevelProbe
        {
        }

        /// <summary>The rows of one logger: Level, DateTime, UserId, Message, Exception.</summary>
        private static List<object[]> Rows(string logger, bool deleteThem = false)
        {
            // The columns come back in order: Level, DateTime, UserId, Message, Exception.
            var rows = new List<object[]>();
            using (var connection = new MySqlConnection(Settings["connectionString"]))
            {
                connection.Open();
                var command = new MySqlCommand("SELECT Level, DateTime, UserId, Message, Exception FROM Log WHERE Logger = @logger", connection);
                // With deleteThem set, the same parameterised command becomes a DELETE.
                // ExecuteReader still runs it and returns no rows, so the list comes back empty.
                if (deleteThem)
                {
                    command.CommandText = "DELETE FROM Log WHERE Logger = @logger";
                }
                command.Parameters.AddWithValue("@logger", logger);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[5];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        private static ILogger NewLogger(string name, string connectionString)
        {
            // The configured settings are copied so the overrides stay local to this logger. Level
            // All lets every call through.
            var properties = new NameValueCollection(Settings);
            properties["level"] = "All";
            properties["connectionString"] = connectionString;
            return new DBLoggerFA(properties).GetLogger(name);
        }

        [Fact]
        public void ConfiguredLoggerWritesARowIntoMariaDb()
        {
            string name = typeof(LoggingTests).FullName;
            // Leftover rows from earlier runs are deleted so Assert.Single sees only this call's
            // row.
            Rows(name, true);

            // The text before "^" is expected in UserId and the rest in Message. The exception
            // goes to the Exception column.
            LogManager.GetLogger(typeof(LoggingTests)).Error("alice^boom", new InvalidOperationException("bad thing"));

            object[] row = Assert.Single(Rows(name));
            Assert.Equal((int)LogLevel.Error, Convert.ToInt32(row[0]));
            // The stored time is compared with the local clock, allowing a minute either way.
            Assert.InRange((DateTime)row[1], DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal("alice", row[2]);
            Assert.Equal("boom", row[3]);
            Assert.Contains("System.InvalidOperationException: bad thing", (string)row[4]);
        }

        [Fact]
        public void ConfiguredLevelKeepsLowerLevelsOut()
        {
            string name = typeof(LevelProbe).FullName;
            Rows(name, true);
            ILogger logger = LogManager.GetLogger(typeof(LevelProbe));
            // Together with the rows below, these asserts pin the configured level to Warn: Debug
            // and Info are dropped and Warn is kept.
            Assert.False(logger.IsDebugEnabled);
            Assert.True(logger.IsWarnEnabled);

            logger.Debug("debug^hidden");
            logger.Info("info^hidden");
            logger.Warn("shown");

            object[] row = Assert.Single(Rows(name));
            Assert.Equal((int)LogLevel.Warn, Convert.ToInt32(row[0]));
            // A message without "^" leaves UserId NULL. With no exception, the Exception column
            // holds an empty string rather than NULL.
            Assert.Equal(DBNull.Value, row[2]);
            Assert.Equal("shown", row[3]);
            Assert.Equal(string.Empty, row[4]);
        }

        [Fact]
        public void LongMessagesAreCutTo4000Characters()
        {
            string name = "long-" + Guid.NewGuid().ToString("N");
            // Both texts are longer than 4000 characters: 4500 characters of message, and an
            // exception whose message alone is 5000. Both columns are expected to be cut to
            // exactly 4000.
            NewLogger(name, Settings["connectionString"]).Fatal("bob^" + new string('x', 4500), new Exception(new string('e', 5000)));

            object[] row = Assert.Single(Rows(name));
            Assert.Equal("bob", row[2]);
            Assert.Equal(new string('x', 4000), row[3]);
            Assert.Equal(4000, ((string)row[4]).Length);
        }

        [Fact]
        public void AnUnreachableServerWritesNothingAndThrowsNothing()
        {
            // Nothing listens on the freed port, and Connection Timeout=5 bounds the wait. The
            // Error call must return without throwing, and the check then reads the real server to
            // confirm no row was written.
            int closedPort = ConfigHttpFileTests.FreePort();
            string name = "down-" + Guid.NewGuid().ToString("N");
            NewLogger(name, "Server=localhost;Port=" + closedPort + ";Database=sso_log;User ID=sso_log;Password=sso_log;Connection Timeout=5").Error("lost");
            Assert.Empty(Rows(name));
        }

        [Fact]
        public void FileLoggerWritesToTheConsoleOutsideARequest()
        {
            // Threshold Warn, no time stamp, no logger name, and no file name, so output goes to
            // the console.
            var properties = new NameValueCollection { { "level", "Warn" }, { "showDateTime", "false" }, { "showLogName", "false" } };
            ILogger logger = new FileLoggerFA(properties).GetLogger(typeof(LoggingTests));
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Console output is captured here and restored in finally, so later tests see the real
            // console even if a call throws.
            Console.SetOut(output);
            try
            {
                logger.Info("hidden");
                logger.Error("shown", new InvalidOperationException("bad"));
            }
            finally
            {
                Console.SetOut(console);
            }
            // The expected line has no time or name prefix, and the exception text follows the
            // message after one space.
            Assert.Contains("[Error] shown System.InvalidOperationException: bad" + Environment.NewLine, output.ToString());
            Assert.DoesNotContain("hidden", output.ToString());
        }

        [Fact]
        public void FactoriesHandOutLoggersToConcurrentCallers()
        {
            // Both factories are called from 8 parallel workers, each asking for 20000 names, and
            // every call must return a logger.
            foreach (ILoggerFactoryAdapter factory in new ILoggerFactoryAdapter[] { new FileLoggerFA(new NameValueCollection()), new DBLoggerFA(Settings) })
            {
                System.Threading.Tasks.Parallel.For(0, 8, thread =>
                {
                    for (int i = 0; i < 20000; i++)
                    {
                        Assert.NotNull(factory.GetLogger("n" + i));
                    }
                });
            }
        }

        [Fact]
        public void UtilityLoggerAppendsBufferedLinesToLogPath()
        {
            // The target file comes from the LogPath appSetting and is deleted first so only this
            // test's lines are counted.
            string path = ConfigurationManager.AppSettings["LogPath"];
            File.Delete(path);
            ZALNERA.Utility.Logger logger = ZALNERA.Utility.Logger.Get();

            // After about 500 characters the file does not exist yet, so the writer holds short
            // output in memory. The longer second line makes both lines reach disk, in order.
            logger.WriteLine("first " + new string('a', 500));
            Assert.False(File.Exists(path));
            logger.WriteLine("second " + new string('b', 600));

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            // Each line is a "yyyy-MM-dd HH:mm:ss" time stamp, a tab, then the text.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\tfirst a{500}$", lines[0]);
            Assert.EndsWith("\tsecond " + new string('b', 600), lines[1]);

            File.Delete(path);
            // 8 workers × 100 lines = 800 lines. Each line must arrive whole, with none lost or
            // merged.
            System.Threading.Tasks.Parallel.For(0, 8, thread =>
            {
                for (int i = 0; i < 100; i++)
                {
                    logger.WriteLine(new string('c', 1100));
                }
            });
            lines = File.ReadAllLines(path);
            Assert.Equal(800, lines.Length);
            Assert.All(lines, line => Assert.EndsWith("\t" + new string('c', 1100), line));
        }
    }
}
