// Stand-in for the maker's cloud web API, run as a process:
//   dotnet run --project stubs/CloudService -- [port] [--release <version> <url> [notes] [--force]]
// then point the client at it (AppContext "mainwebsite" = http://127.0.0.1:PORT/main, "brainwebsite" = http://127.0.0.1:PORT/brain).
// --release publishes the client release that GetNewVersion and the heartbeat answer: its version, the
// installer's download address, the release notes, and whether the update is forced.
using System;
using System.IO;
using System.Linq;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out int given) ? given : 5080;
            using (var server = new CloudServer(port))
            {
                int release = Array.IndexOf(args, "--release");
                if (release >= 0 && args.Length > release + 2)
                {
                    string version = args[release + 1], url = args[release + 2];
                    string notes = args.Length > release + 3 && args[release + 3] != "--force" ? args[release + 3] : string.Empty;
                    server.NewestClientVersion = new
                    {
                        version, updateTime = DateTime.Today.ToString("yyyy-MM-dd"), url, fileName = Path.GetFileName(new Uri(url).LocalPath),
                        updateContent = notes, isforceUpdate = args.Contains("--force")
                    };
                    Console.WriteLine($"client release {version}: {url}");
                }
                Console.WriteLine($"mainwebsite={server.MainWebSite}");
                Console.WriteLine($"brainwebsite={server.BrainWebSite}");
                Console.WriteLine("Ctrl+C to stop.");
                server.WaitForShutdown();
            }
        }
    }
}
