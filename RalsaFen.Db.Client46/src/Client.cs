/*
 * Sends document requests to fixed service paths and picks the path by whether the request carries
 * a secret key. With a key the request goes through the generic Run; without one it goes through
 * bCall for basic responses or sCall for search results. Setup of origin, secret and URL is handed
 * to the inherited Init overloads, so each constructor only chooses which of those settings are
 * given.
 */
namespace RalsaFen.Db.Client46 {
    using System;

    public class Client : Base, IClient {
        public Client(StorageType origin, string apiSecret, string serviceUrl) {
            Init(origin, apiSecret, serviceUrl);
        }

        public Client(string apiSecret, string serviceUrl) {
            Init(apiSecret, serviceUrl);
        }

        public Client(string apiSecret) {
            Init(apiSecret);
        }

        /// <summary>
        /// A non-null secretkey, even an empty one, selects Run; only null falls back to bCall.
        /// </summary>
        public BasicResponse Add(InsertRequest request) {
            if (request.secretkey != null) {
                return Run<BasicResponse>(RestSharp.Method.POST, "/Ho/Add", request);
            } else {
                return bCall(RestSharp.Method.POST, "/Ho/Add", request);
            }
        }
        public BasicResponse Update(UpdateRequest request) {
            if (request.secretkey != null) {
                return Run<BasicResponse>(RestSharp.Method.POST, "/Ho/Update", request);
            } else {
                return bCall(RestSharp.Method.POST, "/Ho/Update", request);
            }
        }

        /// <summary>
        /// Delete is the only operation sent with HTTP DELETE; every other operation here is a
        /// POST.
        /// </summary>
        public BasicResponse Delete(SearchRequest request) {
            if (request.secretkey != null) {
                return Run<BasicResponse>(RestSharp.Method.DELETE, "/Ho/Delete", request);
            } else {
                return bCall(RestSharp.Method.DELETE, "/Ho/Delete", request);
            }
        }

        public SearchResult GetById(SearchRequest request) {
            if (request.secretkey != null) {
                return Run<SearchResult>(RestSharp.Method.POST, "/Ho/GetById", request);
            } else {
                return sCall(RestSharp.Method.POST, "/Ho/GetById", request);
            }
        }

        public SearchResult Search(SearchRequest request) {
            if (request.secretkey != null) {
                return Run<SearchResult>(RestSharp.Method.POST, "/Ho/Search", request);
            } else {
                return sCall(RestSharp.Method.POST, "/Ho/Search", request);
            }
        }

        /// <summary>
        /// Count returns the same SearchResult shape as a search, not a plain number.
        /// </summary>
        public SearchResult Count(SearchRequest request) {
            if (request.secretkey != null) {
                return Run<SearchResult>(RestSharp.Method.POST, "/Ho/Count", request);
            } else {
                return sCall(RestSharp.Method.POST, "/Ho/Count", request);
            }
        }
        /// <summary>
        /// Both email and password must be non-empty; otherwise no call is made and the returned
        /// response has Error set and Success left false.
        /// </summary>
        public BasicResponse Login(LoginRequest request) {
            if (string.IsNullOrEmpty(request.email) == false && string.IsNullOrEmpty(request.password) == false) {
                return BasicCall(RestSharp.Method.POST, "/Auth/Login", request);
            }
            return new BasicResponse { Error = "Invalid login attempt."};
        }

        /// <summary>
        /// Returns a fresh random GUID in its 36-character hyphenated form on every call.
        /// </summary>
        public string GetHid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
