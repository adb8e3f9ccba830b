/*
 * Builds one log4net logger per process that writes to a UTF-8 text file under the local
 * application data folder, with a new file each day. It also turns an exception chain into a short
 * text summary. InitLogger creates the logger on its first call, stores it in static fields, and
 * returns that same instance on later calls. GetAggregateBrife and GetBrifeFromAggregateException
 * call each other, so each inner exception of an aggregate is summarised by walking its own chain.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Miverio.IA.LogService.LogLocal.Implementation
{
    internal static class Log4NetAdapter
    {
        internal static ILog InitLogger()
        {
            if (_log == null)
            {
                _hierarchy = (Hierarchy)LogManager.GetRepository();
                // A threshold of All means the repository drops no event before it reaches the
                // logger.
                _hierarchy.Threshold = log4net.Core.Level.All;
                // The logger is built straight from the factory instead of through LogManager, so
                // its hierarchy, appender and level are all set by hand below.
                var log = _hierarchy.LoggerFactory.CreateLogger(_hierarchy, "");
                log.Hierarchy = _hierarchy;
                log.AddAppender(InitFileAppender());
                log.Repository.Configured = true;
                log.Level = log4net.Core.Level.All;
                // Wrapping the raw logger in LogImpl gives callers the ILog methods such as Warn
                // and Error.
                _log = new log4net.Core.LogImpl(log);
            }
            return _log;
        }

        private static log4net.Appender.IAppender InitFileAppender()
        {
            // Each entry begins with two blank lines, then the time, then the level padded to five
            // characters, then the message, then a trailing description label.
            var patternLayout = new log4net.Layout.PatternLayout
            {
                ConversionPattern = "%n%n记录时间: %date %n日志等级: %-5level %n%message%n日志描述: %newline"
            };
            // log4net ignores the layout's property values until ActivateOptions runs.
            patternLayout.ActivateOptions();

            // File names a folder. Because StaticLogFileName is false and rolling is by date, the
            // DatePattern is added to that folder path, so each day's log goes under a year
            // folder, then a year-month folder, in a file named by the full date plus _Log.txt.
            var rollingFileAppender = new RollingFileAppender
            {
                File = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "BrainMap",
                    @"Log\"),
                AppendToFile = true,
                MaxSizeRollBackups = 5,         //目录文件数量
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "yyyy\\\\yyyyMM\\\\yyyyMMdd'_Log.txt'",
                StaticLogFileName = false,
                MaximumFileSize = "100MB",      //文件大小限制
                Layout = patternLayout,
                Encoding = Encoding.UTF8,
                LockingModel = new FileAppender.MinimalLock()  //选择轻锁模式,否则日志打印会出现异常
            };
            // This applies the settings above and opens the target file. It must run before the
            // appender is attached.
            rollingFileAppender.ActivateOptions();
            return rollingFileAppender;
        }
        //Fields
        private static ILog _log;
        private static Hierarchy _hierarchy;

        /// <summary>
        /// 获取聚合异常
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string GetAggregateBrife(this Exception ex)
        {
            // Each exception in the InnerException chain adds one "Type: Message" line. A null ex
            // returns an empty string.
            var resultBuilder = new StringBuilder();
            var anyException = ex;
            while (anyException != null)
            {
                if (anyException is AggregateException)
                {
                    resultBuilder.AppendLine(GetBrifeFromAggregateException(anyException as AggregateException));
                    // The aggregate's InnerException is its first inner exception, already summarised above.
                    break;
                }
                else
                {
                    resultBuilder.AppendLine($"{anyException.GetType()}: {anyException.Message}");
                }
                anyException = anyException.InnerException;
            }
            return resultBuilder.ToString();
        }

        public static string GetBrifeFromAggregateException(this AggregateException ex)
        {
            // Each inner exception is summarised on its own, and the results are joined with a
            // newline and tab. For example, an aggregate holding two exceptions gives two
            // summaries on indented lines.
            return string.Join("\n\t", ex.InnerExceptions.Select(m => m.GetAggregateBrife()));
        }
    }
}
