using System;
using System.IO;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// Where the program keeps its files: user data under LocalApplicationData\BrainMap, the
    /// database template beside the program.
    /// </summary>
    public static class FileAndFolderConstants
    {
        public static string LocalApplicationDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrainMap");

        public static string LocalApplicationDBPath => Path.Combine(LocalApplicationDataPath, "Db", "BrainMap.db");

        /// <summary>
        /// The database template folder that ships with the program, copied to LocalApplicationDataPath\Db on first start.
        /// </summary>
        public static string CommonDataDBPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Db");

        public static string LocalApplicationAttachFilesPath => Path.Combine(LocalApplicationDataPath, "AttachFiles");

        public static string LocalApplicationCustomTemplatePath => Path.Combine(LocalApplicationDataPath, "Template", "Custom");

        public static string LocalApplicationSystemTemplatePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template");

        public static string TemplateFileSuffix => ".tpl";

        public static string UserDataPath => Path.Combine(LocalApplicationDataPath, "UserData");
    }
}
