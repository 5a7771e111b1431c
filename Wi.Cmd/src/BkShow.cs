/*
 * Hands a new BkLoader the request's type, the action "show", and the whole request.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Syvotix.Cmd;

namespace Wi.Cmd
{
    public class BkShow : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            new BkLoader().Load(request.type.ToString(), "show", null, request);
        }
    }
}
