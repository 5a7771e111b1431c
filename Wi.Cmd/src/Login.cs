/*
 * Logs the console user in by trying three routes in order: credentials passed in the request, a
 * saved key file under BasePath, then an interactive prompt. PerformLogin sends the email and
 * password to svc.Login. On success it stores the returned result in Secretkey and Response, and
 * can write that result encrypted to the key file. A later run reads the file back through
 * IwCript.Decrypt. The prompt repeats until a login succeeds.
 */
using RalsaFen.Db.Client46;
using Iw;
using System;
using System.IO;

namespace Wi.Cmd
{
    public class Login : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            if (request != null)
            {
                // Both u and p must be present; if either is missing, the request credentials are
                // skipped entirely.
                if (request.u != null && request.p != null)
                {
                    var user = request.u.ToString();
                    var pwd = request.p.ToString();
                    // A missing g keeps no key file; a failed login here falls through to the
                    // key file or the prompt.
                    if (this.PerformLogin(user, pwd, request.g == true))
                        return;
                }
            }

            // Reached when the request had no usable credentials or their login failed; this is
            // the same file name PerformLogin writes.
            var file = Path.Combine(BasePath, "RalsaFen.K");
            if (File.Exists(file))
            {
                var reader = new StreamReader(File.OpenRead(file));
                var k = reader.ReadLine();
                // Only the first line is used; if the file is empty or that line is blank, nothing
                // is set and the prompt is not shown either.
                if (!String.IsNullOrEmpty(k))
                {
                    Secretkey = IwCript.Decrypt(k);
                    Response = new BasicResponse { Success = true, Result = Secretkey };
                    Console.WriteLine("Loged in with key file.");
                }
                reader.Dispose();
            }
            else
            {
                this.AskForCredentials(request);
            }
        }

        internal void AskForCredentials(dynamic request)
        {
            Console.Write("Login:");
            string user = Console.ReadLine();
            Console.Write("Password:");
            string pwd = ReadPwd();
            Console.Write("Keep me logged in? [y/n]:");
            string persist = Console.ReadLine();
            // Any answer other than y, in either case, skips writing the key file.
            if (!this.PerformLogin(user, pwd, persist.ToLower().Equals("y")))
            {
                // Each failure prompts again by recursion, so this only returns after a successful
                // login.
                this.AskForCredentials(request);
            }
        }

        internal string ReadPwd()
        {
            string pwd = "";
            ConsoleKeyInfo key;
            do
            {
                // Passing true keeps the typed character from echoing; one asterisk is shown for
                // each kept key instead.
                key = Console.ReadKey(true);

                // Backspace Should Not Work
                if (key.Key != ConsoleKey.Backspace)
                {
                    pwd += key.KeyChar.ToString();
                    Console.Write("*");
                }
                else
                {
                    Console.Write("\b");
                }
            }
            while (key.Key != ConsoleKey.Enter);
            Console.WriteLine("");

            // The Enter key's own character is appended before the loop condition ends the loop,
            // so that carriage return is stripped here.
            return pwd.Replace("\r", "");
        }

        internal bool PerformLogin(string email, string pwd, bool persist)
        {
            try
            {
                Console.WriteLine("Logging in ...");
                // An exception from the service call is caught below, reported with a generic
                // message, and returns false.
                var resp = svc.Login(new LoginRequest() { email = email, password = pwd });
                if (resp.Success)
                {
                    Secretkey = resp.Result;
                    Response = resp;
                    if (persist)
                    {
                        // A key file that can't be written is reported, and the login still stands.
                        try
                        {
                            using (var writer = new StreamWriter(File.Create(Path.Combine(BasePath, "RalsaFen.K"))))
                                writer.WriteLine(IwCript.Encrypt(Secretkey));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    Console.WriteLine("Your are now logged in.");
                    return true;
                }
                // On a failed response, its error text is printed and false is returned.
                Console.WriteLine(resp.Error);
            }
            catch (Exception)
            {
                Console.WriteLine("Wasn't possible to login. Please try again.");
            }
            return false;
        }
    }
}
