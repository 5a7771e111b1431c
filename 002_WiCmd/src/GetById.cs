using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class GetById : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // Passes the dynamic container field without a string conversion.
            Console.WriteLine(JsonHelper.FormatJson(svc.GetById(new SearchRequest(container: request.container, document: request.filter))));
        }
    }
}
