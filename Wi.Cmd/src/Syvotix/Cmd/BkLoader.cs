using RalsaFen.Db.Client46;
using Iw;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Wi;
using Wi.Cmd;

namespace Syvotix.Cmd
{
    public class BkLoader : BaseCmd
    {
        public SearchResult logs;

        public void Load(string action, string command, string newtag, dynamic request)
        {
            // The search body always starts with an empty document object; the branches below fill
            // in or replace the filter fields.
            dynamic query = JsonConvert.DeserializeObject(@"{}");
            string tag = "";
            query.document = JsonConvert.DeserializeObject(@"{}");
            SearchResult res;
            if (action == "users")
            {
                if (request.filter.ToString() != "all")
                {
                    query.document.profile = request.filter.ToString();
                }
                res = svc.SearchCall(Method.PUT, "Syvotix/ListUsers", query);
                if (res != null)
                {
                    if (res.Success)
                    {
                        Util.ChangeColor(Colours.y);
                        Console.WriteLine("{0,-30} {1, -20} {2,-30}", "Name", "Login", "Profile");
                        Util.ChangeColor(Colours.w);
                        foreach (dynamic line in res.Results)
                        {
                            Console.WriteLine("{0,-30} {1, -20} {2,-30}", line.name, line.user, line.profile);
                        }
                    }
                    else
                    {
                        Console.WriteLine(JsonHelper.FormatJson(res));
                    }
                }
                else
                {
                    Util.Oops();
                }
            }
            else if (action == "app" || action == "apps")
            {
                tag = request.filter.ToString();
                if (tag == "all")
                {
                    // For "all", the document is set to null so the page search is sent with no
                    // filter at all. Templates instead keep an empty document, because the
                    // template flag must still be set on it.
                    query.document = null;
                }
                else
                {
                    query.document = JsonConvert.DeserializeObject(@"{}");
                    // "-tag name" selects by exact tag, "name;version" selects by the tag before
                    // the semicolon, and any other text is treated as an application name.
                    if (tag.StartsWith("-tag"))
                    {
                        query.document.tag = tag.Replace("-tag ", "");
                    }
                    else if (tag.Contains(";"))
                    {
                        query.document.tag = tag.Split(';')[0];
                    }
                    else
                    {
                        query.document.application = request.filter.ToString();
                    }
                }
                res = svc.SearchCall(Method.PUT, "Ho/Shis", query);
                if (res != null)
                {
                    if (res.Success)
                    {
                        if (command == "show")
                        {
                            Util.ChangeColor(Colours.y);
                            Console.WriteLine("{0,-30} {1, -10} {2,-30} {3,-8} {4,-30}", "Tag", "Version", "Resume", "Approved", "Category");
                            Util.ChangeColor(Colours.w);
                            foreach (dynamic line in res.Results)
                            {
                                Console.WriteLine("{0,-30} {1, -10} {2,-30} {3,-8} {4,-30}", line.tag, line.version, line.resume, line.approved, line.category);
                            }
                        }
                        else if (command == "pull" || command == "clone")
                        {
                            foreach (dynamic line in res.Results)
                            {
                                CheckAndSaveNewTag(line, newtag);
                                string path = PagePath($"{line.tag}{line.version}.html");
                                if (path == null)
                                {
                                    Console.WriteLine($"{line.tag}{line.version}.html is outside the target folder and was not saved.");
                                    continue;
                                }
                                // Existing files with the same tag and version name are
                                // overwritten without warning.
                                File.WriteAllText(path, line.html.ToString());
                                Console.WriteLine(Path.Combine(BasePath, $"{line.tag}{line.version}.html saved to disk."));
                            }
                        }
                        else if (command == "drop" || command == "delete")
                        {
                            foreach (dynamic line in res.Results)
                            {
                                RemoveTag(line);
                            }
                        }
                        else if (command == "push")
                        {
                            foreach (dynamic line in res.Results)
                            {
                                string path = PagePath($"{line.tag}{line.version}.html");
                                if (path != null && File.Exists(path))
                                {
                                    line.html = File.ReadAllText(path);
                                    // A filter of the form "tag;version" both selects the tag and,
                                    // on push, overwrites the version of every matched entry with
                                    // the text after the semicolon. A filter with no second part
                                    // would make Split return one element, so this line runs only
                                    // when a semicolon is present.
                                    if (tag.Contains(";"))
                                    {
                                        // The new version is set after the file is read, so the
                                        // local file is looked up under the old version name while
                                        // the entry is sent under the new one.
                                        line.version = tag.Split(';')[1];
                                    }
                                    var result = svc.Update(new UpdateRequest("hoxshi", line));
                                    if (result.Success)
                                    {
                                        Console.WriteLine($"Tag {line.tag} version {line.version} successfully pushed.");
                                    }
                                    else
                                    {
                                        Console.WriteLine(JsonHelper.FormatJson(result));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine(JsonHelper.FormatJson(res));
                    }
                }
                else
                {
                    Util.Oops();
                }
            }
            else if (action == "template" || action == "templates")
            {
                tag = request.filter.ToString();
                query.document = JsonConvert.DeserializeObject(@"{}");

                if (tag == "all")
                {
                }
                else if (tag.StartsWith("-tag"))
                {
                    query.document.tag = tag.Replace("-tag ", "");
                }
                else if (tag.Contains(";"))
                {
                    query.document.tag = tag.Split(';')[0];
                }
                else
                {
                    query.document.application = request.filter.ToString();
                }
                // Every template search carries template = true, including the "all" case.
                query.document.template = true;
                res = svc.SearchCall(Method.PUT, "Ho/Templates", query);
                if (res != null)
                {
                    if (res.Success)
                    {
                        if (command == "show")
                        {
                            Util.ChangeColor(Colours.y);
                            Console.WriteLine("{0,-25} {1, -10} {2,-40} {3,-8} {4,-30}", "Tag", "Version", "Resume", "Price", "Category");
                            Util.ChangeColor(Colours.w);
                            foreach (dynamic line in res.Results)
                            {
                                Console.WriteLine("{0,-25} {1, -10} {2,-40} {3,-8} {4,-30}", line.tag, line.version, line.resume, line.price, line.category);
                            }
                        }
                        else if (command == "clone" || command == "pull")
                        {
                            foreach (dynamic line in res.Results)
                            {
                                CheckAndSaveNewTag(line, newtag);
                                string path = PagePath($"{line.tag}{line.version}.html");
                                if (path == null)
                                {
                                    Console.WriteLine($"{line.tag}{line.version}.html is outside the target folder and was not saved.");
                                    continue;
                                }
                                File.WriteAllText(path, line.html.ToString());
                                Console.WriteLine(Path.Combine(BasePath, $"{line.tag}{line.version}.html saved to disk."));
                            }
                        }
                        else if (command == "push")
                        {
                            foreach (dynamic line in res.Results)
                            {
                                string path = PagePath($"{line.tag}{line.version}.html");
                                if (path != null && File.Exists(path))
                                {
                                    line.html = File.ReadAllText(path);
                                    if (tag.Contains(";"))
                                    {
                                        // Same rule as for pages: the file is found by its old
                                        // version, then uploaded with the version taken from the
                                        // filter.
                                        line.version = tag.Split(';')[1];
                                    }
                                    var result = svc.Update(new UpdateRequest("hoxshi", line));
                                    if (result.Success)
                                    {
                                        Console.WriteLine($"Tag {line.tag} version {line.version} successfully pushed.");
                                    }
                                    else
                                    {
                                        Console.WriteLine(JsonHelper.FormatJson(result));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine(JsonHelper.FormatJson(res));
                    }
                }
                else
                {
                    Util.Oops();
                }
            }           
      
        }

        /// <summary>
        /// When a new tag is given, the fetched entry is turned into a new record. It gets the new
        /// tag and a cleared _id, and the user is prompted for title, container, search tags and
        /// summary. The record is inserted before the caller saves it locally, so the file is
        /// written under the new tag.
        /// </summary>
        private void CheckAndSaveNewTag(dynamic entry, string newtag)
        {
            if (newtag != null)
            {
                string message = string.Format("{0} saved as {1}", entry.tag, newtag);
                entry.tag = newtag;
                // Clearing _id makes the insert create a separate record rather than target the
                // source entry.
                entry._id = null;
                Console.WriteLine("Title:");
                entry.title = Console.ReadLine();
                Console.WriteLine("Container:");
                entry.container = Console.ReadLine();
                Console.WriteLine("Search tags:");
                entry.searchtags = Console.ReadLine();
                Console.WriteLine("Short Summary:");
                entry.resume = Console.ReadLine();
                // A failed insert prints the reply. The caller still writes the local file under
                // the new tag.
                var res = svc.Add(new InsertRequest("hoxshi", entry));
                if (res.Success)
                {
                    Console.WriteLine(message);
                }
                else
                {
                    Console.WriteLine(JsonHelper.FormatJson(res));
                }
            }
        }

        /// <summary>
        /// Resolves a page file name inside the base folder and returns null when the combined,
        /// normalised path lands outside it, e.g. a tag containing "..\" that climbs out of
        /// BasePath. An empty BasePath means the current directory.
        /// </summary>
        private string PagePath(string fileName)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(BasePath) ? "." : BasePath);
            string full = Path.GetFullPath(Path.Combine(baseDir, fileName));
            // The separator is appended before the prefix test so that a sibling folder sharing
            // the same leading name, such as "pages2" beside "pages", does not pass as being
            // inside "pages".
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            // The comparison ignores case because Windows paths are case-insensitive. A path that
            // only matches with different casing still counts as inside.
            return full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? full : null;
        }

        /// <summary>
        /// Deletes by _id alone, so it removes exactly the entry returned by the search. A failed
        /// delete prints the reply.
        /// </summary>
        private void RemoveTag(dynamic entry) {
            string message = string.Format("{0} has been deleted. ", entry.tag);
            var response = svc.Delete(new SearchRequest("hoxshi", new { _id = entry._id }, false, 10000));
            if (response.Success)
            {
                Console.WriteLine(message);
            }
            else
            {
                Console.WriteLine(JsonHelper.FormatJson(response));
            }
        }

        /// <summary>
        /// Prompts for a numeric call ID, prints that log entry's content, and asks again. Any text
        /// that is not the ID of a loaded entry ends the loop.
        /// </summary>
        internal void ReadLogDetails()
        {
            Console.WriteLine();
            Console.Write("[Q] quit  [ID] display details:");
            string cmd = Console.ReadLine();
            int intResult;
            if (int.TryParse(cmd, out intResult) && intResult >= 0 && intResult < logs.Results.Length)
            {
                Console.WriteLine("Content for call ID {0}:", cmd);
                // The number is used directly as an index into logs.Results, which must already
                // hold the log entries.
                Console.WriteLine(logs.Results[intResult].content);
                // Each valid ID adds one level of recursion until the user leaves.
                ReadLogDetails();
            }
        }

        internal override void _run(dynamic request)
        {
        }
    }
}
