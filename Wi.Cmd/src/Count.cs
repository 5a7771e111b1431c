using System;
using RalsaFen.Db.Client46;

namespace Wi.Cmd
{
    public class Count : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // The number of matches comes back as the one item of Results.
            Console.WriteLine(JsonHelper.FormatJson(svc.Count(new SearchRequest((string) request.container, request.filter, true))));
        }
    }
}
