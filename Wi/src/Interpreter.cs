using RalsaFen.Cli;
using RalsaFen.Server.MqttBroker;
using RalsaFen.Client.Common;
using RalsaFen.Local.Api;
using Newtonsoft.Json;
using RalsaFen.Db.Client46;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Wi
{
    public class Interpreter
    {
        int Env;
        static MegaFactory fac;
        static MqttService mqttServer;
        static IWebApiService webServer;
        static Subscriber subscriber;

        /// <summary>
        /// The constructor never returns: it logs in, then runs the read-eval loop until "quit" or
        /// Ctrl+C ends the process through Environment.Exit.
        /// </summary>
        public Interpreter(string[] args)
        {
            // Ctrl+C exits at once instead of cancelling only the current line, so a long-running
            // command cannot be interrupted without ending the session.
            Console.CancelKeyPress += (s, e) =>
            {
                Console.WriteLine("Exiting...");
                System.Environment.Exit(0);
            };

            
            fac = new MegaFactory();

            // Every session starts against "prd", before login, so Env stays 0 and the prompt
            // shows the production colour until "use" switches it.
            fac.Get("environment").Get(ToStr(new { environment = "prd" }),true);

            fac.Get("welcome").Run("",true);


            if (args.Length > 0)
            {
                Dictionary<string, string> d = Util.GetDictionary(args, 0);
                // Each argument is read only if its flag is present; a missing -u or -p serialises
                // as null, and -g is sent as true or false by its presence alone.
                BasicResponse logr = fac.Get("login").Get(ToStr(new { u = d.ContainsKey("-u") ? d["-u"] : null, p = d.ContainsKey("-p") ? d["-p"] : null, g = d.ContainsKey("-g") }),false);
                // The secret is stored only when login succeeds; on failure the loop still starts,
                // and later commands run without one.
                if (logr.Success)
                    fac.SetSecret(logr.Result);
            }
            else
            {

                // With no arguments the login service is called with g=false and no credentials.
                BasicResponse logr = fac.Get("login").Get(ToStr(new { g = false }), false);
                if (logr.Success)
                    fac.SetSecret(logr.Result);

            }

            var command = "";

            while (command != "quit")
            {
                // Red marks environment 0 (production); every other environment prompts in yellow.
                Util.ChangeColor(Env == 0 ? Colours.r : Colours.y);
                // Env 0 shows "Wi", 1 "TST", any other value "SQL"; the alias comes from config
                // and must be present or the indexer is used on a missing key.
                Console.Write("{1}@{0}>", Env == 0 ? "Wi" : Env == 1 ? "TST" : "SQL", fac.config["HoxAlias"]);
                Util.ChangeColor(Colours.g);
                command = Console.ReadLine();

                // Environment.Exit never returns, so the break that follows is never reached; the
                // while condition is the only other way out.
                // The end of piped input leaves as quit does.
                if (command == "quit" || command == null)
                {
                    Console.WriteLine("Exiting...");
                    System.Environment.Exit(0);
                    break;
                }

                // In SQL mode (Env 2) every line except one starting with "use" goes straight to
                // the database, so no CLI command works until the environment is changed.
                if (Env == 2 && !command.ToLower().StartsWith("use"))
                {
                    // The check is a plain prefix test on the lowercased line, so leading spaces
                    // or a comment before "select" send the query to Exec instead.
                    if (command.ToLower().StartsWith("select"))
                        fac.Get("Select").Run(ToStr(new { query = command }),true);
                    else
                        fac.Get("Exec").Run(ToStr(new { query = command }),true);

                    continue;
                }

                //check if a regex

                List<string> commArr = new List<string>();
                var commRgx = false;

                // A line such as `customers.search("name":"x")` matches here; the whole line is
                // kept as one token and is parsed later in the default branch rather than split on
                // spaces.
                Match mx = Regex.Match(command, @"\b(.search|.add|.getbyid|.delete|.update|.count)\b\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                if (mx.Success)
                {
                    commArr.Add(command);
                    commRgx = true;
                }
                else
                {
                    // Collapsing `": "` to `":"` keeps a JSON pair like "name": "x" in one token
                    // when the line is split on spaces below.
                    command = command.Replace("\": \"", "\":\"");

                    // Runs of spaces yield empty pieces, which are dropped, so "show  articles"
                    // gives the same tokens as "show articles".
                    foreach (string sg in command.Split(' '))
                        if (!string.IsNullOrWhiteSpace(sg))
                            commArr.Add(sg);
                }
                // Never set to true, so the check in the else branch never skips a token.
                var readingLongParam = false;

                // Every branch for token 0 ends in continue, so later tokens reach only the -f and
                // -lf checks, which print a message and do nothing else.
                for (var i = 0; i < commArr.Count; i++)
                {
                    if (i == 0)
                    {
                        switch (commArr[i].ToLower())
                        {
                            case "?":
                            case "help":
                                fac.Get("help").Run(ToStr(new { topic = "all" }), false);
                                continue;
                            case "use":
                                // Without this guard the environment lookup below would index past
                                // the end of the list.
                                if (i + 1 >= commArr.Count) { Console.WriteLine("Please inform the environment name."); continue; }
                                // The environment service returns the new index as text; anything
                                // non-numeric makes Convert.ToInt32 throw and ends the loop.
                                Env = Convert.ToInt32(fac.Get("environment").Get(ToStr(new { environment = commArr[i + 1] }),true).Result);
                                continue;
                            case "log":
                            case "hist":
                            case "history":
                                // For log/history the second token chooses the service; unknown
                                // kinds are ignored silently, with no message.
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "articles": fac.Get("Articles").Run(ToStr(new { action = "log", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "documents":
                                        case "docs": fac.Get("Documents").Run(ToStr(new { action = "log", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature":
                                        case "features": fac.Get("Features").Run(ToStr(new { action = "log", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = "log", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "customer":
                                        // Customers take their filter from the raw line (a
                                        // -filter(...) or -id clause), not from the tokens after
                                        // the kind, unlike the other services.
                                        case "customers": fac.Get("Customers").Run(ToStr(new { action = "log", option = commArr[i + 1], filter = GetFilter(command) }),true); continue;
                                        default: continue;
                                    }
                                }
                                Console.WriteLine("Please inform the option to show.");
                                continue;
                            case "revert":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "articles": fac.Get("Articles").Run(ToStr(new { action = "revert", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "documents":
                                        case "docs": fac.Get("Documents").Run(ToStr(new { action = "revert", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature":
                                        case "features": fac.Get("Features").Run(ToStr(new { action = "revert", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = "revert", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "customer":
                                        case "customers": fac.Get("Customers").Run(ToStr(new { action = "revert", option = commArr[i + 1], filter = GetFilter(command) }),true); continue;
                                        default: continue;
                                    }
                                }
                                Console.WriteLine("Please inform the option to show.");
                                continue;
                            case "show":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "profiles": fac.Get("ShowProfiles").Run(ToStr(new { action =  commArr[i].ToLower(), filter = GetFilter(commArr, i) }),true); continue;
                                        case "articles": fac.Get("Articles").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i+1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "documents":
                                        case "docs": fac.Get("Documents").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i+1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature":
                                        case "features": fac.Get("Features").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i+1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i+1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "users": fac.Get("BkShow").Run(ToStr(new { action = commArr[i].ToLower(), type = "users", filter = GetFilter(commArr, i) }),true); continue;
                                        // For customers the parsed filter is sent as "id", not
                                        // "filter".
                                        case "customers": fac.Get("Customers").Run(ToStr(new { action = commArr[i].ToLower(), option = "all", id = GetFilter(command) }),true); continue;
                                        // Any other object kind goes to the generic "show"
                                        // service, so a new kind needs no case here unless it has
                                        // its own service.
                                        default:fac.Get("show").Run(ToStr(new { objects = commArr[i + 1], filter = GetFilter(commArr,i) }),true);continue;
                                    }
                                }
                                Console.WriteLine("Please inform the option to show.");
                                continue;
                            case "exec":
                                if (commArr.Count > i + 1)
                                {

                                    // A third token that starts with "-" is taken as an option,
                                    // not a file, and the file is sent as "get".
                                    if (commArr.Count > i + 2 && !commArr[i + 2].StartsWith("-"))
                                    {
                                        fac.Get("exec").Run(ToStr(new { action = commArr[i + 1], file = commArr[i + 2] }),true); continue;                                        
                                    }
                                    else
                                    {
                                        fac.Get("exec").Run(ToStr(new { action = commArr[i + 1], file = "get" }),true); continue;
                                    }
                                }
                                Console.WriteLine("Please inform the action name."); continue;

                            case "pull":
                            case "clone":
                                // Pull and clone need at least three tokens; with two the generic
                                // usage is printed even for a valid kind.
                                if (commArr.Count > i + 2)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        // GetNewTag returns "" unless the line holds "-as NAME" at
                                        // the 4th and 5th positions.
                                        case "article": fac.Get("Articles").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], tag = GetNewTag(commArr, i), filter = GetFilter(commArr, i) }),true); continue;
                                        case "doc":
                                        case "document": fac.Get("Documents").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], tag = GetNewTag(commArr, i), filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature": fac.Get("Features").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], tag = GetNewTag(commArr, i), filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], tag = GetNewTag(commArr, i), filter = GetFilter(commArr, i) }),true); continue;
                                        default: Console.WriteLine("Please inform the option to pull [article,feature,app,apps] [tag]"); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the option to pull [article,feature,app,apps] [tag]");

                                continue;
                            case "delete":
                            case "drop":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "article": fac.Get("Articles").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "doc":
                                        case "document": fac.Get("Documents").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature": fac.Get("Features").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "customer":
                                        // Customer deletion always sends scope "all"; the filter
                                        // from the raw line is what narrows it, and with no
                                        // -filter or -id it is null.
                                        case "customers": fac.Get("Customers").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], scope = "all", filter = GetFilter(command) }),true); continue;
                                        default: Console.WriteLine("Please inform the option to delete."); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the option to delete.");
                                continue;

                            case "push":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "article": fac.Get("Articles").Run(ToStr(new { action = "push", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "doc":
                                        case "document": fac.Get("Documents").Run(ToStr(new { action = "push", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature": fac.Get("Features").Run(ToStr(new { action = "push", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = "push", option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        default: Console.WriteLine("Please inform the option to push."); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the option to push.");
                                continue;

                            case "edit":
                            case "open":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "article": fac.Get("Articles").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "doc":
                                        case "document": fac.Get("Documents").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "feature": fac.Get("Features").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "customer": fac.Get("Customers").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(command) }),true); continue;
                                        default: Console.WriteLine("Please inform the option to push."); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the option to push.");
                                continue;

                            case "publish":
                            case "deploy":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1].ToLower())
                                    {
                                        case "article": fac.Get("Articles").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "doc":
                                        case "document": fac.Get("Documents").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        case "app":
                                        case "apps": fac.Get("Shis").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], filter = GetFilter(commArr, i) }),true); continue;
                                        default: Console.WriteLine("Please inform the option to publish/deploy."); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the option to publish/deploy.");
                                continue;

                            case "new":
                                if (commArr.Count > i + 1)
                                {
                                    // Unlike the other verbs the kind is compared
                                    // case-sensitively, so "new Profile" falls to Oops.
                                    switch (commArr[i + 1])
                                    {
                                        // Needs at least three tokens; "new profile" alone falls to
                                        // Oops.
                                        case "profile": if (commArr.Count > i + 3) { fac.Get("NewProfile").Run(ToStr(new { action = commArr[i].ToLower(), name = commArr[i + 2], description = commArr[i + 3] }),true); continue; } else if (commArr.Count > i + 2) { fac.Get("NewProfile").Run(ToStr(new { action = commArr[i].ToLower(), name = commArr[i + 2], description = "" }),true); } else { Util.Oops(); } continue;
                                        case "user": if (commArr.Count > i + 3) { fac.Get("Users").Run(ToStr(new { action = commArr[i].ToLower(), username = commArr[i + 2], password = commArr[i + 3] }),true); continue; } else { Util.Oops(); } continue;
                                        case "feature": fac.Get("Features").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 1], tag = GetNewTag(commArr, i), filter = GetFilter(commArr, i) }),true); continue;

                                        default: Util.Oops(); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the object type and parameters.");
                                continue;

                            case "update":
                                if (commArr.Count > i + 1 && commArr[i + 1] == "customers")
                                {
                                    // Layout: update customers -id X CONTAINER FIELD -to VALUE;
                                    // the value starts at token 7 and the id comes from the raw
                                    // line after "-id".
                                    if (commArr.Count > i + 7 && commArr[i + 2].StartsWith("-id"))
                                    {
                                        fac.Get("Customers").Run(ToStr(new { action = commArr[i].ToLower(), option = commArr[i + 3], label = commArr[i + 4], filter = commArr[i + 5], value = GetLongStrFromCommand(commArr, i + 7), id=GetFilter(command)}),true); continue;
                                    }
                                    else if (commArr.Count > i + 5 && !commArr[i + 2].StartsWith("-id"))
                                    {
                                        // Layout: update customers CONTAINER FIELD -to VALUE, so
                                        // the value is token 5 and option is always "all".
                                        fac.Get("Customers").Run(ToStr(new { action = commArr[i].ToLower(), option = "all", label = commArr[i + 2], filter = commArr[i + 3], value = GetLongStrFromCommand(commArr, i + 5), id=GetFilter(command) }),true); continue;
                                    }
                                    else
                                    {
                                        Console.WriteLine("Please review your command:");
                                        Console.WriteLine("Options: ");
                                        Console.WriteLine("  update customers -id XYZ CONTAINER-NAME FIELD -to VALUE [-filter(\"name\":\"XYZ\")]");
                                        Console.WriteLine("  update customers CONTAINER-NAME FIELD -to VALUE [-filter(\"name\":\"XYZ\")]");

                                        continue;
                                    }
                                }
                                else
                                {
                                    // Container layouts: "update C -set F -to V" is exactly six
                                    // tokens; more tokens with "-filter" at position 6 add a
                                    // filter from the raw line; otherwise "update C -id X -set F
                                    // -to V" needs eight.
                                    if (commArr.Count >= i + 6)
                                    {
                                        if (commArr.Count == i + 6)
                                        {
                                            fac.Get("Container").Run(ToStr(new { action = commArr[i].ToLower(), container = commArr[i + 1], option = "all", label = commArr[i + 3], value = GetLongStrFromCommand(commArr,i+5) }),true); continue;
                                        }
                                        else if (commArr.Count > i + 6 && commArr[i + 6].StartsWith("-filter"))
                                        {
                                            fac.Get("Container").Run(ToStr(new { action = commArr[i].ToLower(), container = commArr[i + 1], option = "filtered", label = commArr[i + 3], value = GetLongStrFromCommand(commArr, i + 5), filter = GetFilter(command) }),true); continue;
                                        }
                                        else if (commArr.Count > i + 7)
                                        {
                                            fac.Get("Container").Run(ToStr(new { action = commArr[i].ToLower(), container = commArr[i + 1], option = commArr[i + 3], label = commArr[i + 5], value = GetLongStrFromCommand(commArr, i + 7) }),true); continue;
                                        }
                                        // A line that fits none of the layouts is dropped without
                                        // a message.
                                        continue;
                                    }
                                    Console.WriteLine("Please review your command:");
                                    Console.WriteLine("Options: ");
                                    Console.WriteLine("  update CONTAINER-NAME -id XYZ -set FIELD -to VALUE");
                                    Console.WriteLine("  update CONTAINER-NAME -set FIELD -to VALUE [-filter(\"name\":\"XYZ\")]");
                                    continue;
                                }

                            case "folder":
                            case "dir":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1])
                                    {
                                        case "upload":
                                        case "monitor":
                                            if (commArr.Count > i + 3)
                                            {
                                                var srv = fac.Get("Files");
                                                var opt = commArr[i + 1].ToLower();
                                                var fld = commArr[i + 2];
                                                // Remove defaults to "n"; the count test below is
                                                // always true once the branch is entered, so the
                                                // fourth token always overrides it.
                                                var rmv = "n";
                                                if (commArr.Count >= i + 4)
                                                    rmv = commArr[i + 3];
                                                
                                                // Limit "0" is sent when no fifth token is given.
                                                srv.Run(ToStr(new { action = opt, folder = fld, remove = rmv, limit = commArr.Count < i + 5 ? "0" : commArr[i+4] }),true);
                                                continue;
                                            }
                                            Console.WriteLine("Please inform the complete path for the folder to be uploaded");
                                            Console.WriteLine("  dir upload c:\\imagesfolder [Y|n] [retain limit (number)]");
                                            continue;
                                        case "backup":
                                            if (commArr.Count > i + 3)
                                            {
                                                fac.Get("Files").Run(ToStr(new { action = commArr[i + 1].ToLower(), source = commArr[i + 2], destination = commArr[i + 3] }),true);
                                                continue;
                                            }
                                            Console.WriteLine("Please inform the complete source and destination paths");
                                            Console.WriteLine("  dir backup c:\\sourcefolder d:\\backupfolder");
                                            continue;
                                        default: Util.Oops(); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the desired file operation and parameters.");
                                continue;

                            case "get":
                                if (commArr.Count > i + 3)
                                {
                                    // Only the id value (token 3) is sent; the "-id" token itself
                                    // is skipped by position, not checked.
                                    fac.Get("Container").Run(ToStr(new { action = commArr[i].ToLower(), container = commArr[i + 1], option = commArr[i + 3] }),true);
                                    continue;
                                }
                                Console.WriteLine("Please inform the container name and document _id [ get CONTAINER-NAME -id XYZ .");
                                continue;

                            case "set":
                                if (commArr.Count > i + 3)
                                {
                                    fac.Get("Container").Run(ToStr(new { action = commArr[i].ToLower(), container = commArr[i + 1], option = commArr[i + 3] }),true);
                                    continue;
                                }
                                Console.WriteLine("Please inform the container name and document _id [ set CONTAINER-NAME -id XYZ .");
                                continue;

                            case "listen":
                            case "subscribe":
                                {
                                    // One subscriber per process; it is never cleared, so a second
                                    // listen is refused for the rest of the session.
                                    if (subscriber != null)
                                    {
                                        Console.WriteLine("Subscriber already in use.");
                                        continue;
                                    }

                                    // A missing queue name becomes "" and falls to Oops instead of
                                    // an index error.
                                    switch (commArr.Count > i + 1 ? commArr[i + 1] : "")
                                    {
                                        case "exec":
                                            subscriber = new Subscriber(fac.config, "hxexec");
                                            Console.WriteLine("Subscribed to run cli commands from EXEC queue");
                                            break;
                                        case "cmd":
                                            subscriber = new Subscriber(fac.config, "hxcmd");
                                            Console.WriteLine("Subscribed to run bash commands from CMD queue");
                                            break;
                                        default: Util.Oops(); break;
                                    }
                                }
                                continue;

                            case "enable":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1])
                                    {
                                        case "mqtt":
                                            {
                                                if (mqttServer != null) { Console.WriteLine("MQTT Server already started."); continue; }
                                                int mqttport = 1883;
                                                // Layout: enable mqtt USER PASS [PORT]; the port is
                                                // parsed only when all three are given, and a
                                                // non-numeric port falls to Oops.
                                                if (commArr.Count > (i + 4))
                                                {
                                                    if (!int.TryParse(commArr[i + 4], out mqttport)) { Util.Oops(); continue; }
                                                    mqttServer = new MqttService(commArr[i + 2], commArr[i + 3], mqttport);
                                                }
                                                else if (commArr.Count > (i + 3))
                                                    mqttServer = new MqttService(commArr[i + 2], commArr[i + 3], 1883);
                                                else
                                                    mqttServer = new MqttService("guest", "guest", 1883);

                                                // The message prints the port from mqttport, which
                                                // stays 1883 unless a port was given.
                                                if (mqttServer != null)
                                                    Console.WriteLine("MQTT Server started on port {0}, username {1}, password {2} ", mqttport, commArr.Count > (i + 3) ? commArr[i + 2] : "guest", commArr.Count > (i + 3) ? commArr[i + 3] : "guest");
                                            }
                                            continue;


                                        case "api":
                                        case "web":
                                            {
                                                if (webServer != null) { Console.WriteLine("Api Server already started."); continue; }
                                                int httpPort = 8080;
                                                // Resolved by a DNS lookup before any argument is
                                                // read, so it runs even when an address is supplied.
                                                var httpIp = LocalIPAddress;

                                                // Layout: enable web [IP] [PORT]; port is token 3
                                                // and address token 2. A non-numeric port falls to Oops.
                                                if (commArr.Count > (i + 3) && !int.TryParse(commArr[i + 3], out httpPort)) { Util.Oops(); continue; }

                                                if (commArr.Count > (i + 2))
                                                    httpIp = commArr[i + 2];

                                                webServer = new WebApiService(fac.config);
                                                webServer.Start(httpIp, httpPort); 

                                                if (webServer != null)
                                                    Console.WriteLine("Api Server started on {0}:{1} ", httpIp, httpPort);
                                            }
                                            continue;

                                        default: Util.Oops(); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the object type and parameters.");
                                continue;

                            case "disable":
                                if (commArr.Count > i + 1)
                                {
                                    switch (commArr[i + 1])
                                    {
                                        case "mqtt":
                                            {
                                                if (mqttServer != null)
                                                {
                                                    mqttServer.Stop();
                                                    mqttServer = null;
                                                    Console.WriteLine("MQTT Server stopped.");
                                                }
                                            }
                                            continue;

                                        case "api":
                                        case "web":
                                            {
                                                if (webServer != null)
                                                {
                                                    // Stopped and dropped, so the null check in enable
                                                    // allows a new start on the same port.
                                                    webServer.Stop();
                                                    webServer = null;
                                                    Console.WriteLine("Api Server stopped.");
                                                }
                                            }
                                            continue;

                                        default: Util.Oops(); continue;
                                    }
                                }
                                else
                                    Console.WriteLine("Please inform the object type and parameters.");
                                continue;

                            default:
                                if (commRgx)
                                {
                                    // For a line like `customers.search("name":"x")`, container
                                    // becomes "customers", name becomes "search" and filter becomes
                                    // `"name":"x"`.
                                    string name = commArr[i];

                                    name = name.Substring((name.IndexOf(".") + 1), (name.Length - (name.IndexOf(".") + 1)));
                                    string container = commArr[i].Split('.')[0];

                                    // Assumes the line ends with ")"; the length arithmetic drops
                                    // the last character after the opening parenthesis.
                                    string filter = name.Substring(name.IndexOf("(") + 1, (name.Length - (name.IndexOf("(")) - 2));
                                    name = name.Replace("(" + filter + ")", "");
                                    // The filter text is placed inside braces as-is, so it must
                                    // already be valid JSON pairs.
                                    filter = "{\"container\":\"" + container + "\", \"filter\":{" + filter + "}}";

                                    fac.Get(name).Run(filter,true);
                                }
                                else
                                    fac.Get(commArr[i]).Run(ToStr(commArr),true);

                                continue;
                        }
                    }
                    else
                    {
                        if (readingLongParam) continue;

                        if (commArr[i] == "-f" && i + 1 < commArr.Count)
                        {
                            Console.WriteLine("\r\n save to file " + commArr[i+1]);
                        }

                        if (commArr[i] == "-lf" && i + 1 < commArr.Count)
                        {
                            Console.WriteLine("\r\n load from file " + commArr[i+1]);
                        }

                    }
                }

            }

        }

        /// <summary>
        /// Returns the token at pos, or when it starts with a quote, all tokens from pos to the end
        /// joined by spaces with every quote removed; "\"a b\"" split as two tokens gives "a b".
        /// </summary>
        internal string GetLongStrFromCommand(List<string> comm, int pos)
        {
            string s = "";
            // The index is read before the count is checked, so a pos past the end throws rather
            // than returning "".
            if (comm[pos].StartsWith("\"") && comm.Count>pos)
            {
                for (var i = pos; i < comm.Count; i++)
                {
                    s += comm[i] + " ";
                }
                s = s.Replace("\"","").TrimEnd();
            } else
            {
                s = comm[pos];
            }
                
            return s;
        }

        string LocalIPAddress
        {
            get
            {
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// Builds a JSON filter from the raw line: "-filter(\"a\":\"b\")" gives {"a":"b"}, and "...
        /// -id 42" gives {"_id":"42"}; with neither it returns null.
        /// </summary>
        internal string GetFilter(string line)
        {
            if (line.Contains("-filter"))
            {
                // Uses the first "(" in the line and assumes the line ends with ")", so anything
                // after the closing parenthesis is cut wrongly.
                return "{" + line.Substring((line.IndexOf("(") + 1), (line.Length - (line.IndexOf("(")) - 2)) + "}";
            }
            else
            {
                if (line.Contains("-id"))
                {
                    // The word after "-id" becomes the id; later words are not part of it.
                    return "{\"_id\":\"" + line.Substring((line.IndexOf("-id") + 3), (line.Length - (line.IndexOf("-id")) - 3)).Trim().Split(' ')[0] + "\"}";
                }
                else return null;
            }
        }

        /// <summary>
        /// Returns the tokens after the verb and kind (from a+2) joined by spaces, stopping before
        /// "-as", or "all" when there are none.
        /// </summary>
        internal string GetFilter(List<string> comm, int a)
        {
            if (comm.Count > a + 2 && comm[a + 2] != "-as")
            {
                var fin = new List<string>();
                for (var i = a + 2; i < comm.Count && comm[i] != "-as"; i++)
                {
                    fin.Add(comm[i]);
                }
                return string.Join(" ", fin);
            }
            else
                return "all";
        }

        /// <summary>
        /// Looks for "VERB KIND NAME -as TAG" and returns TAG, or "" when the pattern is absent.
        /// </summary>
        internal string GetNewTag(List<string> comm, int a)
        {
            if (comm.Count > a + 4 && comm[a+3].Equals("-as"))
            {
                return comm[a + 4];
            }
            else
                return ""; 
        }

        /// <summary>
        /// All service parameters are passed as JSON text built from anonymous objects, so property
        /// names here are the keys the services read.
        /// </summary>
        internal string ToStr(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
