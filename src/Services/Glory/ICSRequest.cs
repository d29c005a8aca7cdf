/*
 * Wraps a Nancy request and splits it into a header table and a data table when it is constructed.
 * GET requests take the header from bridge_header[...] query keys and carry no data. Other methods
 * read a JSON body that must contain bridge_header, which is moved out of the data. Parametros
 * holds the per-request values the API reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nancy;
using Newtonsoft.Json;

namespace GloryBridge.Services.Glory
{
    public class ICSRequest
    {
        private Request request = null;
        private Hashtable header = null;
        private Hashtable data = null;

        public ICSRequest(Request request)
        {
            this.request = request;
            parse();
        }

        private void parse()
        {

            // For GET, a query such as ?bridge_header[key]=abc puts that value in header["key"];
            // only these five keys are read.
            if (request.Method == "GET")
            {
                header = new Hashtable();
                header["key"] = request.Query["bridge_header[key]"];
                header["company"] = request.Query["bridge_header[company]"];
                header["version_minima_bridge"] = request.Query["bridge_header[version_minima_bridge]"];
                header["version_minima_glory"] = request.Query["bridge_header[version_minima_glory]"];
                header["omitir_mensajes_bridge"] = request.Query["bridge_header[omitir_mensajes_bridge]"];
                data = new Hashtable();
            }
            else
            {
                data = request.getJsonData();
                // A non-GET body without bridge_header makes the constructor throw.
                if (!data.ContainsKey("bridge_header"))
                {                    
                    throw new Exception("No se ha recibido el atributo obligatorio bridge_header");
                }
                // The header value is turned back into JSON text and parsed into its own
                // Hashtable, then removed so getData returns only the payload.
                header = JsonConvert.DeserializeObject<Hashtable>(data["bridge_header"].ToString());
                //Borramos headers de los datos para no duplicar la información
                data.Remove("bridge_header");
            }
        }

       
        public Hashtable getHeader()
        {
            return header;
        }

        public Hashtable getData()
        {
            return data;
        }

        public Request getNancyRequest()
        {
            return request;
        }

        public class Parametros
        {
            public int idTPV { get; set; }
            public int idTPVTicket { get; set; }
            public int idTicket { get; set; }
            public decimal importe { get; set; }
            public string factura {
                get {
                    // Zero-padded invoice text, e.g. idTPVTicket 7 and idTicket 42 give
                    // 007-00000042.
                    string factura = idTPVTicket.ToString("000") + "-" + idTicket.ToString("00000000");
                    return factura;
                }

            }
            public string nombreCamarero { get; set; }
            public string nombreTPV { get; set; }
        }
    }
}
