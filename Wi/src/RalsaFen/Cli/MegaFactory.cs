using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Configuration;
using Wi.Cmd;

namespace RalsaFen.Cli
{
    /// <summary>
    /// The program's way to the Wi.Cmd commands, by name, and to its appSettings.
    /// </summary>
    public class MegaFactory
    {
        public NameValueCollection config = ConfigurationManager.AppSettings;

        public ICmd Get(string name)
        {
            return new Factory().Get(name);
        }

        /// <summary>
        /// Hands the key to the LoginWeb command, which sets the key the commands use.
        /// </summary>
        public void SetSecret(string secret)
        {
            Get("LoginWeb").Run(JsonConvert.SerializeObject(secret), false);
        }
    }
}
