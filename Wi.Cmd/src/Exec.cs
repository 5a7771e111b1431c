/*
 * Its _run does nothing, so running it only starts and stops the spinner.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Exec : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
        }
    }
}
