using RalsaFen.Db.Client46;
using System;
using System.Configuration;
using Newtonsoft.Json;

namespace Wi.Cmd
{
    public class Environment : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // Values are compared lower-cased, so "Sandbox" picks the sandbox.
            switch (request.environment.ToString().ToLower())
            {
                case "sandbox":
                // ServiceUrl is still null only on the first call, which keeps the startup choice
                // from being announced.
                case "tst": if (ServiceUrl != null) Console.WriteLine("Environment switched to sandbox.");
                    // Clients already built keep their old URL; only commands created later use
                    // this one.
                    ServiceUrl = ConfigurationManager.AppSettings["SandboxHoxDbSvcUrl"];
                    break;
                case "production":
                case "prd": if (ServiceUrl != null) Console.WriteLine("Environment switched to production.");
                    ServiceUrl = ConfigurationManager.AppSettings["DefaultHoxDbSvcUrl"];
                    break;
                default: Console.WriteLine("Invalid request. Please choose between Production | Sandbox");
                    break;
            }
            // The index of the environment in use, production 0 or sandbox 1, also after an unknown name.
            Response.Result = ServiceUrl == ConfigurationManager.AppSettings["SandboxHoxDbSvcUrl"] ? "1" : "0";
        }
    }
}
