/*
 * Checks the local file log by writing tagged entries through LogLocalFactory and then searching
 * today's log file under the BrainMap folder of LocalApplicationData. TodayLog finds the file by
 * its date-based name anywhere below that folder. It reads the file with FileShare.ReadWrite so
 * the logger can keep it open meanwhile. Every entry carries a fresh GUID tag, so a match can only
 * come from the current test. The "Day log" collection stops these tests from running in parallel
 * with other classes that share it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Miverio.IA.LogService.LogLocal;
using Xunit;

namespace RelationshipDepict.Tests
{
    [Collection("Day log")]
    public class LogLocalTests
    {
        /// <summary>
        /// Returns an empty string when today's log does not exist yet, so a Contains assertion
        /// fails instead of the search throwing. The file name is the eight-digit local date
        /// followed by "_Log.txt".
        /// </summary>
        static string TodayLog()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrainMap");
            var name = DateTime.Now.ToString("yyyyMMdd") + "_Log.txt";
            var file = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).FirstOrDefault(f => f.EndsWith(name));
            return file == null ? string.Empty : ReadShared(file);
        }

        static string ReadShared(string file)
        {
            // FileShare.ReadWrite lets the read succeed while the logger still holds the file open
            // for writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ErrorWithExceptionIsWrittenToTheDaysLog()
        {
            var tag = Guid.NewGuid().ToString("N");
            // Both the message and the exception's type-qualified text must appear in the day's
            // log.
            LogLocalFactory.LogError("error " + tag, new InvalidOperationException("inner " + tag));
            var log = TodayLog();
            Assert.Contains("error " + tag, log);
            Assert.Contains("System.InvalidOperationException: inner " + tag, log);
        }

        [Fact]
        public void AnAggregateIsSummarisedOnce()
        {
            var tag = Guid.NewGuid().ToString("N");
            // The aggregate holds two inner exceptions, and the first of them has its own inner
            // cause.
            var aggregate = new AggregateException(new InvalidOperationException("first " + tag, new ArgumentException("cause " + tag)), new TimeoutException("second " + tag));
            LogLocalFactory.LogError("aggregate " + tag, aggregate);
            // The summary puts each later inner exception on a tabbed line; the appended stack text does not.
            var summaries = TodayLog().Split("\tSystem.TimeoutException: second " + tag).Length - 1;
            // Splitting on the tabbed TimeoutException line yields one more piece than there are
            // occurrences, so one occurrence means the summary was written exactly once.
            Assert.Equal(1, summaries);
        }

        [Fact]
        public void InfoIsWrittenOnlyWhenOpenLogInfoIsOne()
        {
            var off = Guid.NewGuid().ToString("N");
            var named = Guid.NewGuid().ToString("N");
            // No "OpenLogInfo" here: the plain overload is silent, the one with caller names writes.
            LogLocalFactory.LogInfo("info " + off);
            // The overload that takes namespace, class and method names writes even though the
            // switch is absent.
            LogLocalFactory.LogInfo("info " + named, "Ns", "Cls", "Method");
            var log = TodayLog();
            Assert.DoesNotContain(off, log);
            Assert.Contains("info " + named, log);

            // The switch is read once per load, so "1" is tried on a fresh copy of the assembly.
            var on = Guid.NewGuid().ToString("N");
            // The switch is set before the copy loads, so the copy's one-time read sees "1".
            AppContext.SetData("OpenLogInfo", "1");
            try
            {
                // A collectible load context gives the copied assembly its own static state,
                // separate from the already loaded LogLocalFactory. The copy's type is distinct
                // from the one this test compiled against, so LogInfo is reached through
                // reflection.
                var context = new AssemblyLoadContext("log-on", true);
                var copy = context.LoadFromAssemblyPath(typeof(LogLocalFactory).Assembly.Location);
                copy.GetType(typeof(LogLocalFactory).FullName)
                    .GetMethod("LogInfo", new[] { typeof(string) })
                    .Invoke(null, new object[] { "info " + on });
            }
            finally
            {
                // Clearing the switch in finally keeps later loads in this process from seeing it.
                AppContext.SetData("OpenLogInfo", null);
            }
            Assert.Contains("info " + on, TodayLog());
        }
    }
}
