/*
 * Tests Loger's static WriteLog overloads, the isConsole switch, size-based rotation through
 * filesize and deleteLog against today's log file in the application base directory. Tests that
 * change a static field put it back in a finally block, so later tests see the defaults again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// 所有测试共用 Loger 的静态字段和日志目录，不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelvoLin.Tests
{
    public class LogerTests
    {
        static string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Computed once when the class loads, so it names the date the run started, in the form
        /// PrintService plus yyyyMMdd plus .log.
        /// </summary>
        static string TodayLog = Path.Combine(Dir, "PrintService" + DateTime.Now.ToString("yyyyMMdd") + ".log");

        static string Read(string path)
        {
            // A missing file reads as empty, so checks still work after rotation has moved the
            // file away.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void WriteLog_appends_messages_and_exceptions_to_todays_file()
        {
            // GUIDs keep these messages distinct from text that earlier runs left in the same
            // daily file.
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            Loger.WriteLog(first);
            Loger.WriteLog(second);
            Exception error;
            try
            {
                // Throwing the exception fills in StackTrace and Source, which the log text is
                // then checked for.
                throw new InvalidOperationException("打印失败 " + first);
            }
            catch (Exception ex)
            {
                error = ex;
                Loger.WriteLog(ex);
            }

            string text = Read(TodayLog);
            // Both messages must be present, with first before second, which shows the writes are
            // appended in call order.
            Assert.True(text.IndexOf(first) >= 0 && text.IndexOf(first) < text.IndexOf(second));
            Assert.Contains("错误信息：" + error.Message, text);
            Assert.Contains("错误源：" + error.Source, text);
            Assert.Contains(error.StackTrace, text);
        }

        [Fact]
        public void WriteLog_with_isConsole_goes_to_console_only()
        {
            string msg = Guid.NewGuid().ToString();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // isConsole is static, so it is reset in finally along with the console writer to keep
            // it from leaking into other tests.
            Loger.isConsole = true;
            try
            {
                Loger.WriteLog(msg);
            }
            finally
            {
                Loger.isConsole = false;
                Console.SetOut(console);
            }
            Assert.Contains(msg, output.ToString());
            Assert.DoesNotContain(msg, Read(TodayLog));
        }

        [Fact]
        public void File_past_filesize_is_moved_to_BCLogs_and_next_write_starts_fresh()
        {
            string big = new string('x', 200) + Guid.NewGuid(), next = Guid.NewGuid().ToString();
            long filesize = Loger.filesize;
            // A limit of 100 is smaller than the 200+ character message, so this single write is
            // expected to go past the limit and be moved to BCLogs right away.
            Loger.filesize = 100;
            try
            {
                Loger.WriteLog(big);
                Assert.False(File.Exists(TodayLog));
                Assert.Contains(Directory.GetFiles(Path.Combine(Dir, "BCLogs"), "PrintService*"), f => Read(f).Contains(big));
                Loger.WriteLog(next);
            }
            finally
            {
                Loger.filesize = filesize;
            }
            // The next write starts a new file that holds only this line and a newline.
            Assert.Equal(next + Environment.NewLine, Read(TodayLog));
        }

        [Fact]
        public void deleteLog_keeps_the_10_newest_files()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            for (int i = 0; i < 12; i++)
            {
                File.WriteAllText(Path.Combine(dir, "PrintService" + i.ToString("00")), "");
                // The pause gives the twelve files distinct timestamps, so their age order is well
                // defined.
                Thread.Sleep(20);
            }
            File.WriteAllText(Path.Combine(dir, "other.log"), "");

            Loger.deleteLog(dir);

            string[] left = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(c => c, StringComparer.Ordinal).ToArray();
            Directory.Delete(dir, true);
            // Twelve matching files with ten kept means 00 and 01 go. other.log does not start
            // with PrintService, so it stays.
            Assert.Equal(Enumerable.Range(2, 10).Select(i => "PrintService" + i.ToString("00")).Concat(new[] { "other.log" }), left);
        }
    }
}
