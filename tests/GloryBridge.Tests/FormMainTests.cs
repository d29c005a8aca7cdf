/*
 * Drives FormMain through its menu items and the NancyHost it holds: saving a configuration
 * through FormConfig, restarting when the port is taken, and the exit item. Each test puts a new
 * FormMain into the shared Program.formMain and sets its nancyHost before acting. State therefore
 * passes between tests through Program and ICSSingleton. Polling loops with short sleeps limit how
 * long a test waits for the host to answer or for errors to pile up.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Nancy.Hosting.Self;
using Xunit;

namespace GloryBridge.Tests
{
    /// <summary>
    /// Under Xvfb. No test reaches a MessageBox, which waits for a click under Mono.
    /// </summary>
    public class FormMainTests
    {
        [Fact]
        public void Configuracion_valida_guarda_y_reinicia_el_servicio()
        {
            // A free port for the host. The host is only built here, and accepting the
            // configuration is what brings it up.
            int puerto = ApiTests.PuertoLibre();
            Program.formMain = new FormMain();
            Program.formMain.nancyHost = new NancyHost(new Uri("http://localhost:" + puerto));
            // A known earlier value, so the check after the failed validation can show it stayed
            // the same.
            ICSSingleton.Instance.Parametros.UrlGlory = "http://localhost/anterior";
            ((ToolStripMenuItem)Program.formMain.MainMenuStrip.Items["mnuConfiguracion"]).PerformClick();
            // The menu click opens a FormConfig, and Last() picks the newest one that is open.
            FormConfig config = Application.OpenForms.OfType<FormConfig>().Last();
            try
            {
                config.Controls["txtUrlGlory"].Text = "";
                // validateParameters is private and is called by reflection, so its exception
                // comes wrapped in TargetInvocationException. The validation text is the inner
                // message.
                TargetInvocationException error = Assert.Throws<TargetInvocationException>(() =>
                    typeof(FormConfig).GetMethod("validateParameters", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(config, null));
                Assert.Equal("Debe rellenar todos los parámetros obligatorios", error.InnerException.Message);
                Assert.Equal("http://localhost/anterior", ICSSingleton.Instance.Parametros.UrlGlory);

                // A second free port for the accept field, kept as a string because Parametros
                // returns AcceptPort as text.
                string acceptPort = ApiTests.PuertoLibre().ToString();
                config.Controls["txtUrlGlory"].Text = "http://localhost/fcc";
                config.Controls["txtDestinationIP"].Text = "127.0.0.1";
                config.Controls["txtAcceptPort"].Text = acceptPort;
                ((Button)config.Controls["btnAceptar"]).PerformClick();
                Assert.Equal("http://localhost/fcc", ICSSingleton.Instance.Parametros.UrlGlory);
                Assert.Equal("127.0.0.1", ICSSingleton.Instance.Parametros.DestinationIP);
                Assert.Equal(acceptPort, ICSSingleton.Instance.Parametros.AcceptPort);

                string version = null;
                // Up to 50 tries, 100 ms apart, about 5 s in all. The AggregateException thrown by
                // .Result while the host is not yet listening is swallowed so the loop tries
                // again.
                for (int i = 0; i < 50 && version == null; i++)
                {
                    Thread.Sleep(100);
                    try
                    {
                        version = new HttpClient().GetStringAsync("http://localhost:" + puerto + "/Glory/version").Result;
                    }
                    catch (AggregateException) { }
                }
                Assert.Equal("1.0", version);
            }
            finally
            {
                // Stops the host in finally, so a failed assert does not leave the port held for
                // later tests.
                Program.formMain.PararServicio();
                config.Dispose();
            }
        }

        [Fact]
        public void Servicio_que_no_arranca_se_reinicia_tres_veces_y_queda_parado()
        {
            // Port 0 lets the system choose a port, and this listener keeps it busy so NancyHost
            // cannot bind to it.
            System.Net.Sockets.TcpListener ocupado = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ocupado.Start();
            try
            {
                Program.formMain = new FormMain();
                Program.formMain.nancyHost = new NancyHost(new Uri("http://localhost:" + ((System.Net.IPEndPoint)ocupado.LocalEndpoint).Port));
                ICSSingleton.Instance._errorProvider = Program.Error_Provider;
                // Errors are counted in numErrores through Program.Error_Provider, so the count
                // starts from zero.
                Program.numErrores = 0;
                Program.formMain.IniciaServicioAsync();
                // Waits up to 10 s for 4 errors: the first failed start plus three restarts.
                for (int i = 0; i < 100 && Program.numErrores < 4; i++)
                    Thread.Sleep(100);
                // One more second to show that no further restart pushes the count past 4.
                Thread.Sleep(1000);
                Assert.Equal(4, Program.numErrores);
            }
            finally
            {
                // Detaches the error provider so later tests do not add to numErrores.
                ICSSingleton.Instance._errorProvider = null;
                ocupado.Stop();
            }
        }

        [Fact]
        public void Salir_para_el_servicio()
        {
            string url = "http://localhost:" + ApiTests.PuertoLibre();
            Program.formMain = new FormMain();
            Program.formMain.nancyHost = new NancyHost(new Uri(url));
            Program.formMain.nancyHost.Start();
            Assert.Equal("1.0", new HttpClient().GetStringAsync(url + "/Glory/version").Result);
            ((ToolStripMenuItem)Program.formMain.MainMenuStrip.Items["mnuSalir"]).PerformClick();
            // After mnuSalir the request fails, and .Result wraps that failure in
            // AggregateException.
            Assert.Throws<AggregateException>(() => new HttpClient().GetStringAsync(url + "/Glory/version").Result);
        }
    }
}
