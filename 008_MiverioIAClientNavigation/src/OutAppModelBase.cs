/*
 * Describes an external program for ShowOutApp. Subclasses set Path and UriKind and may supply
 * PipeName; InitOutAppInfo receives the query pairs and data before launch or on reuse, and
 * Dispose is called from process_Exited once the program ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 外部程序模型
    /// </summary>
    public class OutAppModelBase
    {
        /// <summary>
        /// 外部程序路径
        /// </summary>
        public string Path { get; protected set; }
        /// <summary>
        /// 外部程序URI路径类型
        /// </summary>
        public UriKind UriKind = UriKind.RelativeOrAbsolute;
        /// <summary>
        /// 外部程序管道名称
        /// </summary>
        public virtual string PipeName { get; }
        /// <summary>
        /// 获取完整的外部程序路径
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullFileName()
        {
            // Absolute returns Path unchanged, and Relative always prefixes the current directory.
            // RelativeOrAbsolute keeps Path when File.Exists finds it, either absolute or relative
            // to the current directory, and prefixes otherwise. For example, tools\a.exe run from
            // C:\app that File.Exists cannot find gives C:\app//tools\a.exe.
            switch (UriKind)
            {
                case UriKind.Absolute:
                    return Path;
                case UriKind.Relative:
                    string asmPath =$"{Environment.CurrentDirectory}//{Path}" ;
                    return asmPath;
                case UriKind.RelativeOrAbsolute:
                    if (File.Exists(Path))
                    {
                        return Path;
                    }
                    else
                    { 
                        string rootPath = $"{Environment.CurrentDirectory}//{Path}";
                        return rootPath;
                    }
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// 设置一些启动参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="data"></param>
        public virtual void InitOutAppInfo(Dictionary<string, object> param = null, object data = null)
        {

        }
        /// <summary>
        /// 外部程序被关闭后自动执行该方法，用于释放资源
        /// </summary>
        public virtual void Dispose()
        {

        }
    }
}
