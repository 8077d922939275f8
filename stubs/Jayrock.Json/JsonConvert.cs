// Stand-in for Jayrock.Json: imports JSON text into an object of a given type, filling its public
// fields and properties by member name. The work is done by Newtonsoft.Json.
using System;

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        /// <summary>
        /// Reads <paramref name="text"/> as an object of <paramref name="type"/>. Keys without a
        /// matching member are skipped; malformed JSON or a value that does not fit its member
        /// throws.
        /// </summary>
        public static object Import(Type type, string text)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(text, type);
        }
    }
}
