/*
 * Searches the request's container with its filter through svc and prints the result as formatted
 * JSON.
 */
using System;
using RalsaFen.Db.Client46;

namespace Wi.Cmd
{
    public class Search : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine(JsonHelper.FormatJson(svc.Search(new SearchRequest((string) request.container, request.filter, true))));
        }
    }
}
