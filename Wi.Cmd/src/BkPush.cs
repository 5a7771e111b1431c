/*
 * Hands a new BkLoader the request's type, the action "push", and the whole request.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Syvotix.Cmd;

namespace Wi.Cmd
{
    public class BkPush : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            new BkLoader().Load(request.type.ToString(), "push", null, request);
        }
    }
}
