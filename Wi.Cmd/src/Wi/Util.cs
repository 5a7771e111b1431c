using System;
using System.Collections.Generic;

namespace Wi
{
    /// <summary>
    /// Console helpers shared by the commands and the interpreter.
    /// </summary>
    public static class Util
    {
        // One console colour per Colours member, in the enum's order: w, y, b, g, r, d.
        private static readonly ConsoleColor[] colours = { ConsoleColor.White, ConsoleColor.Yellow, ConsoleColor.Blue, ConsoleColor.Green, ConsoleColor.Red, ConsoleColor.DarkGray };

        public static void ChangeColor(Colours colour)
        {
            Console.ForegroundColor = colours[(int)colour];
        }

        public static void Oops()
        {
            Console.WriteLine("Oops! The request could not be completed.");
        }

        /// <summary>
        /// Maps each "-flag" from start on to the item after it, or to "" when that item is another
        /// flag or there is none: "-u a -g" gives {-u: a, -g: ""}.
        /// </summary>
        public static Dictionary<string, string> GetDictionary(string[] args, int start)
        {
            var d = new Dictionary<string, string>();
            for (var i = start; i < args.Length; i++)
            {
                if (args[i].StartsWith("-"))
                {
                    d[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[i + 1] : "";
                }
            }
            return d;
        }
    }
}
