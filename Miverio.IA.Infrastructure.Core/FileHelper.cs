using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// Folder copy and the folder-to-zip packing that chart export and import use.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Copies every file and folder under source into target, overwriting files of the same name.
        /// </summary>
        public static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// Writes the folder into the zip as parentPath + folder name + "/" + each file's relative path,
        /// so the folder's own name is the top entry of the archive.
        /// </summary>
        public static void ZipMultiFiles(string folder, ZipOutputStream zip, string parentPath)
        {
            string entryFolder = parentPath + Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, '/', '\\')) + "/";
            foreach (var file in Directory.GetFiles(folder))
            {
                zip.PutNextEntry(new ZipEntry(entryFolder + Path.GetFileName(file)));
                using (var stream = File.OpenRead(file))
                {
                    stream.CopyTo(zip);
                }
                zip.CloseEntry();
            }
            foreach (var child in Directory.GetDirectories(folder))
            {
                ZipMultiFiles(child, zip, entryFolder);
            }
        }

        /// <summary>
        /// Extracts every entry of the zip stream under targetFolder, keeping the entries' folders.
        /// </summary>
        public static void UnZipMultiFiles(string zipFileName, ZipInputStream zip, string targetFolder)
        {
            ZipEntry entry;
            while ((entry = zip.GetNextEntry()) != null)
            {
                string path = Path.Combine(targetFolder, entry.Name);
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var output = File.Create(path))
                {
                    zip.CopyTo(output);
                }
            }
        }

        /// <summary>
        /// Writes the whole buffer to the stream.
        /// </summary>
        public static void writeAll(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
