// The host's start: `dotnet run --project host [-- SCRIPT]` starts the game as the Unity player
// would and reads typed commands from SCRIPT or from standard input.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var game = new GameHost();
            game.Start();
            string line;
            while (!game.HasQuit && (line = input.ReadLine()) != null)
                game.Execute(line);
            return 0;
        }
    }
}
