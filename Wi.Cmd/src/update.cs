/*
 * Sends the request's filter as the document to update in its container, then prints the formatted
 * JSON result.
 */
using System;
using RalsaFen.Db.Client46;

namespace Wi.Cmd
{
    public class Update : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            Console.WriteLine(JsonHelper.FormatJson(svc.Update(new UpdateRequest(container: (string)request.container, document: request.filter))));
        }
    }
}
