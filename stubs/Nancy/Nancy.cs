// Replacement for the Nancy web framework, written for GloryBridge: only the members that the
// project calls, served by NancyHost over the framework's HttpListener.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200,
        NotFound = 404,
        NotAcceptable = 406,
        InternalServerError = 500
    }

    public class Request
    {
        internal Request(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            Url = request.Url;
            Query = request.QueryString;
            Body = request.InputStream;
        }

        public string Method { get; private set; }
        public Uri Url { get; private set; }
        /// <summary>
        /// Query is a NameValueCollection here, where Nancy's is dynamic; a missing name gives null
        /// in this one.
        /// </summary>
        public NameValueCollection Query { get; private set; }
        public Stream Body { get; private set; }
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string ContentType { get; set; } = "text/html";
        /// <summary>
        /// Contents is a plain string here, while Nancy's Response writes its body through an
        /// Action&lt;Stream&gt;.
        /// </summary>
        public string Contents { get; set; } = "";
    }

    public class NancyContext
    {
        public Request Request { get; set; }
        public Response Response { get; set; }
    }

    public class ResponseFormatter
    {
        public Response AsJson(object model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return new Response { StatusCode = statusCode, ContentType = "application/json", Contents = JsonConvert.SerializeObject(model) };
        }
    }

    /// <summary>
    /// Keeps the GET routes of a module by their whole path, without the trailing slash.
    /// </summary>
    public class RouteBuilder
    {
        private readonly string modulePath;
        internal readonly Dictionary<string, Func<object, object>> rutas = new Dictionary<string, Func<object, object>>(StringComparer.OrdinalIgnoreCase);

        internal RouteBuilder(string modulePath)
        {
            this.modulePath = "/" + modulePath.Trim('/');
        }

        /// <summary>
        /// Only GET routes with literal paths, unlike Nancy, which also matches other methods and
        /// {parameter} segments.
        /// </summary>
        public Func<object, object> this[string path]
        {
            set { rutas[(modulePath + path).TrimEnd('/')] = value; }
        }
    }

    public abstract class NancyModule
    {
        protected NancyModule(string modulePath)
        {
            Get = new RouteBuilder(modulePath);
        }

        public RouteBuilder Get { get; private set; }
        public Func<NancyContext, Response> Before { get; set; }
        public NancyContext Context { get; internal set; }
        public Request Request { get { return Context.Request; } }
        public ResponseFormatter Response { get; } = new ResponseFormatter();
    }
}
