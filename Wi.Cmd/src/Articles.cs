/*
 * Runs one console request against an article container. It turns the request's filter into a
 * search query and sends it to the service, then shows, saves, clones or uploads each match
 * depending on the action. Saving and uploading both use ArticlePath to map an article tag to an
 * .html file under BasePath. CloneArticle may rename the article in place before pull writes the
 * file, so the file takes the new tag.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.IO;
using System.Linq;

namespace Wi.Cmd
{
    /// <summary>
    /// Console command over an article store ("hoxblog" unless a subclass sets its own container):
    /// builds a search from request.filter, then acts on every match according to request.action.
    /// </summary>
    public class Articles : BaseCmd, ICmd
    {
        /// <summary>
        /// The container searched and written; Documents and Features set their own.
        /// </summary>
        internal string ContainerName = "hoxblog";

        internal override void _run(dynamic request)
        {
            // The filter is read once as a string; "all" leaves qry.document empty, so the search
            // is not narrowed.
            dynamic requestFilter = request.filter.ToString();
            dynamic qry = JsonConvert.DeserializeObject("{}");

            qry.document = JsonConvert.DeserializeObject("{}");
            qry.container = ContainerName;

            if (requestFilter as string != "all")
            {
                if (requestFilter.StartsWith("-tag"))
                {
                    // Every "-tag " is removed, so "-tag news" gives tag "news"; "-tagnews" has no
                    // space and stays unchanged.
                    qry.document.tag = requestFilter.Replace("-tag ", "");
                }
                else if (requestFilter.Contains(";"))
                {
                    // Only the text before the first semicolon is used, so "news;old" searches tag
                    // "news".
                    qry.document.tag = requestFilter.Split(';')[0];
                }
                else
                {
                    // Any other filter value is matched against the application field.
                    qry.document.application = request.filter.ToString();
                }
            }

            // A null reply goes to Util.Oops; a reply with Success false is printed as formatted
            // JSON.
            SearchResult res = svc.SearchCall(Method.PUT, "Ho/Search", qry);

            if (res != null)
            {
                if (res.Success)
                {
                    switch (request.action.ToString())
                    {
                        case "show":
                            Util.ChangeColor(Colours.y);
                            // Columns are left-aligned to widths 30, 10 and 40, the same layout as
                            // the rows below.
                            Console.WriteLine("{0,-30} {1, -10} {2, -40}", "Tag", "Approved", "Title");
                            Util.ChangeColor(Colours.w);
                            foreach (dynamic article in res.Results)
                            {
                                Console.WriteLine("{0,-30} {1, -10} {2, -40}", article.tag, article.approved, article.title);
                            }
                            break;
                        case "clone":
                        case "pull":
                            foreach (dynamic article in res.Results)
                            {
                                // Clone and pull share this branch, so pull also clones each match
                                // whenever request.tag is set (an empty tag means none), and both
                                // write the article to disk afterwards.
                                CloneArticle(article, string.IsNullOrEmpty((string)request.tag) ? null : request.tag.ToString());
                                // Read after CloneArticle, so a cloned article is saved under its
                                // new tag. A null path skips the write and the message.
                                string pullPath = ArticlePath(article.tag);
                                if (pullPath == null)
                                {
                                    continue;
                                }
                                File.WriteAllText(pullPath, article.content.ToString());
                                Console.WriteLine(Path.Combine(BasePath, string.Format("{0}.html saved to disk.", article.tag)));
                            }
                            break;
                        case "push":
                            foreach (dynamic article in res.Results)
                            {
                                // Articles with no local file, or whose path resolves outside the
                                // base directory, are skipped without a message.
                                string pushPath = ArticlePath(article.tag);
                                if(pushPath != null && File.Exists(pushPath))
                                {
                                    // The disk copy replaces the fetched content before the update
                                    // is sent back to the same container.
                                    article.content = File.ReadAllText(pushPath);

                                    var pushResponse = svc.Update(new UpdateRequest(ContainerName, article));
                                    if (pushResponse.Success)
                                    {
                                        Console.WriteLine(string.Format("Article {0} successfully pushed.", article.tag));
                                    }
                                    else
                                    {
                                        Console.WriteLine(JsonHelper.FormatJson(pushResponse));

                                    }

                                }
                            }
                            break;
                        default:
                            Console.WriteLine(JsonHelper.FormatJson(res));
                            break;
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

        /// <summary>
        /// Resolves BasePath, or the current directory if BasePath is empty, and returns the full
        /// path of "&lt;tag&gt;.html" only if it stays inside that directory; otherwise it returns
        /// null. With base "/w/out", tag "a" gives "/w/out/a.html", while "../a" gives "/w/a.html",
        /// which is rejected.
        /// </summary>
        private string ArticlePath(object tag)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(BasePath) ? "." : BasePath);
            string full = Path.GetFullPath(Path.Combine(baseDir, string.Format("{0}.html", tag)));
            // The trailing separator stops a sibling such as "/w/outer" from passing the prefix
            // test for "/w/out".
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? full : null;
        }

        private void CloneArticle(dynamic article, string newtag)
        {
            // A null newtag makes this a no-op, which is how pull without a tag avoids cloning.
            if(newtag != null)
            {
                // Built before the tag is overwritten, so the message still names the original
                // tag.
                var saveString = string.Format("{0} saved as {1}", article.tag, newtag);

                article.tag = newtag;
                // The copy keeps the original's content but is sent without its _id.
                article._id = null;
                Console.WriteLine("Title:");
                // Title, container, search tags and summary are prompted in this order and replace
                // the copied values.
                article.title = Console.ReadLine();
                Console.WriteLine("Container:");
                article.container = Console.ReadLine();
                Console.WriteLine("Search tags:");
                article.searchtags = Console.ReadLine();
                Console.WriteLine("Short Summary:");
                article.resume = Console.ReadLine();

                // The insert goes to the container that was searched; a failure prints the reply.
                var res = svc.Add(new InsertRequest(ContainerName, article));

                if (res.Success)
                {
                    Console.WriteLine(saveString);

                }
                else
                {
                    Console.WriteLine(JsonHelper.FormatJson(res));
                }

            }
        }

    }
}
