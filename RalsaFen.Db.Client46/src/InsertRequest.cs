/*
 * Holds the container, document and options for an insert, built either from an object or from
 * form pairs.
 */
namespace RalsaFen.Db.Client46 {
    public class InsertRequest {
        public string container { get; set; }

        /// <summary>
        /// Only the second constructor sets this; Client.Add checks whether it is non-null to pick
        /// its call path.
        /// </summary>
        public string secretkey { get; set; }

        public string storageType { get; set; }

        public bool lazy { get; set; }

        public dynamic document { get; set; }

        public InsertRequest(string container, dynamic document, bool lazy = false) {
            this.container = container;
            this.document = document;
            this.lazy = lazy;
        }

        public InsertRequest(string container, dynamic document, string secretkey, bool lazy = false) {
            this.container = container;
            this.secretkey = secretkey;
            this.document = document;
            this.lazy = lazy;
        }

        /// <summary>
        /// Here document is the JSON string produced by DynamicDoc, and secretkey stays null.
        /// </summary>
        public InsertRequest(string container, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> form, bool lazy = false) {
            this.container = container;
            this.document = new DynamicDoc(form).document;
            this.lazy = lazy;
        }
    }
}
