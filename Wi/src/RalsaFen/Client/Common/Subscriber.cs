using MQTTnet;
using RalsaFen.Cli;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RalsaFen.Client.Common
{
    /// <summary>
    /// Listens to one queue of the MQTT broker named in config (MqttHost, MqttPort, MqttUser,
    /// MqttPassword). On "hxexec" a message "NAME JSON" runs the Wi command NAME with that JSON
    /// request; on any other queue a message is a shell command line, run and its output printed.
    /// </summary>
    public class Subscriber
    {
        private readonly IMqttClient client;
        private readonly string queue;

        public Subscriber(NameValueCollection config, string queue)
        {
            this.queue = queue;
            var factory = new MqttClientFactory();
            client = factory.CreateMqttClient();
            client.ApplicationMessageReceivedAsync += e =>
            {
                Received(e.ApplicationMessage.ConvertPayloadToString());
                return Task.CompletedTask;
            };
            client.ConnectAsync(factory.CreateClientOptionsBuilder()
                .WithTcpServer(config["MqttHost"], Convert.ToInt32(config["MqttPort"]))
                .WithCredentials(config["MqttUser"], config["MqttPassword"])
                .Build()).GetAwaiter().GetResult();
            client.SubscribeAsync(factory.CreateSubscribeOptionsBuilder().WithTopicFilter(queue).Build()).GetAwaiter().GetResult();
        }

        private void Received(string message)
        {
            if (queue == "hxexec")
            {
                var name = message.Split(' ')[0];
                new MegaFactory().Get(name).Run(message.Substring(name.Length), false);
                return;
            }

            var shell = OperatingSystem.IsWindows() ? new ProcessStartInfo("cmd", new[] { "/c", message }) : new ProcessStartInfo("/bin/bash", new[] { "-c", message });
            shell.RedirectStandardOutput = true;
            using (var process = Process.Start(shell))
            {
                Console.Write(process.StandardOutput.ReadToEnd());
                process.WaitForExit();
            }
        }
    }
}
