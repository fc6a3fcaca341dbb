// The player (stand-in for Unity's player): loads the view named as the argument (default Main),
// runs its first frame, then answers the commands typed on standard input.
using System;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var view = args.Length > 0 ? args[0] : "Main";
            var player = Commands.Load(view);
            Console.WriteLine(view + " is running; commands: look [PATH], click PATH, type PATH TEXT, pick PATH N, slide PATH X, wait SECONDS, quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var answer = player.Run(line);
                if (answer != "") Console.WriteLine(answer);
            }
        }
    }
}
