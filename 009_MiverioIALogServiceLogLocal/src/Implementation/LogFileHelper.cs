/*
 * Builds a log message with a header naming the calling namespace, class and method, adds an
 * exception summary when an exception is given, and sends the text to the shared log4net logger at
 * the level requested. The header comes from the stack trace or from strings the caller passes in.
 * In the exception overloads, the Warning, Error, Fatal and Debug cases also pass the exception
 * object to log4net, while Info and the default case log only the text.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace Miverio.IA.LogService.LogLocal.Implementation
{
    internal class LogFileHelper
    {
        private readonly ILog _log;
        public LogFileHelper()
        {
            // Every instance receives the same cached logger, so creating a helper for each call
            // does not reopen the file.
            _log = Log4NetAdapter.InitLogger();
        }

        internal void Log(string message, LogLocalType loggerType)
        {
            // GetNameSpaceInfo returns null when the stack lookup fails. string.Format shows null
            // as empty text, so the message is still logged, only without the header.
            var tip = string.Format("{0}日志信息: {1}", GetNameSpaceInfo(), message);
            switch (loggerType)
            {
                case LogLocalType.Warning: _log.Warn(tip); break;
                case LogLocalType.Error: _log.Error(tip); break;
                case LogLocalType.Fatal: _log.Fatal(tip); break;
                case LogLocalType.Debug: _log.Debug(tip); break;
                case LogLocalType.Info: _log.Info(tip); break;
                // A LogLocalType value outside the declared members is logged as Info.
                default: _log.Info(tip); break;
            }
        }

        internal void Log(string message,
                          LogLocalType loggerType,
                          string nameSpaceName,
                          string className,
                          string methodName)
        {
            var tip = string.Format("{0}日志信息: {1}", GetNameSpaceInfo(nameSpaceName, className, methodName), message);
            switch (loggerType)
            {
                case LogLocalType.Warning: _log.Warn(tip); break;
                case LogLocalType.Error: _log.Error(tip); break;
                case LogLocalType.Fatal: _log.Fatal(tip); break;
                case LogLocalType.Debug: _log.Debug(tip); break;
                case LogLocalType.Info: _log.Info(tip); break;
                default: _log.Info(tip); break;
            }
        }

        internal void Log(string message, Exception ex, LogLocalType loggerType)
        {
            // Because GetAggregateBrife is an extension method, a null ex does not throw here. It
            // only gives empty detail text.
            var tip = string.Format("{0}日志信息: {1}\n详细信息: {2}", GetNameSpaceInfo(), message, ex.GetAggregateBrife());
            switch (loggerType)
            {
                case LogLocalType.Warning: _log.Warn(tip, ex); break;
                case LogLocalType.Error: _log.Error(tip, ex); break;
                case LogLocalType.Fatal: _log.Fatal(tip, ex); break;
                case LogLocalType.Debug: _log.Debug(tip, ex); break;
                // This case does not pass ex, so log4net adds no stack trace and only the summary
                // in tip shows the error.
                case LogLocalType.Info: _log.Info(tip); break;
                default: _log.Info(tip); break;
            }
        }

        internal void Log(string message,
                          Exception ex,
                          LogLocalType loggerType,
                          string nameSpaceName,
                          string className,
                          string methodName)
        {
            var tip = string.Format("{0}日志信息: {1}\n详细信息: {2}",
                                    GetNameSpaceInfo(nameSpaceName, className, methodName),
                                    message,
                                    ex.GetAggregateBrife());
            switch (loggerType)
            {
                case LogLocalType.Warning: _log.Warn(tip, ex); break;
                case LogLocalType.Error: _log.Error(tip, ex); break;
                case LogLocalType.Fatal: _log.Fatal(tip, ex); break;
                case LogLocalType.Debug: _log.Debug(tip, ex); break;
                case LogLocalType.Info: _log.Info(tip); break;
                default: _log.Info(tip); break;
            }
        }

        /// <summary>
        /// 获取调用日志方法命名空间、方法名等信息
        /// </summary>
        public string GetNameSpaceInfo()
        {
            try
            {
                var rtn = new StringBuilder();
                // Frame 0 is this method, frame 1 is Log, frame 2 is the LogLocalFactory method,
                // and frame 3 is the code that called the factory. A different call depth reports
                // the wrong method.
                var method = new StackTrace().GetFrame(3).GetMethod();
                // If the frame is missing or has no ReflectedType, a NullReferenceException is
                // thrown here and caught below.
                var namespaceName = method.ReflectedType.Namespace;
                var className = method.ReflectedType.Name;
                var methodName = method.Name;
                rtn.Append("命名空间: ");
                rtn.Append(namespaceName);
                rtn.Append(Environment.NewLine);
                rtn.Append("所属类名: ");
                rtn.Append(className);
                rtn.Append(Environment.NewLine);
                rtn.Append("方法名称: ");
                rtn.Append(methodName);
                rtn.Append(Environment.NewLine);
                return rtn.ToString();
            }
            catch
            {
                // Any failure gives null, so the message is logged without a location header.
                return null;
            }
        }

        /// <summary>
        /// The location comes only from the arguments. A null argument leaves that field empty.
        /// </summary>
        public string GetNameSpaceInfo(string nameSpaceName,
                                       string className,
                                       string methodName)
        {
            try
            {
                var rtn = new StringBuilder();
                rtn.Append("命名空间: ");
                rtn.Append(nameSpaceName);
                rtn.Append(Environment.NewLine);
                rtn.Append("所属类名: ");
                rtn.Append(className);
                rtn.Append(Environment.NewLine);
                rtn.Append("方法名称: ");
                rtn.Append(methodName);
                rtn.Append(Environment.NewLine);
                return rtn.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
