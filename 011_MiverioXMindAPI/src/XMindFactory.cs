using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Miverio.XMindAPI
{
    /// <summary>
    /// Reads an .xmind file, a zip archive holding the sheets as content.json, into flat node rows.
    /// </summary>
    public class XMindFactory
    {
        private readonly string _filePath;

        public XMindFactory(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// The rows of every sheet; null when the archive holds no content.json.
        /// </summary>
        public List<XMindNode> XMindData()
        {
            using (ZipArchive archive = ZipFile.OpenRead(_filePath))
            {
                ZipArchiveEntry entry = archive.GetEntry("content.json");
                if (entry == null)
                {
                    return null;
                }
                using (var reader = new StreamReader(entry.Open()))
                {
                    return new ZoneXMindAPI().XMindNode(reader.ReadToEnd());
                }
            }
        }
    }
}
