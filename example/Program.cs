/*
 * Starts the game, then hands each line from standard input to Game.Run and prints any non-empty
 * output, until input ends or the engine requests a quit.
 */
using System;
using UnityEngine;

namespace Example
{
    /// <summary>Reads typed commands, one a line; # starts a comment.</summary>
    public static class Program
    {
        public static void Main()
        {
            Game.Start();
            string line;
            // QuitRequested is checked before ReadLine, so no further line is read once a quit is
            // requested.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var output = Game.Run(line);
                if (output.Length > 0) Console.Write(output);
            }
        }
    }
}
