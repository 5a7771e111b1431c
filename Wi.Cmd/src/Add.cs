/*
 * Inserts the request's filter into its named container through the inherited client and prints
 * the formatted reply.
 */
using RalsaFen.Db.Client46;
using System;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Add : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine(JsonHelper.FormatJson(svc.Add(new InsertRequest(request.container.ToString(), request.filter))));
        }
    }
}
