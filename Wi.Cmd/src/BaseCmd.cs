/*
 * Base for commands: Run parses the request text into dynamic JSON and hands it to a subclass's
 * _run while a spinner turns, and Get then returns the Response that subclass may have filled.
 */
using RalsaFen.Db.Client46;
using Newtonsoft.Json;
using System.IO;
using System.Reflection.Emit;
using System.Timers;
using Wi.Utils;

namespace Wi.Cmd
{
    public abstract class BaseCmd
    {
        /// <summary>
        /// Built when each command is created, so Secretkey and ServiceUrl must be set first; later
        /// changes reach only commands created afterwards.
        /// </summary>
        internal IClient svc = new Client(StorageType.Service, Secretkey, ServiceUrl);

        internal static string Secretkey
        {
            get; set;
        }

        internal static string ServiceUrl
        {
            get; set;
        }

        /// <summary>
        /// The working directory at the time of reading, not the program's folder.
        /// </summary>
        internal static string BasePath
        {
            get
            {
                return Path.GetFullPath(Directory.GetCurrentDirectory());
            }
        }
        /// <summary>
        /// The reply a command leaves for Get; Success stays false until the command sets it.
        /// </summary>
        internal BasicResponse Response = new BasicResponse();

        internal abstract void _run(dynamic request);

        public void Run(string request, bool spin = true)
        {
            var spinner = new Spinner(200);
            if (spin) spinner.Start();
            // Stopped and disposed also when parsing or the command throws.
            try
            {
                _run(JsonConvert.DeserializeObject(request));
            }
            finally
            {
                if (spin) spinner.Stop();

                spinner.Dispose();
            }
        }

        /// <summary>
        /// If Run throws, nothing is returned.
        /// </summary>
        public BasicResponse Get(string request, bool spin = true)
        {
            Run(request, spin);
            return Response;
        }
    }
}
