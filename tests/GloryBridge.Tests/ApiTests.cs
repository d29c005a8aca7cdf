/*
 * xUnit tests that drive the Glory HTTP API end to end. For each test, xUnit builds a new
 * instance, which sets the shared parameters, replaces GlorySingleton and serves the API on a
 * fresh host. The tests then send GET requests through HttpClient and check the text or JSON
 * replies and status codes. Parallel runs are off for the assembly because every test shares
 * ICSSingleton's parameters and log handler, and some tests change them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using GloryBridge.Services.Glory;
using Nancy.Hosting.Self;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GloryBridge.Tests
{
    /// <summary>
    /// Each test serves the API on its own NancyHost, as Program does, on a free port.
    /// </summary>
    public class ApiTests : IDisposable
    {
        private readonly NancyHost host;
        private readonly string url;
        private readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(40) };

        public ApiTests()
        {
            ICSSingleton.Instance.Parametros.UrlGlory = "http://localhost/fcc";
            ICSSingleton.Instance.Parametros.AcceptPort = PuertoLibre().ToString();
            // Replacing the shared instance keeps state such as the drawer claim from one test out
            // of the next.
            GlorySingleton.Instance = new GlorySingleton();
            int puerto = PuertoLibre();
            url = "http://localhost:" + puerto + "/Glory/";
            host = new NancyHost(new Uri("http://localhost:" + puerto));
            host.Start();
        }

        public void Dispose()
        {
            host.Stop();
        }

        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back before the listener is
        /// stopped.
        /// </summary>
        internal static int PuertoLibre()
        {
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        private string Texto(string ruta, out HttpStatusCode codigo)
        {
            // .Result blocks until the reply arrives. The client's 40 second timeout bounds each
            // wait, above CobroHastaElFinal's 30 second loop.
            HttpResponseMessage respuesta = cliente.GetAsync(url + ruta).Result;
            // GetAsync does not throw on 406 or 500, so the caller gets the status and the body
            // either way.
            codigo = respuesta.StatusCode;
            return respuesta.Content.ReadAsStringAsync().Result;
        }

        private JObject Json(string ruta, out HttpStatusCode codigo)
        {
            return JObject.Parse(Texto(ruta, out codigo));
        }

        private JObject Json(string ruta)
        {
            HttpStatusCode codigo;
            return Json(ruta, out codigo);
        }

        [Fact]
        public void Version_y_parametros_de_la_peticion()
        {
            HttpStatusCode codigo;
            Assert.Equal("1.0", Texto("version", out codigo));
            // With no path, the request goes to the module's root route. idTPVTicket=2 and
            // idTicket=5 give factura "002-00000005": the first padded to three digits, the second
            // to eight.
            JObject parametros = Json("?idTPV=3&idTPVTicket=2&idTicket=5&nombreTPV=Barra");
            Assert.Equal(3, (int)parametros["idTPV"]);
            Assert.Equal("002-00000005", (string)parametros["factura"]);
            Assert.Equal("Barra", (string)parametros["nombreTPV"]);
            // nombreCamarero is not sent and is expected back as an empty string, not null.
            Assert.Equal("", (string)parametros["nombreCamarero"]);
        }

        [Fact]
        public void Test_e_init_informan_de_la_conexion()
        {
            HttpStatusCode codigo;
            Assert.Equal("Resultado: Conexión con Glory OK", Texto("test", out codigo));
            JObject init = Json("init");
            Assert.True((bool)init["ok"]);
            Assert.Equal("Conexión con Glory OK", (string)init["mensajeError"]);
        }

        [Fact]
        public void Test_sin_url_de_servicio_lo_indica()
        {
            // ICSSingleton is process-wide, but the constructor sets UrlGlory again, so emptying
            // it lasts only for this test.
            ICSSingleton.Instance.Parametros.UrlGlory = "";
            HttpStatusCode codigo;
            Assert.Equal("Resultado: No se ha configurado el usuario", Texto("test", out codigo));
        }

        [Fact]
        public void Status_da_los_niveles_monedas_primero_y_el_total_del_cajon()
        {
            JObject status = Json("status");
            // The properties of levels are read in their order; the 15 entries match the 15
            // denominations of FccOperator's starting stock.
            string[] denominaciones = ((JObject)status["levels"]).Properties().Select(p => (string)p.Value["denominationString"]).ToArray();
            Assert.Equal(15, denominaciones.Length);
            Assert.Equal("0.01 EUR", denominaciones.First());
            // Indexes 0 to 7 are the eight coins, 0.01 to 2.00, and index 8 is the first note,
            // 5.00.
            Assert.Equal("2.00 EUR", denominaciones[7]);
            Assert.Equal("5.00 EUR", denominaciones[8]);
            // Coins: 10 each of 1+2+5+10+20+50+100+200 cents = 38.80. Notes: 5 each of 5, 10, 20
            // and 50 = 425.00. Together 463.80.
            Assert.Equal(463.80m, (decimal)status["importeTotalCajon"]);
        }

        [Fact]
        public void Claim_bloquea_el_cajon_para_un_solo_TPV()
        {
            Assert.True((bool)Json("claim?idTPV=1")["ok"]);
            JObject otro = Json("claim?idTPV=2");
            Assert.False((bool)otro["ok"]);
            Assert.StartsWith("El cajón está bloqueado por el TPV 1", (string)otro["mensajeError"]);
            Assert.Equal("Es obligatorio indicar el código del TPV que va a bloquear el cajón", (string)Json("claim")["mensajeError"]);
            // An unclaim by a TPV that doesn't hold the drawer fails and leaves it with TPV 1.
            Assert.False((bool)Json("unclaim?idTPV=2")["ok"]);
            Assert.True((bool)Json("unclaim?idTPV=1")["ok"]);
            Assert.True((bool)Json("claim?idTPV=2")["ok"]);
        }

        private JObject CobroHastaElFinal(string ruta, out HttpStatusCode codigo)
        {
            // Polls every 200 ms for up to 30 s while the reply is 200 with ok false. It stops on
            // ok true, on any other status or at the limit.
            DateTime limite = DateTime.Now.AddSeconds(30);
            JObject resultado;
            do
            {
                Thread.Sleep(200);
                resultado = Json(ruta, out codigo);
            } while (codigo == HttpStatusCode.OK && !(bool)resultado["ok"] && DateTime.Now < limite);
            return resultado;
        }

        /// <summary>
        /// A charge cancelled by unclaim while the machine waits for cash is followed at once by
        /// another; the log handler holds the cancelled charge's task once Change has returned.
        /// </summary>
        [Fact]
        public void AmountDue_cobra_y_da_el_cambio()
        {
            ICSSingleton.Instance._log = l => { if (l.StartsWith("Respuesta ChangeAsync")) Thread.Sleep(500); };
            HttpStatusCode codigo;
            JObject resultado;
            try
            {
                // importe=1 is 100 cents, so FccOperator's customer inserts one 1.00 coin after a
                // one second wait. The unclaim about 200 ms later arrives within that wait.
                Json("amountDue?idTPV=1&idTPVTicket=1&idTicket=6&importe=1");
                Thread.Sleep(200);
                Json("unclaim?idTPV=1");
                // 12.34 is 1234 cents. The smallest denomination covering it is the 20.00 note, so
                // 20 goes in. The change of 766 cents is paid largest first: 500+200+50+10+5+1.
                resultado = CobroHastaElFinal("amountDue?idTPV=1&idTPVTicket=1&idTicket=7&importe=12.34", out codigo);
            }
            finally
            {
                // Restored in finally, so a failed request does not leave the sleeping handler for
                // the tests that follow.
                ICSSingleton.Instance._log = null;
            }
            Assert.Equal(HttpStatusCode.OK, codigo);
            Assert.True((bool)resultado["ok"]);
            Assert.Equal(20m, (decimal)resultado["importeIntroducido"]);
            Assert.Equal(7.66m, (decimal)resultado["importeCambio"]);
            Assert.Equal(0m, (decimal)resultado["importeNecesarioCompletarOperacion"]);
        }

        [Fact]
        public void AmountDue_sin_cambio_devuelve_el_importe_y_responde_406()
        {
            ConcurrentQueue<string> log = new ConcurrentQueue<string>();
            ICSSingleton.Instance._log = log.Enqueue;
            HttpStatusCode codigo;
            JObject resultado;
            try
            {
                // 500.01 is above the 500.00 note, so two of them go in: 1000.00. The change of
                // 499.99 exceeds the 463.80 in stock, so it can't be paid exactly.
                resultado = CobroHastaElFinal("amountDue?idTPV=1&idTPVTicket=1&idTicket=8&importe=500.01", out codigo);
            }
            finally
            {
                ICSSingleton.Instance._log = null;
            }
            Assert.Equal(HttpStatusCode.NotAcceptable, codigo);
            Assert.StartsWith("No hay cambio en la máquina", (string)resultado["mensajeError"]);
            Assert.Contains(log, l => l.StartsWith("Importe introducido por el cliente"));
            // The 1000 inserted is expected to be handed back and logged.
            Assert.Contains(log, l => l.StartsWith("Se ha devuelto 1000"));
        }

        [Fact]
        public void Stop_responde_ok()
        {
            JObject resultado = Json("stop");
            Assert.True((bool)resultado["ok"]);
            Assert.Equal("Conexión con Glory detenida correctamente", (string)resultado["mensajeError"]);
        }
    }
}
