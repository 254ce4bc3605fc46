/*
 * Wraps one shared JavaScriptSerializer: an extension method turns any object into JSON, and
 * Deserialize reads JSON back into a requested type.
 */
namespace Telnoren.Commerce
{
    public static class JsonSerializer
    {
        public static string SerializeToJson(this object obj)
        {
            return Serializer.Serialize(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return Serializer.Deserialize<T>(json);
        }

        /// <summary>
        /// Created once when the type is initialized and used by both methods.
        /// </summary>
        static readonly System.Web.Script.Serialization.JavaScriptSerializer Serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
    }
}
