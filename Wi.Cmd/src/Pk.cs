/*
 * Prints a fixed message to the console when run; the request is ignored.
 */
using System;

namespace Wi.Cmd
{
    public class Pk : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine("Pk command");
        }
    }
}
