/*
 * Reads request input for the Glory routes. Query values are converted to a requested type,
 * falling back to a default. A JSON body is parsed into a Hashtable.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Nancy;
using Newtonsoft.Json;

namespace GloryBridge.Services.Glory
{
    public static class RequestExtensions
    {
        /// <summary>
        /// Reads a query value in the invariant culture; the default where it is missing or can't
        /// be read.
        /// </summary>
        public static T GetValue<T>(this Request request, string nombre, T valorPorDefecto = default(T))
        {
            string valor = request.Query[nombre];
            if (valor == null)
                return valorPorDefecto;
            try
            {
                // For T decimal, "12.34" gives 12.34 whatever the machine's culture. "abc" throws
                // FormatException and falls to the catch.
                return (T)Convert.ChangeType(valor, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return valorPorDefecto;
            }
        }

        public static Hashtable getJsonData(this Request request)
        {
            // Disposing the reader also closes the request body stream, so the body can be read
            // only once per request.
            using (StreamReader lector = new StreamReader(request.Body))
            {
                return JsonConvert.DeserializeObject<Hashtable>(lector.ReadToEnd());
            }
        }
    }
}
