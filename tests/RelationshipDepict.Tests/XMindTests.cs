/*
 * Checks that XMindFactory reads the content.json of a .xmind zip into flat rows carrying id,
 * type, sheet id and parent links. MakeXMind writes such a zip to the temp folder, and Sheet is a
 * small map shared by several tests. The tests cover row order and parents, summaries, detached
 * topics, empty or missing content, and broken JSON.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Miverio.XMindAPI;
using Xunit;

namespace RelationshipDepict.Tests
{
    public class XMindTests
    {
        /// <summary>
        /// Builds the archive from the given JSON and always adds a metadata.json holding an empty
        /// object.
        /// </summary>
        internal static string MakeXMind(string contentJson)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xmind");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Null leaves out content.json entirely, while an empty string writes an empty
                // entry; both cases are tested.
                if (contentJson != null)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry("content.json").Open()))
                        writer.Write(contentJson);
                }
                using (var writer = new StreamWriter(zip.CreateEntry("metadata.json").Open()))
                    writer.Write("{}");
            }
            return path;
        }

        /// <summary>
        /// Root r has attached children a (which holds a1) and b, plus detached d; rows come out
        /// depth-first as r, a, a1, b, d.
        /// </summary>
        internal const string Sheet = @"[{""id"":""s1"",""class"":""sheet"",""title"":""Sheet 1"",
  ""rootTopic"":{""id"":""r"",""class"":""topic"",""title"":""Root"",""structureClass"":""org.xmind.ui.map.unbalanced"",
    ""children"":{
      ""attached"":[{""id"":""a"",""title"":""A"",""children"":{""attached"":[{""id"":""a1"",""title"":""A1""}]}},
                    {""id"":""b"",""title"":""B""}],
      ""detached"":[{""id"":""d"",""title"":""Floating""}]}}}]";

        [Fact]
        public void XMindFileIsReadIntoRowsWithParents()
        {
            var rows = new XMindFactory(MakeXMind(Sheet)).XMindData();

            Assert.Equal(new[] { "r", "a", "a1", "b", "d" }, rows.Select(r => r.ID));
            Assert.All(rows, r => Assert.Equal("s1", r.SheetID));
            var root = rows[0];
            // The root row has type root and a null parent, unlike a detached topic, whose
            // ParentID is an empty string.
            Assert.Equal(("root", "Root", null), (root.Type, root.Name, root.ParentID));
            Assert.Equal("r", rows.Single(r => r.ID == "a").ParentID);
            Assert.Equal(("a", "A"), (rows.Single(r => r.ID == "a1").ParentID, rows.Single(r => r.ID == "a1").ParentName));
            Assert.Equal("r", rows.Single(r => r.ID == "b").ParentID);
        }

        [Fact]
        public void EachSummaryTakesItsOwnTopicAndRange()
        {
            // Topic a has two summaries; each summary row takes its own topicId as ParentID and
            // its own range string as ParentName.
            const string sheet = @"[{""id"":""s1"",""title"":""Sheet 1"",""rootTopic"":{""id"":""r"",""title"":""Root"",""children"":{""attached"":[
  {""id"":""a"",""title"":""A"",""summaries"":[{""id"":""m1"",""range"":""(0,0)"",""topicId"":""t1""},{""id"":""m2"",""range"":""(1,1)"",""topicId"":""t2""}]}]}}}]";
            var rows = new XMindFactory(MakeXMind(sheet)).XMindData();

            Assert.Equal(new[] { ("t1", "(0,0)"), ("t2", "(1,1)") }, rows.Where(r => r.Type == "summaries").Select(r => (r.ParentID, r.ParentName)));
        }

        [Fact]
        public void DetachedTopicHasNoParent()
        {
            var floating = new XMindFactory(MakeXMind(Sheet)).XMindData().Single(r => r.ID == "d");
            Assert.Equal(("detached", "Floating", string.Empty), (floating.Type, floating.Name, floating.ParentID));
        }

        [Fact]
        public void EmptyOrMissingContentGivesNoRows()
        {
            // XMindData returns null, not an empty list, both for an empty content.json and for
            // none at all.
            Assert.Null(new XMindFactory(MakeXMind(string.Empty)).XMindData());
            Assert.Null(new XMindFactory(MakeXMind(null)).XMindData());
        }

        [Fact]
        public void BrokenContentThrows()
        {
            // Truncated JSON ends in an exception rather than a null result.
            Assert.ThrowsAny<Exception>(() => new XMindFactory(MakeXMind("[{\"id\":")).XMindData());
        }
    }
}
