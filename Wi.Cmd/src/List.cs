/*
 * Searches with the request's second element and a new Setting, then prints the search results as
 * formatted JSON.
 */
using RalsaFen.Db.Client46;
using System;
using System.Collections.Generic;

namespace Wi.Cmd
{
    public class List : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            var setting = new Setting();
            var r = new SearchRequest((string)request[1], setting);

            System.Console.WriteLine(JsonHelper.FormatJson(svc.Search(r)));
        }
    }
}
