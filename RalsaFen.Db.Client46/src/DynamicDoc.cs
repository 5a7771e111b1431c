/*
 * Turns form pairs into a JSON string and maps the checkbox values "on" and "off" to "true" and
 * "false".
 */
namespace RalsaFen.Db.Client46 {
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class DynamicDoc {
        public dynamic document { get; set; }

        public DynamicDoc(List<KeyValuePair<string, string>> form) {
            document = JsonConvert.DeserializeObject("{}");
            // A repeated key keeps its last value; for example [(a,on),(b,x)] ends as
            // {"a":"true","b":"x"}.
            foreach (var f in form) {
                if (f.Value != null && f.Value.Equals("on")) {
                    document[f.Key] = "true";
                    continue;
                }

                if (f.Value != null && f.Value.Equals("off")) {
                    document[f.Key] = "false";
                    continue;
                }

                document[f.Key] = f.Value;
            }

            // After this line the document property holds a string, not an object.
            document = JsonConvert.SerializeObject(document);
        }
    }
}
