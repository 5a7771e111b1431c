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
            // help.txt ships in the program's folder; the lines are read lazily.
            var lines = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "help.txt"));

            foreach (var line in lines)
            {
                Console.WriteLine(line);
            }
        }
    }
}
