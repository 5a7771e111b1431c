using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Syvotix.Cmd;

namespace Wi.Cmd
{
    /// <summary>
    /// Pages (apps) command: hands the kind, the verb and the new tag (none when empty) to the bulk
    /// loader.
    /// </summary>
    public class Shis : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            new BkLoader().Load(request.option.ToString().ToLower(), request.action.ToString(), string.IsNullOrEmpty((string)request.tag) ? null : request.tag.ToString(), request);
        }
    }
}
