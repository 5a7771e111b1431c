using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class GetById : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // The container is cast to string and the filter serialised before it is posted.
            Console.WriteLine(JsonHelper.FormatJson(svc.GetById(new SearchRequest(container: (string)request.container, document: request.filter, serializeBeforePost: true))));
        }
    }
}
