/*
 * Fetches one of four listings (applications, containers, actions or logs) from a remote service
 * and prints it as an aligned console table. Load starts from an empty dynamic JSON object and
 * adds filter fields to it according to the action and request.filter. It sends that object with
 * PUT through svc.SearchCall and prints the rows only when the command is "show". A failed result
 * is dumped as formatted JSON, a null result goes to Util.Oops, and "pull" does nothing. For logs,
 * the result is kept in the logs field so that ReadLogDetails can then show the full content of an
 * entry picked by its printed index.
 */
using System;
using RalsaFen.Db.Client46;

using Newtonsoft.Json;
using RestSharp;


namespace Wi.Cmd
{
    public class Loader : BaseCmd
    {

		/// <summary>
		/// Last logs search result, written only by the "logs" branch of Load and read by
		/// ReadLogDetails, so it must be set before ReadLogDetails runs.
		/// </summary>
		public SearchResult logs;

        public void Load(string action, string command, dynamic request)
        {
            // Deserializing "{}" yields an empty JSON object that accepts new properties through
            // dynamic; it becomes the request body, and each branch adds only its own fields.
            dynamic metaData = JsonConvert.DeserializeObject("{}");

            // An action matching none of the cases falls through silently, with no request and no
            // message.
            switch (action)
            {
                case "applications":
                    // Applications are requested with the empty body, so no filter applies.
                    SearchResult applications = svc.SearchCall(Method.PUT, "Ho/Apps", metaData);
                    if (applications != null)
                    {
                        if (applications.Success)
                        {
                            // A command other than "show" or "pull" prints nothing, even on
                            // success.
                            switch (command)
                            {
                                case "show":
                                    Util.ChangeColor(Colours.y);
                                    // A negative width left-aligns each value in a 30-character
                                    // column; longer values are not cut, so later columns shift
                                    // right.
                                    Console.WriteLine("{0,-30} {1,-30}","Application","Description");

                                    Util.ChangeColor(Colours.w);

                                    foreach (var item in applications.Results)
                                    {
                                        Console.WriteLine("{0,-30} {1,-30}", item.application, item.description);
                                    }
                                    break;

                                case "pull":
                                    break;
                            }
                        }
                        else
                        {
                            Console.WriteLine(JsonHelper.FormatJson(applications));
                        }
                    }
                    else
                    {
                        Util.Oops();
                    }
                    break;

				case "containers":
                    // "all" sends storageType as an explicit null, while any other filter text is
                    // passed through as the storage type, e.g. filter "blob" sends storageType
                    // "blob".
                    switch (request.filter.ToString())
                    {
                        case "all":
                            metaData.storageType = null;
                            break;

                        default:
                            metaData.storageType = request.filter.ToString();
                            break;
                    }

                    SearchResult containers = svc.SearchCall(Method.PUT, "Ho/Containers", metaData);
                    if (containers != null)
                    {
                        if (containers.Success)
                        {
                            switch (command)
                            {
                                case "show":
                                    
                                    Util.ChangeColor(Colours.y);
                                    Console.WriteLine("{0,-30} {1, -10} {2,-30}","Container","Type","Description");

                                    Util.ChangeColor(Colours.w);

                                    foreach (var c in containers.Results)
                                    {
                                        Console.WriteLine("{0,-30} {1, -10} {2,-30}", c.container, c.storagetype, c.description);
                                    }
                                    break;

                                case "pull":
                                    break;
                            }
                        }
                        else
                        {
                            Console.WriteLine(JsonHelper.FormatJson(containers));
                        }
                    }
                    else
                    {
                        Util.Oops();
                    }
                    break;

				// Unlike containers, the actions filter is nested: filter "billing" sends
				// {"document":{"application":"billing"}}, and "all" sends document as null.
				case "actions":
                    switch (request.filter.ToString())
                    {
                        case "all":
                            metaData.document = null;
                            break;

                        default:
                            metaData.document = JsonConvert.DeserializeObject("{}");
                            metaData.document.application = request.filter.ToString();
                            break;
                    }

                    SearchResult actions = svc.SearchCall(Method.PUT, "Ho/Actions", metaData);
                    if (actions != null)
                    {
                        if (actions.Success)
                        {
                            switch (command)
                            {
                                case "show":
                                    Util.ChangeColor(Colours.y);
                                    Console.WriteLine("{0,-30} {1, -10} {2,-30} {3,-8} {4,-30}", "Name", "Action", "Container", "Active", "Application");

                                    Util.ChangeColor(Colours.w);

                                    foreach (var a in actions.Results)
                                    {
                                        Console.WriteLine("{0,-30} {1, -10} {2,-30} {3,-8} {4,-30}", a.name, a.action, a.container, a.active, a.application);
                                    }
                                    break;

                                case "pull":
                                    break;
                            }
                        }
                        else
                        {
                            Console.WriteLine(JsonHelper.FormatJson(actions));
                        }
                    }
                    else
                    {
                        Util.Oops();
                    }
                    break;

				case "logs":
					// Logs always send a document object, which stays empty for "all"; a filter is
					// copied as raw text into hCreationDate without any date parsing.
					metaData.document = JsonConvert.DeserializeObject("{}");
                    switch (request.filter.ToString())
                    {
                        case "all":
                            // Stored in the field rather than a local so ReadLogDetails can index
                            // the same results.
                            this.logs = svc.SearchCall(Method.PUT, "Ho/Logs", metaData);
                            break;

                        default:
							metaData.document.hCreationDate = request.filter.ToString();
                            this.logs = svc.SearchCall(Method.PUT, "Ho/Logs", metaData);
                            break;
                    }

                    // logs here is the field just assigned above.
                    if (logs != null)
                    {
                        if (logs.Success)
                        {
                            // The printed ID is the item's position in logs.Results, e.g. the third
                            // row shows 2 and typing 2 opens logs.Results[2].
                            int count = 0;

                            switch (command)
                            {
                                case "show":
                                    Util.ChangeColor(Colours.y);
                                    Console.WriteLine("{0,-5} {1,-30} {2, -20} {3,-30}", "ID", "Container", "Action", "Date");

                                    Util.ChangeColor(Colours.w);

                                    foreach (var l in logs.Results)
                                    {
                                        Console.WriteLine("{0,-5} {1,-30} {2, -20} {3,-30}", count, l.container, l.endpoint, l.date);

										// output exceptions
										if (l != null && !String.IsNullOrEmpty(l.message.ToString()))
                                        {
                                            Util.ChangeColor(Colours.r);
											Console.WriteLine(l.message);
                                            Util.ChangeColor(Colours.w);
                                        }

										count++;
                                    }

                                    // Needs logs set by this same "logs" run, since ReadLogDetails
                                    // indexes logs.Results by the numbers just printed.
                                    ReadLogDetails();
                                    break;

                                case "pull":
                                    break;
                            }
                        }
                        else
                        {
                            Console.WriteLine(JsonHelper.FormatJson(logs));
                        }
                    }
                    else
                    {
                        Util.Oops();
                    }
                    break;
            }
        }

		/// <summary>
		/// Prompts for an index and prints that entry's content, then prompts again. Any input that
		/// is not an in-range integer, such as Q, an empty line or end of input (ReadLine gives
		/// null and TryParse fails), ends the loop. It relies on logs having been filled with a
		/// successful result.
		/// </summary>
		internal void ReadLogDetails()
        {
			Console.WriteLine();
			Console.Write("[Q] quit  [ID] display details:");

			string cmd = Console.ReadLine();

			int intResult;
			// With 5 results, inputs 0 to 4 are accepted, while 5 or -1 ends the prompt like Q
			// does.
			if (int.TryParse(cmd, out intResult) && intResult >= 0 && intResult < logs.Results.Length)
			{
				// Echoes the typed text, not the parsed number, so "03" prints as "03" but shows
				// entry 3.
				Console.WriteLine("Content for call ID {0}:", cmd);

				Console.WriteLine(logs.Results[intResult].content);

                // Repeats by recursion, so every valid lookup adds a stack frame until the user
                // leaves.
                ReadLogDetails();
			}
		}

        /// <summary>
        /// Overrides the base hook with an empty body; calling it does nothing, and all of this
        /// class's work happens in Load.
        /// </summary>
        internal override void _run(object request)
        {

        }
    }
}
