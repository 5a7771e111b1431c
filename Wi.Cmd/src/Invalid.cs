/*
 * Reports an unknown command by printing a fixed message and leaves Response untouched.
 */
using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Invalid : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine("Invalid command");
        }
    }
}
