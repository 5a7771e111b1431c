/*
 * Console commands that each take a dynamic request and either call a remote service by POST or
 * hand the work on. ShowProfiles lists profiles, optionally filtered by name, and prints them as a
 * table. NewProfile creates a profile from a name and description. BkPull passes its work to
 * BkLoader with the "pull" action.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Syvotix.Cmd;
using RestSharp;
using System;

namespace Wi.Cmd
{
    public class ShowProfiles : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // Empty JSON objects are parsed so that fields can be added dynamically; document
            // holds the search criteria.
            dynamic dbRequest = JsonConvert.DeserializeObject("{}");
            dbRequest.document = JsonConvert.DeserializeObject("{}");
            // The filter "all" leaves document empty; any other value, such as "dev", is sent as
            // document.name.
            if (!"all".Equals(request.filter.ToString()))
            {
                dbRequest.document.name = request.filter.ToString();
            }
            
            SearchResult sr = svc.SearchCall(Method.POST, "Wi/ListProfiles", dbRequest);
            // A null result calls Util.Oops, and an unsuccessful one is printed as formatted JSON.
            if (sr != null)
            {
                if (sr.Success)
                {
                    Util.ChangeColor(Colours.y);
                    // Columns are left-aligned to 30 and 40 characters.
                    Console.WriteLine("{0,-30} {1, -40}", "Name", "Description");
                    Util.ChangeColor(Colours.w);
                    foreach (dynamic r in sr.Results)
                    {
                        Console.WriteLine("{0,-30} {1, -40}", r.name, r.description);
                    }

                }
                else
                {
                    Console.WriteLine(JsonHelper.FormatJson(sr));
                }
            }
            else
            {
                Util.Oops();
            }
        }
    }


    public class NewProfile : BaseCmd, ICmd
    {

        internal override void _run(dynamic request)
        {
        
            BasicResponse response = svc.BasicCall(Method.POST, "Wi/NewProfile", new InsertRequest("", new { name = request.name.ToString(), description = request.description.ToString() }, Secretkey, false));

            if (response.Success)
            {
                Console.WriteLine("New profile created with success!");
            }
            else
            {
                Console.WriteLine(JsonHelper.FormatJson(response));
            }
        }

       
    }
    public class BkPull : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // A missing newtag is passed as null, and the whole request is forwarded too.
            new BkLoader().Load(request.type.ToString(), "pull", request.newtag == null ? null : request.newtag.ToString(), request);
        }
    }
}
