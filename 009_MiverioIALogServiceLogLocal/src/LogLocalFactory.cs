/*
 * Public static entry points for local file logging. Each call creates a new LogFileHelper and
 * sends the message on at a fixed level. Extension overloads let an exception log itself, for
 * example ex.LogFileError("save failed"). The overloads without location strings find the caller
 * from a fixed stack depth, so they give the right location only when called directly from the
 * code being logged. Only the single-argument LogInfo checks the OpenLogInfo switch.
 */
using Miverio.IA.LogService.LogLocal.Implementation;
using System;

namespace Miverio.IA.LogService.LogLocal
{
    public static class LogLocalFactory
    {
        /// <summary>
        /// 是否需要打印日志
        /// </summary>
        static bool openLogInfo = true;
        /// <summary>
        /// The setting is read once, when the type first initialises. Only the string "1" turns
        /// Info logging on. A missing key or a non-string value sets the switch to false, replacing
        /// the field's initial true.
        /// </summary>
        static LogLocalFactory()
        {
            var openLog = AppContext.GetData("OpenLogInfo") as string;
            openLogInfo = (openLog != null) && (openLog.ToLower() == "1");
        }

        public static void LogInfo(string message)
        {
            if (openLogInfo)
            {
                // Creating a helper each time is cheap, because every helper shares the logger
                // cached in Log4NetAdapter.
                var logger = new LogFileHelper();
                logger.Log(message, LogLocalType.Info);
            }
        }


        /// <summary>
        /// Unlike the single-argument LogInfo, this overload ignores openLogInfo and always writes.
        /// </summary>
        public static void LogInfo(string message, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, LogLocalType.Info, nameSpaceName, className, methodName);
        }

        public static void LogWarning(string message, Exception exception)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Warning);
        }


        public static void LogWarning(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Warning, nameSpaceName, className, methodName);
        }

        public static void LogError(string message, Exception exception)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Error);
        }

        public static void LogError(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Error, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// No exception is given, so the entry carries only the message and the caller's location.
        /// </summary>
        public static void LogFatal(string message)
        {
            var logger = new LogFileHelper();
            logger.Log(message, LogLocalType.Fatal);
        }

        public static void LogFatal(string message, Exception exception)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Fatal);
        }

        public static void LogFatal(string message, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }

        public static void LogFatal(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// Called as an extension, this adds one frame of its own, like the other factory methods,
        /// so the stack depth used to find the caller still holds.
        /// </summary>
        public static void LogFileWarning(this Exception exception, string message)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Warning);
        }


        public static void LogFileWarning(
            this Exception exception,
            string message,
            string nameSpaceName,
            string className,
            string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Warning, nameSpaceName, className, methodName);
        }

        public static void LogFileError(this Exception exception, string message)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Error);
        }

        public static void LogFileError(
            this Exception exception,
            string message,
            string nameSpaceName,
            string className,
            string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Error, nameSpaceName, className, methodName);
        }

        public static void LogFileFatal(this Exception exception, string message)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Fatal);
        }


        public static void LogFileFatal(this Exception exception, string message, string nameSpaceName, string className, string methodName)
        {
            var logger = new LogFileHelper();
            logger.Log(message, exception, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }
    }
}
