/*
 * Outcome of a call: success flag, result text, error and message.
 */
namespace RalsaFen.Db.Client46
{
    public class BasicResponse    {
        public bool Success { get; set; }
        public string Result { get; set; }
        public string Error { get; set; }
        public string Message { get; set; }

    }
}
