/*
 * Describes a query or lookup against a container, with a document filter, a limit and an
 * ordering.
 */
namespace RalsaFen.Db.Client46 {
    using System;
    using System.Linq.Expressions;

    public class SearchRequest {
        public string container { get; set; }

        public string secretkey { get; set; }

        public string storageType { get; set; }

        public dynamic document { get; set; }

        public int? limit { get; set; }

        public string orderby { get; set; }

        /// <summary>
        /// The constructor sets neither predicate nor secretkey.
        /// </summary>
        public Expression<Func<dynamic, bool>> predicate { get; set; }
        public bool? SerializeBeforePost { get; set; }

        public SearchRequest(string container, dynamic document, bool? serializeBeforePost = false, int limit = 10000, string orderby = null) {
            this.container = container;
            // A null document, or one whose text is "{}", becomes an empty anonymous object, so a
            // document is always set.
            if (document != null && document.ToString() != "{}") {
                this.document = document;
            } else {
                this.document = new { };
            }

            this.limit = limit;
            this.orderby = orderby;
            this.SerializeBeforePost = serializeBeforePost;
        }
    }
}
