using System;
using System.IO;
using UnityEngine;

namespace Host
{
    // Starts the game as the engine would, then runs the typed commands one a line from the file named
    // on the command line, or from standard input, until the input ends, and then quits the game.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Commands.realTime = true;
            Boot.Start();
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null) {
                try {
                    Commands.Run(line, Console.Out);
                }
                catch (Exception e) {
                    Console.WriteLine("error: " + line + ": " + e.Message);
                }
            }
            EngineHost.Quit();
            return 0;
        }
    }
}
