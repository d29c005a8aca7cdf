/*
 * Exposes the Glory cash machine over HTTP as a Nancy module mounted under /Glory, and passes each
 * route on to the shared GlorySingleton. A Before hook runs ahead of every route. It reads the
 * query parameters into _request, logs the method and path, and calls inicializaGlory, so each
 * route runs after a connection attempt. Routes wrap singleton results or caught exceptions in a
 * Resultado or Status and return them as JSON. Most of them pass through cleanResponseData or
 * cleanStatusData first, which drops raw machine fields. Only /amountDue changes the HTTP status
 * code on failure.
 */
using Nancy;
using Nancy.Hosting.Self;
using System;
using System.Drawing.Imaging;
using System.Media;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GloryBridge.Services.Glory;
using FccInterfaceLib;

namespace GloryBridge.Services.Glory
{
    public class API : NancyModule
    {

        /// <summary>
        /// Filled by the Before hook from the current request's query string and read by the routes
        /// below.
        /// </summary>
        private ICSRequest.Parametros _request;

        public API()
            : base("Glory")
        {
            // Returning a non-null response from a Before hook ends the request without running
            // the route. The catch block uses this to report a failed parse or setup as JSON with
            // ok false.
            this.Before += ctx =>
            {
                try
                {                                        
                    _request = new ICSRequest.Parametros();
                    // Missing numeric parameters fall back to 0. An idTPV of 0 is later rejected
                    // by claim and unclaim.
                    _request.idTPV = Request.GetValue("idTPV", 0);
                    _request.idTPVTicket = Request.GetValue("idTPVTicket", 0);
                    _request.idTicket = Request.GetValue("idTicket", 0);
                    _request.importe = Request.GetValue("importe", (decimal)0);
                    _request.nombreCamarero = Request.GetValue<string>("nombreCamarero");
                    // Names go from null to empty so inicializaGlory always receives a string.
                    if (_request.nombreCamarero == null)
                    {
                        _request.nombreCamarero = "";
                    }
                    _request.nombreTPV = Request.GetValue<string>("nombreTPV");
                    if (_request.nombreTPV == null)
                    {
                        _request.nombreTPV = "";
                    }
                    string sUrl = (ctx.Request.Url).ToString();
                    if (sUrl.IndexOf("?") != -1)
                    {
                        sUrl = sUrl.Substring(0, sUrl.IndexOf("?"));
                    }

                    ICSSingleton.Instance.Log(ctx.Request.Method + " " + sUrl);
                    // A connection failure inside initGlory comes back as an ok false result,
                    // which is ignored here, so the route still runs.
                    GlorySingleton.Instance.inicializaGlory(_request.nombreTPV, _request.nombreCamarero);

                    return ctx.Response;
                }
                catch (Exception e)
                {
                    GlorySingleton.Resultado res = new GlorySingleton.Resultado();
                    res.ok = false;
                    res.mensajeError = e.Message;
                    return Response.AsJson(res);
                }

            };
            // Returns the parameters exactly as the Before hook parsed them.
            Get["/"] = x =>
            {
                return Response.AsJson(_request);
            };
            Get["/test"] = x =>
            {

                string resultado = "";
                CancellationTokenSource ts = new CancellationTokenSource();
                CancellationToken ct = ts.Token;
                System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
                // TestGlory runs on a worker task so the route can give up after the timeout. The
                // token is checked only before TestGlory starts, so a later cancel does not
                // interrupt a call already in progress.
                Task task = Task.Factory.StartNew(() =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        //Si nos han cancelado (1) no hacemos nada más, el hilo termina y punto
                        return;
                    }

                    resultado = GlorySingleton.Instance.TestGlory();
                }, ct);

                // Polls until the task finishes, is cancelled or faults, or until 30 seconds pass.
                // In the last case the timeout text becomes the response.
                do
                {
                    if (stopWatch.ElapsedMilliseconds >= 30000) //Timeout de 30 segundos
                    {
                        resultado = "Tiempo de espera agotado, el proceso no responde.";
                        //Marcamos el proceso a cancelar, (1) hacemos que el thread termine antes de acabar el tiempo
                        ts.Cancel();
                        break;
                    }
                } while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted);

                // A faulted task holds an AggregateException whose own message is generic, so the
                // first inner exception's message is used when one exists.
                if (task.IsFaulted)
                {
                    resultado = task.Exception.Message;
                    if (task.Exception.InnerExceptions.Count > 0)                    
                        resultado = task.Exception.InnerExceptions[0].Message;
                }

                return resultado;

            };

            Get["/stop"] = x =>
            {
                GlorySingleton.Resultado customerResult = new GlorySingleton.Resultado();                 

                try
                {
                    customerResult = GlorySingleton.Instance.stopGlory();
                    // ok is forced to true even though stopGlory already sets it; only the catch
                    // block reports false.
                    customerResult.ok = true;
                }
                catch (Exception e)
                {
                    customerResult = new GlorySingleton.Resultado();
                    customerResult.ok = false;
                    customerResult.mensajeError = e.Message;
                }

                customerResult = cleanResponseData(customerResult);

                return Response.AsJson(customerResult);
            };

            Get["/version"] = x =>
            {
                return Constants.VERSION_BRIDGE;
            };

            Get["/init"] = x =>
            {
                GlorySingleton.Resultado customerResult = null;

                try
                {
                    // If the Before hook already connected, this call skips initGlory and returns
                    // a result whose status is a fresh, empty Status.
                    customerResult = GlorySingleton.Instance.inicializaGlory(_request.nombreTPV, _request.nombreCamarero);
                    customerResult.ok = true;
                    // inicializaGlory sets no user_message, so the text sent back is just the
                    // prefix.
                    customerResult.user_message = "Init ok: " + customerResult.user_message;
                }
                catch (Exception e)
                {
                    customerResult = new GlorySingleton.Resultado();
                    customerResult.ok = false;
                    customerResult.mensajeError = e.Message;
                }

                customerResult = cleanResponseData(customerResult);
                return Response.AsJson(customerResult);
            };


            /**
             * Devuelve el estado del cajón con el detalle de las denominaciones y el importe total del cajón
             */
            Get["/status"] = x =>
            {

                GlorySingleton.Status state = null;

                try
                {

                    // getStatus initializes, queries the machine, and fills levels and
                    // importeTotalCajon; cleanStatusData then removes the raw fields.
                    state = GlorySingleton.Instance.getStatus(_request);

                    state = cleanStatusData(state);

                    return Response.AsJson(state);
                }
                catch (Exception e)
                {   
                    // This error result keeps ok at its default of false. The inner exception's
                    // message wins when it is non-empty, and the HTTP status stays 200.
                    GlorySingleton.Resultado res = new GlorySingleton.Resultado();
                    res.mensajeError = e.Message;
                    if (e.InnerException != null && e.InnerException.Message != "")
                    {
                        res.mensajeError = e.InnerException.Message;
                    }
                    return Response.AsJson(res);
                }
            };

            Get["/amountDue"] = x =>
            {

                GlorySingleton.Resultado customerResult = new GlorySingleton.Resultado();
                // Stays 200 on success. Any exception from amountDue, including a failed setup or
                // a drawer claimed by another TPV, turns it into 406 Not Acceptable.
                Nancy.HttpStatusCode status = HttpStatusCode.OK;

                try
                {
                    customerResult = GlorySingleton.Instance.amountDue(_request);
                }
                catch (Exception e)
                {
                    customerResult = new GlorySingleton.Resultado();
                    customerResult.ok = false;
                    customerResult.mensajeError = e.Message;
                    if (e.InnerException != null && e.InnerException.Message != "")
                    {
                        customerResult.mensajeError = e.InnerException.Message;
                    }
                    status = HttpStatusCode.NotAcceptable;
                }

                customerResult = cleanResponseData(customerResult);
                return Response.AsJson(customerResult, status);
            };


            //get claim me reserva el tpv poniendo el idtpv
            Get["/claim"] = x =>
            {

                GlorySingleton.Resultado customerResult = null;

                try
                {
                    // claim sets ok and user_message itself. It throws when idTPV is 0 or another
                    // TPV holds the drawer, and the catch turns that into ok false.
                    customerResult = GlorySingleton.Instance.claim(_request.idTPV);
                }
                catch (Exception e)
                {
                    customerResult = new GlorySingleton.Resultado();
                    customerResult.ok = false;
                    customerResult.mensajeError = e.Message;
                }

                customerResult = cleanResponseData(customerResult);
                return Response.AsJson(customerResult);
            };

            Get["/unclaim"] = x =>
            {
                GlorySingleton.Resultado customerResult = new GlorySingleton.Resultado();

                try
                {
                    // unclaim returns ok false by default, so ok is set here. It throws when idTPV
                    // is 0 or another TPV holds the drawer.
                    customerResult = GlorySingleton.Instance.unclaim(_request.idTPV);
                    customerResult.ok = true;
                    customerResult.user_message = "unclaim ok: " + customerResult.user_message;
                }
                catch (Exception e)
                {
                    customerResult = new GlorySingleton.Resultado();
                    customerResult.ok = false;
                    customerResult.mensajeError = e.Message;
                }

                customerResult = cleanResponseData(customerResult);

                return Response.AsJson(customerResult);
            };


        }

        //Elimina el contenido de las propiedades que no queremos enviar en la respuesta al cliente por ser de prueba o no tener esa información visible
        public GlorySingleton.Resultado cleanResponseData(GlorySingleton.Resultado resultado)
        {
            // Clears responseJson, machineResponse and Cash on the result's Status so they are not
            // sent to the client. The object is changed in place and the same reference is
            // returned, so a Status shared with the singleton loses these fields too.
            if (resultado != null)
            {                
                if (resultado.status != null)
                {
                    resultado.status.responseJson = null;                  
                    resultado.status.machineResponse = null;
                    resultado.status.Cash = null;
                }
            }
            return resultado;

        }

       

        //Elimina el contenido de las propiedades que no queremos enviar en la respuesta al cliente por ser de prueba o no tener esa información visible
        public GlorySingleton.Status cleanStatusData(GlorySingleton.Status status)
        {
            // Same stripping for a bare Status; a null status is returned as is.
            if (status != null)
            {
                status.responseJson = null;            
                status.machineResponse = null;
                status.Cash = null;
            }
            return status;

        }
        
    }

}
