using RalsaFen.Db.Client46;

namespace Wi.Cmd
{
    public class Show : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            // The request's objects are converted to a string and used as the name handed to Loader.
            new Loader().Load(request.objects.ToString(), "show", request);
        }
    }
}
