// Stand-in of the game's server (not the real one): a small HTTP program on 127.0.0.1 that
// answers the scripts the game calls. Start: dotnet run --project stubs/GameServer -- <port>
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = Server.Start(port))
            {
                Console.WriteLine("Game server stand-in on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
