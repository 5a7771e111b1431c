using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MQTTnet;
using Xunit;

namespace Wi.Tests
{
    public class StartTests
    {
        const string Login = "-u dev@ralsafen.example -p dev-password";

        [Fact]
        public void Starts_logged_in_shows_the_alias_prompt_and_quits()
        {
            using var service = new StandIn();
            using var wi = new WiRun(WiRun.Install(service), Login);
            var output = wi.Quit();
            Assert.Contains("Welcome to Wi", output);
            Assert.DoesNotContain("Please update your CLI version", output);
            Assert.Contains("Your are now logged in.", output);
            Assert.Contains("dev@Wi>Exiting...", output);
        }

        [Fact]
        public void An_older_version_is_told_to_update()
        {
            using var service = new StandIn("--version v2.0.0.0");
            using var wi = new WiRun(WiRun.Install(service), Login);
            Assert.Contains("Please update your CLI version", wi.Quit());
        }

        [Fact]
        public void A_login_kept_with_g_lets_the_next_start_log_in_from_the_key_file()
        {
            using var service = new StandIn();
            var folder = WiRun.Install(service);
            using (var first = new WiRun(folder, Login + " -g"))
                first.Quit("boots.add(\"name\":\"boot\")");
            var key = File.ReadAllText(Path.Combine(folder, "RalsaFen.K"));
            Assert.DoesNotContain("3f6c1d9a", key);

            using var second = new WiRun(folder, "");
            var output = second.Quit("boots.search(\"name\":\"boot\")");
            Assert.Contains("Loged in with key file.", output);
            Assert.Contains("\"name\": \"boot\"", output);
        }

        [Fact]
        public void Use_switches_between_production_and_sandbox()
        {
            using var production = new StandIn();
            using var sandbox = new StandIn();
            using var wi = new WiRun(WiRun.Install(production, sandbox), Login);
            var output = wi.Quit("use tst", "boots.add(\"name\":\"sandboxed\")", "use nowhere", "use prd", "boots.count()", "use Sandbox", "boots.count()");
            Assert.Contains("dev@Wi>Environment switched to sandbox.", output);
            Assert.Contains("dev@TST>Invalid request. Please choose between Production | Sandbox\ndev@TST>", output);
            Assert.Matches(@"dev@Wi>\{[^}]*""Results"": \[\s*0\s*\]", output);
            Assert.Matches(@"dev@TST>\{[^}]*""Results"": \[\s*1\s*\]", output);
        }

        [Fact]
        public void Help_lists_the_commands_from_any_folder()
        {
            using var service = new StandIn();
            using var wi = new WiRun(WiRun.Install(service), Login);
            var output = wi.Quit("help", "?", "help -f");
            Assert.Equal(3, output.Split("show containers [TYPE]").Length - 1);
            Assert.Contains("dev@Wi>Exiting...", output);
        }

        [Fact]
        public async Task The_broker_checks_credentials_and_the_queues_run_shell_and_Wi_commands()
        {
            using var service = new StandIn();
            var port = Paths.FreePort();
            using var broker = new WiRun(WiRun.Install(service, mqttPort: port), Login);
            broker.Type("enable mqtt guest guest port", $"enable mqtt guest guest {port}", "listen cmd");
            Assert.True(broker.WaitFor("Subscribed to run bash commands from CMD queue"), broker.Output);
            using var exec = new WiRun(WiRun.Install(service, mqttPort: port), Login);
            exec.Type("listen exec");
            Assert.True(exec.WaitFor("Subscribed to run cli commands from EXEC queue"), exec.Output);

            var factory = new MqttClientFactory();
            using var client = factory.CreateMqttClient();
            var refused = await client.ConnectAsync(factory.CreateClientOptionsBuilder().WithTcpServer("127.0.0.1", port).WithCredentials("guest", "wrong").Build());
            Assert.Equal(MqttClientConnectResultCode.BadUserNameOrPassword, refused.ResultCode);
            await client.ConnectAsync(factory.CreateClientOptionsBuilder().WithTcpServer("127.0.0.1", port).WithCredentials("guest", "guest").Build());
            await client.PublishStringAsync("hxcmd", "echo shell-$((40 + 2))");
            await client.PublishStringAsync("hxexec", "add {\"container\":\"boots\",\"filter\":{\"name\":\"queued\"}}");
            Assert.True(broker.WaitFor("shell-42"), broker.Output);
            Assert.True(exec.WaitFor("\"Success\": true"), exec.Output);
            Assert.Contains("\"name\": \"queued\"", exec.Quit("boots.search(\"name\":\"queued\")"));

            Assert.Contains("MQTT Server stopped.", broker.Quit("disable mqtt"));
        }

        [Fact]
        public async Task The_local_api_runs_a_posted_command_until_disabled()
        {
            using var service = new StandIn();
            var port = Paths.FreePort();
            using var wi = new WiRun(WiRun.Install(service), Login);
            wi.Type("enable web 127.0.0.1 port", $"enable web 127.0.0.1 {port}");
            Assert.True(wi.WaitFor("Api Server started"), wi.Output);
            Assert.Contains("Oops!", wi.Output);

            using var http = new HttpClient();
            var reply = await http.PostAsync($"http://127.0.0.1:{port}/environment", new StringContent("{\"environment\":\"tst\"}"));
            Assert.Contains("\"Result\":\"1\"", await reply.Content.ReadAsStringAsync());
            // A login with no g keeps no key file.
            reply = await http.PostAsync($"http://127.0.0.1:{port}/login", new StringContent("{\"u\":\"dev@ralsafen.example\",\"p\":\"dev-password\"}"));
            Assert.Contains("\"Success\":true", await reply.Content.ReadAsStringAsync());
            Assert.False(File.Exists(Path.Combine(wi.Folder, "RalsaFen.K")));

            wi.Type("disable web");
            Assert.True(wi.WaitFor("Api Server stopped."), wi.Output);
            await Assert.ThrowsAsync<HttpRequestException>(() => http.PostAsync($"http://127.0.0.1:{port}/environment", new StringContent("{}")));
            wi.Type($"enable web 127.0.0.1 {port}");
            Assert.True(wi.WaitFor("Api Server started", 10));
            wi.Quit();
        }
    }
}
