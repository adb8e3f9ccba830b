/*
 * Runs the two database password tools as separate processes against a BrainMap.db in a per-test
 * temp folder, then inspects the file. Exec opens the file through the native sqlite3mc library,
 * applies a key when one is given, runs SQL and returns SQLite's result code. IsPlain checks the
 * file header. Run finds each built tool by walking up from the test output to the folder holding
 * RelationshipDepict.sln, and starts it with that folder as its working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// 003 sets BrainMap.db's password in the current folder, 002 removes it: each run as the built program.
    /// The files are read back through SQLite3 Multiple Ciphers, the library both programs load.
    /// </summary>
    public class DbPasswordToolsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dbtool-" + Guid.NewGuid().ToString("N"));

        public DbPasswordToolsTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [DllImport("sqlite3mc")] private static extern int sqlite3_open(byte[] file, out IntPtr db);
        [DllImport("sqlite3mc")] private static extern int sqlite3_key(IntPtr db, byte[] key, int length);
        [DllImport("sqlite3mc")] private static extern int sqlite3_exec(IntPtr db, byte[] sql, IntPtr callback, IntPtr arg, IntPtr error);
        [DllImport("sqlite3mc")] private static extern int sqlite3_close(IntPtr db);

        private static int Exec(string file, string key, string sql)
        {
            // The native API takes char pointers, so strings go over as UTF-8 byte arrays ending
            // in NUL.
            sqlite3_open(Encoding.UTF8.GetBytes(file + "\0"), out IntPtr db);
            try
            {
                if (key != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(key);
                    // The key is applied right after open and before any statement, so every page
                    // is read or written with it.
                    sqlite3_key(db, bytes, bytes.Length);
                }
                return sqlite3_exec(db, Encoding.UTF8.GetBytes(sql + "\0"), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            finally
            {
                sqlite3_close(db);
            }
        }

        /// <summary>
        /// A plain SQLite file begins with the header text "SQLite format 3" followed by NUL; only
        /// the 15 text bytes are compared.
        /// </summary>
        private static bool IsPlain(string file) => Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 15) == "SQLite format 3";

        private static int Run(string folder, string project, string assembly)
        {
            string output = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // For an output folder such as .../bin/Debug/net10.0, the parent is .../bin/Debug,
            // which gives Debug, so the tools are looked up under the same configuration.
            string configuration = Path.GetFileName(Path.GetDirectoryName(output));
            string root = output;
            // At the drive root, GetDirectoryName returns null and Path.Combine then throws, so a
            // missing solution file ends in an exception instead of an endless loop.
            while (!File.Exists(Path.Combine(root, "RelationshipDepict.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            string program = Path.Combine(root, project, "bin", configuration, "net10.0", assembly + ".dll");
            // When DOTNET_HOST_PATH is set, that host runs the tool; otherwise dotnet is looked up
            // on PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", $"\"{program}\"") { WorkingDirectory = folder, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // Standard error is drained before WaitForExit so the child cannot block on a full
                // pipe; its text is discarded.
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void EncryptingToolLeavesAFileThatOpensOnlyWithItsPassword()
        {
            string file = Path.Combine(folder, "BrainMap.db");
            Assert.Equal(0, Exec(file, null, "create table t(a); insert into t values(1);"));

            // The tool works on BrainMap.db in its working directory, which Run sets to this
            // test's folder.
            Assert.Equal(0, Run(folder, "003_BrainMapDBEncrypted", "BrainMapDBEncrypted"));

            Assert.False(IsPlain(file));
            Assert.Equal(26, Exec(file, null, "select a from t")); // SQLITE_NOTADB
            Assert.Equal(0, Exec(file, "<DATABASE_PASSWORD>", "select a from t"));
        }

        [Fact]
        public void DecryptingToolLeavesAPlainFile()
        {
            string file = Path.Combine(folder, "BrainMap.db");
            // The file is created with a key, so it is already encrypted before the tool runs.
            Assert.Equal(0, Exec(file, "YOUR_PASSWORD", "create table t(a); insert into t values(1);"));
            Assert.False(IsPlain(file));

            Assert.Equal(0, Run(folder, "002_BrainMapDBDeEncrypted", "BrainMapDBDeEncrypted"));

            Assert.True(IsPlain(file));
            Assert.Equal(0, Exec(file, null, "select a from t"));
        }
    }
}
