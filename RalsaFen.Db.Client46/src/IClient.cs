namespace RalsaFen.Db.Client46 {
    using RestSharp;

    /// <summary>
    /// The calls the commands make on the database service.
    /// </summary>
    public interface IClient {
        BasicResponse Add(InsertRequest request);
        BasicResponse Update(UpdateRequest request);
        BasicResponse Delete(SearchRequest request);
        SearchResult GetById(SearchRequest request);
        SearchResult Search(SearchRequest request);
        SearchResult Count(SearchRequest request);
        BasicResponse Login(LoginRequest request);
        BasicResponse BasicCall(Method verb, string path, dynamic request);
        SearchResult SearchCall(Method verb, string path, dynamic request);
    }
}
