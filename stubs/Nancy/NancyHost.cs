// Replacement for Nancy's self host (Nancy.Hosting.Self), written for GloryBridge: serves the
// NancyModule routes over the framework's HttpListener, each request on a pool thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Nancy.Hosting.Self
{
    public class NancyHost
    {
        private readonly Uri[] baseUris;
        private HttpListener listener;
        private List<Type> modulos;

        public NancyHost(params Uri[] baseUris)
        {
            this.baseUris = baseUris;
        }

        public void Start()
        {
            modulos = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Tipos)
                .Where(t => t.IsSubclassOf(typeof(NancyModule)) && !t.IsAbstract).ToList();
            HttpListener nuevo = new HttpListener();
            foreach (Uri uri in baseUris)
                nuevo.Prefixes.Add(uri.ToString().TrimEnd('/') + "/");
            nuevo.Start();
            listener = nuevo;
            new Thread(() => Escuchar(nuevo)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener != null)
                listener.Close();
            listener = null;
        }

        private static IEnumerable<Type> Tipos(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private void Escuchar(HttpListener escucha)
        {
            while (escucha.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = escucha.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Atender(contexto));
            }
        }

        private void Atender(HttpListenerContext contexto)
        {
            Response respuesta;
            try
            {
                respuesta = Despachar(new Request(contexto.Request));
            }
            catch (Exception e)
            {
                respuesta = new Response { StatusCode = HttpStatusCode.InternalServerError, Contents = e.Message };
            }
            byte[] datos = Encoding.UTF8.GetBytes(respuesta.Contents);
            try
            {
                contexto.Response.StatusCode = (int)respuesta.StatusCode;
                contexto.Response.ContentType = respuesta.ContentType + "; charset=utf-8";
                contexto.Response.ContentLength64 = datos.Length;
                contexto.Response.OutputStream.Write(datos, 0, datos.Length);
                contexto.Response.Close();
            }
            catch (Exception)
            {
                // The client went away before the answer; the process goes on serving.
            }
        }

        /// <summary>
        /// A new instance of every module for each request, as Nancy does; the first module with
        /// a GET route for the path runs its Before handlers, then the route.
        /// </summary>
        private Response Despachar(Request request)
        {
            string ruta = request.Url.AbsolutePath.TrimEnd('/');
            foreach (Type tipo in modulos)
            {
                NancyModule modulo = (NancyModule)Activator.CreateInstance(tipo);
                Func<object, object> accion;
                if (request.Method != "GET" || !modulo.Get.rutas.TryGetValue(ruta, out accion))
                    continue;

                modulo.Context = new NancyContext { Request = request };
                if (modulo.Before != null)
                {
                    foreach (Func<NancyContext, Response> before in modulo.Before.GetInvocationList())
                    {
                        Response previa = before(modulo.Context);
                        if (previa != null)
                            return previa;
                    }
                }
                // The route gets null as its argument, where Nancy passes the parameters captured
                // from the path.
                object resultado = accion(null);
                return resultado as Response ?? new Response { Contents = Convert.ToString(resultado) };
            }
            return new Response { StatusCode = HttpStatusCode.NotFound, Contents = "Not found" };
        }
    }
}
