/*
 * Search outcome: header, success flag, error and the returned dynamic documents.
 */
namespace RalsaFen.Db.Client46
{
    public class SearchResult
    {
        public string Header;
        public bool Success;
        public string Error;
        public dynamic[] Results;
    }
}
