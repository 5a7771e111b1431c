using RalsaFen.Db.Client46;
using RestSharp;
using System;

namespace Wi.Cmd
{
    /// <summary>
    /// New user command: creates the user as NewProfile creates a profile.
    /// </summary>
    public class Users : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            BasicResponse response = svc.BasicCall(Method.POST, "Syvotix/NewUser", new InsertRequest("", new { user = request.username.ToString(), password = request.password.ToString() }, Secretkey, false));

            if (response.Success)
            {
                Console.WriteLine("New user created with success!");
            }
            else
            {
                Console.WriteLine(JsonHelper.FormatJson(response));
            }
        }
    }
}
