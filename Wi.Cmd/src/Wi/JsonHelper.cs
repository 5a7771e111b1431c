using Newtonsoft.Json;

namespace Wi
{
    public static class JsonHelper
    {
        /// <summary>
        /// The reply as indented JSON text.
        /// </summary>
        public static string FormatJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }
    }
}
