// Stand-in for the maker's cloud web API, run as a process:
//   dotnet run --project stubs/CloudService -- [port]
// then point the client at it (AppContext "mainwebsite" = http://127.0.0.1:PORT/main, "brainwebsite" = http://127.0.0.1:PORT/brain).
using System;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new CloudServer(port))
            {
                Console.WriteLine($"mainwebsite={server.MainWebSite}");
                Console.WriteLine($"brainwebsite={server.BrainWebSite}");
                Console.WriteLine("Ctrl+C to stop.");
                server.WaitForShutdown();
            }
        }
    }
}
