namespace RalsaFen.Db.Client46 {
    /// <summary>
    /// Request to change a record of a container; the document carries the record's _id.
    /// </summary>
    public class UpdateRequest {
        public string container { get; set; }

        public string secretkey { get; set; }

        public string storageType { get; set; }

        public dynamic document { get; set; }

        /// <summary>
        /// Leaves secretkey null, so Client.Update sends it through bCall.
        /// </summary>
        public UpdateRequest(string container, dynamic document) {
            this.container = container;
            this.document = document;
        }
    }
}
