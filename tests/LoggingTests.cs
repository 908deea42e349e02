/*
 * Checks that Log.obj and two Common helpers write what they should to the daily log, and that old
 * log files are pruned. Each test tags its entries with a fresh GUID, so it finds only its own
 * lines in a log shared by all runs of the day. Log files are read back from the logs folder under
 * the test binaries.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Mail;
using FogofDM;
using Xunit;

namespace Tests
{
    public class LoggingTests
    {
        /// <summary>The day's log that the shipped NLog.config writes.</summary>
        static string TodaysLog()
        {
            // The log is named by today's date. Read sharing with ReadWrite lets the file open
            // while the logger still has it open.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ObjLogsEachArgumentAsJsonAndSkipsFileStreams()
        {
            string id = Guid.NewGuid().ToString("N");
            string skipped = Path.Combine(Path.GetTempPath(), id + ".tmp");
            using (var fs = new FileStream(skipped, FileMode.Create))
                Log.obj(new { first = id }, fs, new { second = id });
            File.Delete(skipped);
            var mail = new MailMessage();
            mail.Attachments.Add(new Attachment(new MemoryStream(new byte[] { 1 }), "map.png"));
            Log.obj(mail);
            // Logging a MailMessage leaves its attachment collection as it was.
            Assert.Single(mail.Attachments);

            string log = TodaysLog();
            Assert.Contains("{\"first\":\"" + id + "\"}", log);
            Assert.Contains("{\"second\":\"" + id + "\"}", log);
            Assert.DoesNotContain(skipped, log);
        }

        [Fact]
        public void ObjWithMessageLogsTheMessageFirst()
        {
            string id = Guid.NewGuid().ToString("N");
            Log.obj("message " + id, new { value = id });

            string log = TodaysLog();
            int message = log.IndexOf("message " + id);
            Assert.True(message >= 0);
            // The message text appears in the log before the serialized object.
            Assert.True(log.IndexOf("{\"value\":\"" + id + "\"}") > message);
        }

        [Fact]
        public void DataSetPrintAllErrorsLogsEachTableAndColumnError()
        {
            string id = Guid.NewGuid().ToString("N");
            var set = new DataSet();
            DataTable table = set.Tables.Add("Monsters" + id);
            table.Columns.Add("Name");
            // The error is set on a single column of the row, so it is a column error, not a row
            // error.
            table.Rows.Add("Orc").SetColumnError("Name", "too long " + id);

            Common.DataSetPrintAllErrors(set);

            string log = TodaysLog();
            Assert.Contains("Monsters" + id, log);
            // Column name and error text are logged on one line, separated by a space.
            Assert.Contains("Name too long " + id, log);
        }

        [Fact]
        public void DeleteOldLogFilesRemovesOnlyFilesOlderThanFifteenDays()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, "old.log"), recent = Path.Combine(folder, "recent.log");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            // Sixteen days old is past the fifteen-day limit; the untouched file is brand new.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-16));

            Common.DeleteOldLogFiles(folder);

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Directory.Delete(folder, true);
            // Called again on a folder that no longer exists, and it must not throw.
            Common.DeleteOldLogFiles(folder);
        }
    }
}
