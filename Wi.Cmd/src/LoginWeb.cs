/*
 * Stores the request as the secret key string; a null request leaves the current key unchanged.
 */
using RalsaFen.Db.Client46;
using RestSharp;

namespace Wi.Cmd
{
    public class LoginWeb : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            if (request != null)
            {
                Secretkey = (string)request;
            }
        }
    }
}
