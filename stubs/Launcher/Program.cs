// Stand-in for the phone itself: `dotnet run --project stubs/Launcher [-- --data DIR]` starts the app
// and reads one command a line from standard input (see DESIGN.md), printing what the phone shows.
using System;

namespace StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = "data";
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    dataDir = args[i + 1];
                }
            }
            var shell = new Shell(dataDir);
            shell.Start();
            Console.Write(shell.Run("screen"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                Console.Write(shell.Run(line));
                if (line.Trim() == "quit")
                {
                    break;
                }
            }
            return 0;
        }
    }
}
