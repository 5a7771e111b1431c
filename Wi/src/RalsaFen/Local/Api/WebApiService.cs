using Newtonsoft.Json;
using RalsaFen.Cli;
using RalsaFen.Db.Client46;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace RalsaFen.Local.Api
{
    public interface IWebApiService
    {
        void Start(string ip, int port);

        void Stop();
    }

    /// <summary>
    /// A local HTTP API: a POST to /NAME with a JSON body runs the Wi command NAME and replies the
    /// BasicResponse it returns, as JSON.
    /// </summary>
    public class WebApiService : IWebApiService
    {
        private readonly NameValueCollection config;
        private HttpListener listener;

        public WebApiService(NameValueCollection config)
        {
            this.config = config;
        }

        public void Start(string ip, int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://{ip}:{port}/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }

                BasicResponse response;
                if (ctx.Request.HttpMethod != "POST")
                {
                    ctx.Response.StatusCode = 405;
                    response = new BasicResponse { Error = "Only POST is served." };
                }
                else
                {
                    try
                    {
                        var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        response = new MegaFactory().Get(ctx.Request.Url.AbsolutePath.Trim('/')).Get(body, false);
                    }
                    catch (Exception ex)
                    {
                        response = new BasicResponse { Error = ex.Message };
                    }
                }

                var reply = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
        }
    }
}
