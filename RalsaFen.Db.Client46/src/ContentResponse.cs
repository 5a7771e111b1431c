/*
 * Response that carries page content plus a JSON payload, whose alert fields are read through a
 * parsed view.
 */
using Newtonsoft.Json;
using System;

namespace RalsaFen.Db.Client46
{
    public class ContentResponse : BasicResponse
    {
        public string Tag { get; set; }
        public int Sequence { get; set; }
        public string CountryCode { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }

        public string JsonData { get; set; }

        /// <summary>
        /// Parses JsonData again on each read, so edits to the returned object are lost; null or
        /// empty data yields an empty BasicJson.
        /// </summary>
        public BasicJson Body
        {
            get
            {
                if (!string.IsNullOrEmpty(JsonData))
                {
                    return JsonConvert.DeserializeObject<BasicJson>(JsonData);
                }
                return new BasicJson();
            }
        }
    }

    public class BasicJson
    {

        public string SuccessMessage { get; set; }
        public string ErrorMessage { get; set; }
        public string CssAlertClass { get; set; }
    }
}
