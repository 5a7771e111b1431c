using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Wi.Cmd
{
    /// <summary>
    /// Container command: get, set or update documents of one container. The option "all" takes
    /// every document, "filtered" those matching request.filter, and any other option is an _id.
    /// </summary>
    public class Container : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            string container = request.container.ToString();
            string option = request.option.ToString();
            SearchResult res;
            if (option == "all" || option == "filtered")
            {
                res = svc.Search(new SearchRequest(container, option == "all" ? null : JsonConvert.DeserializeObject(request.filter.ToString()), true));
            }
            else
            {
                res = svc.GetById(new SearchRequest(container, new { _id = option }, true));
            }

            if (res == null)
            {
                Util.Oops();
                return;
            }

            // A failed search, or one that finds nothing, is printed as it came.
            if (request.action.ToString() == "get" || !res.Success || res.Results == null || res.Results.Length == 0)
            {
                Console.WriteLine(JsonHelper.FormatJson(res));
                return;
            }

            foreach (JObject doc in res.Results)
            {
                if (request.action.ToString() == "set")
                {
                    // Asks each field but _id; an empty answer keeps the value.
                    foreach (JProperty field in doc.Properties().Where(p => p.Name != "_id").ToList())
                    {
                        Console.WriteLine("{0} ({1}):", field.Name, field.Value);
                        string answer = Console.ReadLine();
                        if (!string.IsNullOrEmpty(answer))
                        {
                            field.Value = answer;
                        }
                    }
                }
                else
                {
                    doc[(string)request.label] = (string)request.value;
                }

                var result = svc.Update(new UpdateRequest(container, doc));
                if (result.Success)
                {
                    Console.WriteLine($"Document {doc["_id"]} of {container} successfully updated.");
                }
                else
                {
                    Console.WriteLine(JsonHelper.FormatJson(result));
                }
            }
        }
    }
}
