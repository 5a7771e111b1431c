/*
 * Clears the console and then constructs a Welcome, whose instance is discarded.
 */
using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Clear : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.Clear();
            new Welcome();
        }
    }
}
