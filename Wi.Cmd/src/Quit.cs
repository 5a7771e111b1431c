/*
 * Prints an exit message when run; the request is ignored.
 */
using System;

namespace Wi.Cmd
{
    public class Quit : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine("Exiting...");
        }
    }
}
