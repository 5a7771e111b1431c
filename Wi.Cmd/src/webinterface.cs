/*
 * Prints one fixed line to the console, whatever the request holds.
 */
using System;
using RalsaFen.Db.Client46;
using Iw;

namespace Wi.Cmd
{
    public class WebInterface : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine("Search command");
        }
    }
}
