using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Wi.Cmd
{
    /// <summary>
    /// Customers command over the "customers" container. A customer's documents, in any container,
    /// carry its _id in their "customer" field.
    /// </summary>
    public class Customers : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            string action = request.action.ToString();
            string option = request.option.ToString();
            // show and update send the selection as "id", the other actions as "filter"; null
            // selects every customer.
            string selection = action == "show" || action == "update" ? (string)request.id : (string)request.filter;
            // "update customers -id X" sends X as the option too; "id" holds it as {"_id": X}.
            object filter = action == "update" && option != "all" ? new { _id = option } : selection == null ? null : JsonConvert.DeserializeObject(selection);

            if (action == "delete")
            {
                BasicResponse deleted = svc.Delete(new SearchRequest("customers", filter, true));
                if (deleted == null)
                {
                    Util.Oops();
                    return;
                }
                Console.WriteLine(JsonHelper.FormatJson(deleted));
                return;
            }

            SearchResult res = svc.Search(new SearchRequest("customers", filter, true));
            if (res == null)
            {
                Util.Oops();
                return;
            }

            if (action != "update" || !res.Success || res.Results == null || res.Results.Length == 0)
            {
                Console.WriteLine(JsonHelper.FormatJson(res));
                return;
            }

            // The label is the container, the filter the field; Container updates each customer's documents.
            foreach (JObject customer in res.Results)
            {
                new Container().Run(JsonConvert.SerializeObject(new { action, container = request.label.ToString(), option = "filtered", filter = JsonConvert.SerializeObject(new { customer = customer["_id"] }), label = request.filter.ToString(), value = request.value.ToString() }), false);
            }
        }
    }
}
