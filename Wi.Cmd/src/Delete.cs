/*
 * Builds a search request from the container, the filter and true, sends it to Delete, and prints
 * the formatted reply.
 */
using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Delete : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine(JsonHelper.FormatJson(svc.Delete(new SearchRequest((string)request.container, request.filter, true))));
        }
    }
}
