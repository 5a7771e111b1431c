using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Wi.Tests
{
    public class CommandTests : IDisposable
    {
        readonly StandIn service = new StandIn();
        readonly WiRun wi;

        public CommandTests()
        {
            wi = new WiRun(WiRun.Install(service), "-u dev@ralsafen.example -p dev-password");
        }

        public void Dispose()
        {
            wi.Dispose();
            service.Dispose();
        }

        string Edit(string file, string from, string to)
        {
            Assert.True(wi.WaitFor(file + " saved to disk."), wi.Output);
            var path = Path.Combine(wi.Folder, file);
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
            return path;
        }

        [Fact]
        public void A_container_round_trip()
        {
            var output = wi.Quit(
                "boots.add(\"_id\":\"b1\",\"name\":\"boot\",\"size\":\"42\")",
                "boots.add(\"name\":\"clog\",\"size\":\"40\")",
                "boots.search(\"size\":\"42\")",
                "boots.update(\"_id\":\"b1\",\"size\":\"43\")",
                "boots.getbyid(\"_id\":\"b1\")",
                "boots.delete(\"name\":\"clog\")",
                "boots.count()",
                "boots.search(\"name\":\"nothing\")");
            Assert.Contains("\"Result\": \"b1\"", output);
            Assert.Matches(@"""Results"": \[\s*\{\s*""_id"": ""b1"",\s*""name"": ""boot"",\s*""size"": ""42""", output);
            Assert.Matches(@"""Results"": \[\s*\{\s*""_id"": ""b1"",\s*""name"": ""boot"",\s*""size"": ""43""", output);
            Assert.Contains("\"Result\": \"1\"", output);
            Assert.Matches(@"""Results"": \[\s*1\s*\]", output);
            Assert.Contains("\"Results\": []", output);
        }

        [Fact]
        public void Listings_of_containers_logs_profiles_users_and_tables()
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            var output = wi.Quit(
                "users.add(\"name\":\"Ann\",\"user\":\"ann\",\"profile\":\"admin\")",
                "users.add(\"name\":\"Bob\",\"user\":\"bob\",\"profile\":\"guest\")",
                "show containers", "show containers other",
                "new profile", "new profile editors \"Edit pages\"", "show profiles", "show profiles nobody",
                "show users admin", "list users", "frobnicate",
                "show logs " + today, "3", "Q");
            Assert.Matches(@"users\s+service\s+2 documents", output);
            Assert.Contains("Oops! The request could not be completed.\ndev@Wi>New profile created with success!", output);
            Assert.Matches(@"editors\s+""Edit", output);
            Assert.Matches(@"Ann\s+ann\s+admin", output);
            Assert.DoesNotMatch(@"Bob\s+bob\s+guest", output);
            Assert.Contains("\"user\": \"bob\"", output);
            Assert.Contains("Invalid command", output);
            Assert.Contains("Content for call ID 3:", output);
            Assert.Contains("\"document\":{\"name\":\"Bob\"", output);
        }

        [Fact]
        public void Container_get_update_and_set()
        {
            var output = wi.Quit(
                "shoes.add(\"_id\":\"s1\",\"name\":\"boot\",\"size\":\"42\")",
                "shoes.add(\"_id\":\"s2\",\"name\":\"clog\",\"size\":\"40\")",
                "update shoes -set color -to red",
                "update shoes -set size -to 44 -filter(\"name\":\"boot\")",
                "update shoes -id s2 -set size -to 39",
                "update shoes -id s9 -set size -to 1",
                "set shoes -id s2", "", "38", "",
                "get shoes -id s1", "get shoes -id s2");
            Assert.Contains("Document s1 of shoes successfully updated.", output);
            Assert.Contains("name (clog):", output);
            Assert.Contains("size (39):", output);
            Assert.Contains("color (red):", output);
            Assert.Contains("\"Results\": []", output);
            Assert.Matches(@"""_id"": ""s1"",\s*""name"": ""boot"",\s*""size"": ""44"",\s*""color"": ""red""", output);
            Assert.Matches(@"""_id"": ""s2"",\s*""name"": ""clog"",\s*""size"": ""38"",\s*""color"": ""red""", output);
        }

        [Fact]
        public void Documents_and_features_over_their_own_containers()
        {
            wi.Type("hoxdocs.add(\"tag\":\"guide\",\"approved\":true,\"title\":\"Guide\",\"application\":\"web\",\"content\":\"<p>old</p>\")",
                "hoxfeatures.add(\"tag\":\"dark\",\"approved\":false,\"title\":\"Dark mode\",\"application\":\"web\",\"content\":\"x\")",
                "show docs", "pull doc guide;1", "edit doc guide;1");
            Edit("guide.html", "old", "new");
            var output = wi.Quit("push document guide;1", "show features", "hoxdocs.search(\"tag\":\"guide\")");
            Assert.Single(Regex.Matches(output, @"guide\s+True\s+Guide"));
            Assert.Single(Regex.Matches(output, @"dark\s+False\s+Dark mode"));
            Assert.Contains("Article guide successfully pushed.", output);
            Assert.Contains("\"content\": \"<p>new</p>\"", output);
        }

        [Fact]
        public void A_new_user_is_listed()
        {
            var output = wi.Quit("new user ann secret", "show users");
            Assert.Contains("New user created with success!", output);
            Assert.Matches(@"\n\s+ann\s", output);
        }

        [Fact]
        public void Customers_show_update_their_documents_and_delete()
        {
            var output = wi.Quit(
                "customers.add(\"_id\":\"c1\",\"name\":\"Ann\")",
                "customers.add(\"_id\":\"c2\",\"name\":\"Bob\")",
                "orders.add(\"_id\":\"o1\",\"customer\":\"c1\",\"status\":\"new\")",
                "orders.add(\"_id\":\"o2\",\"customer\":\"c2\",\"status\":\"new\")",
                "show customers -filter(\"name\":\"Bob\")",
                "update customers orders status -to",
                "update customers -id c1 orders status -to paid",
                "update customers -id c9 orders status -to lost",
                "orders.search()",
                "update customers orders note -to seen",
                "delete customers -id c1", "show customers", "orders.search(\"note\":\"seen\")");
            Assert.Matches(@"""Results"": \[\s*\{\s*""_id"": ""c2"",\s*""name"": ""Bob""\s*\}\s*\]", output);
            Assert.Contains("Please review your command:", output);
            Assert.Matches(@"""_id"": ""o1"",\s*""customer"": ""c1"",\s*""status"": ""paid""\s*\}", output);
            Assert.Matches(@"""_id"": ""o2"",\s*""customer"": ""c2"",\s*""status"": ""new""\s*\}", output);
            Assert.Contains("\"Results\": []", output);
            Assert.DoesNotContain("lost", output);
            Assert.Contains("Document o2 of orders successfully updated.", output);
            Assert.Matches(@"""status"": ""paid"",\s*""note"": ""seen""\s*\},\s*\{\s*""_id"": ""o2""", output);
            Assert.Contains("\"Result\": \"1\"", output);
            Assert.DoesNotContain("\"name\": \"Ann\"", output);
            Assert.Equal(2, Regex.Matches(output, @"""name"": ""Bob""").Count);
        }

        [Fact]
        public void A_folder_backup_and_a_missing_folder()
        {
            Directory.CreateDirectory(Path.Combine(wi.Folder, "src", "sub"));
            File.WriteAllText(Path.Combine(wi.Folder, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(wi.Folder, "src", "sub", "b.txt"), "b");
            var output = wi.Quit("dir backup src dst", "dir backup gone dst2");
            Assert.Equal("b", File.ReadAllText(Path.Combine(wi.Folder, "dst", "sub", "b.txt")));
            Assert.Equal("a", File.ReadAllText(Path.Combine(wi.Folder, "dst", "a.txt")));
            Assert.Contains("Folder gone not found.", output);
            Assert.False(Directory.Exists(Path.Combine(wi.Folder, "dst2")));
        }

        [Fact]
        public void Articles_show_pull_push_and_clone()
        {
            wi.Type("hoxblog.add(\"tag\":\"intro\",\"approved\":true,\"title\":\"Hello\",\"application\":\"blog\",\"content\":\"<p>hi</p>\")",
                "show articles -tag intro", "pull article -tag intro");
            Edit("intro.html", "hi", "edited");
            var output = wi.Quit("push article -tag intro",
                "clone article intro;1 -as intro2", "Copy", "news", "a b", "short",
                "show articles blog", "hoxblog.search(\"tag\":\"intro\")");
            Assert.Matches(@"intro\s+True\s+Hello", output);
            Assert.Contains("Article intro successfully pushed.", output);
            Assert.Contains("intro saved as intro2", output);
            Assert.Matches(@"intro2\s+True\s+Copy", output);
            Assert.Contains("\"content\": \"<p>edited</p>\"", output);
        }

        [Fact]
        public void Apps_show_pull_push_and_drop()
        {
            wi.Type("hoxshi.add(\"tag\":\"home\",\"version\":\"1\",\"resume\":\"Home\",\"approved\":true,\"category\":\"site\",\"application\":\"site\",\"html\":\"<p>home</p>\")",
                "hoxshi.add(\"tag\":\"tpl\",\"version\":\"1\",\"template\":true,\"html\":\"<p>t</p>\")",
                "show apps", "pull app home;1");
            Edit("home1.html", "home", "new home");
            var output = wi.Quit("push app home;2", "show apps site", "drop app -tag home", "show apps", "hoxshi.count()");
            Assert.Matches(@"home\s+1\s+Home\s+True\s+site", output);
            Assert.DoesNotMatch(@"tpl\s+1", output);
            Assert.Contains("Tag home version 2 successfully pushed.", output);
            Assert.Matches(@"home\s+2\s+Home", output);
            Assert.Contains("home has been deleted.", output);
            Assert.Matches(@"""Results"": \[\s*1\s*\]", output);
        }

        [Fact]
        public async Task Templates_through_the_local_api_and_a_wrong_key()
        {
            var port = Paths.FreePort();
            wi.Type("hoxshi.add(\"tag\":\"tpl\",\"version\":\"1\",\"template\":true,\"price\":\"10\",\"resume\":\"Card\",\"html\":\"<p>t</p>\")",
                $"enable web 127.0.0.1 {port}");
            Assert.True(wi.WaitFor("Api Server started"), wi.Output);
            using var http = new HttpClient();
            Task Post(string name, string body) => http.PostAsync($"http://127.0.0.1:{port}/{name}", new StringContent(body));

            await Post("bkshow", "{\"type\":\"templates\",\"filter\":\"all\"}");
            Assert.True(wi.WaitFor("Card"), wi.Output);
            File.WriteAllText(Path.Combine(wi.Folder, "tpl1.html"), "<p>new</p>");
            await Post("bkpush", "{\"type\":\"templates\",\"filter\":\"tpl;3\"}");
            Assert.True(wi.WaitFor("Tag tpl version 3 successfully pushed."), wi.Output);
            await Post("loginweb", "\"wrong-key\"");
            await Post("bkpush", "{\"type\":\"templates\",\"filter\":\"tpl;4\"}");
            Assert.True(wi.WaitFor("Invalid secret key."), wi.Output);
            wi.Quit();
        }
    }
}
