using MQTTnet.Protocol;
using MQTTnet.Server;
using System.Threading.Tasks;

namespace RalsaFen.Server.MqttBroker
{
    /// <summary>
    /// An MQTT broker on the given port that accepts only the given user and password.
    /// </summary>
    public class MqttService
    {
        private readonly MqttServer server;

        public MqttService(string user, string password, int port)
        {
            var factory = new MqttServerFactory();
            server = factory.CreateMqttServer(factory.CreateServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(port).Build());
            server.ValidatingConnectionAsync += e =>
            {
                if (e.UserName != user || e.Password != password)
                    e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                return Task.CompletedTask;
            };
            server.StartAsync().GetAwaiter().GetResult();
        }

        public void Stop()
        {
            server.StopAsync().GetAwaiter().GetResult();
            server.Dispose();
        }
    }
}
