using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;
using System.IO;

namespace Wi.Cmd
{
    public class Help : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // Relative path, so help.txt must be in the current working directory; the lines are
            // read lazily.
            var lines = System.IO.File.ReadLines("help.txt");

            foreach (var line in lines)
            {
                Console.WriteLine(line.ToString());
            }
        }
    }
}
