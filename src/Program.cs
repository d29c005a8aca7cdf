/*
 * Starts a single instance of the application, builds the main form and a self-hosted Nancy HTTP
 * service on localhost, then runs a message loop with no main form bound to it. The static
 * formMain is shared by every method here and must exist before Cerrar, ReiniciarServicio or
 * Error_Provider run. Errors reported through the singleton's error delegate stop the service and
 * may restart it.
 */
using System;
using System.Windows.Forms;

namespace GloryBridge
{
    internal static class Program
    {
        public static FormMain formMain;
        public static int numErrores = 0;

        /// <summary>
        /// Each shutdown step sits in its own try so a failure stopping the service does not
        /// prevent clearing the host or exiting.
        /// </summary>
        public static void Cerrar()
        {
            try
            {
                formMain.PararServicio();
            }
            catch { }

            try
            {
                formMain.nancyHost = null;
            }
            catch { }

            Application.ExitThread();
            Application.Exit();
        }

        public static void ReiniciarServicio()
        {
            try
            {
                formMain.PararServicio();
            }
            catch { }

            try
            {
                formMain.IniciaServicioAsync();
            }
            catch { }
        }

        public static bool Fake { get; set; }

        // Creamos el formulario en modo estático,
        // para que no se cree un nuevo formulario al llamar a los métodos.
        [STAThread]
        static void Main(string[] args)
        {
            // If ProcessChecker reports another GloryBridge process, Main returns before any form
            // or service is created.
            if (!ProcessChecker.IsOnlyProcess("GloryBridge"))
                return;

            // The hive must be chosen before anything reads Parametros, so arguments are scanned
            // first; matching is case-insensitive and by substring, so any argument containing
            // reg_current_user counts.
            foreach (string arg in args)
            {
                if (arg.ToLower().Contains("reg_current_user"))
                {
                    ICSSingleton.Instance.Parametros.setUsarCurrentUser(true);
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The error delegate is set before the host starts so service failures reach
            // Error_Provider; the log delegate is only attached once the form exists.
            ICSSingleton.Instance._errorProvider = new ICSSingleton.delegadoErrorProvider(Error_Provider);
            formMain = new FormMain();
            formMain.MostrarIcono();
            formMain.Log("Iniciando aplicación...");

            if (ICSSingleton.Instance.Parametros.getUsarCurrentUser())
                formMain.Log("Leyendo parámetros de HKEY_CURRENT_USER...");

            ICSSingleton.Instance._log = new ICSSingleton.delegadoLog(formMain.Log);

            formMain.Show();

            try
            {
                int cc = 89;
                formMain.Log("Creando servicio en puerto " + cc);

                formMain.nancyHost = new Nancy.Hosting.Self.NancyHost(new Uri[] { new Uri("http://localhost:" + cc) });
                formMain.IniciaServicioAsync();
            }
            catch (Exception ex)
            {
                formMain.Log(ex.ToString());
            }

            // Ejecutamos la aplicación.
            Application.Run();
            // Reached only after the message loop started above has ended, for example through
            // Cerrar.
            Application.Exit();
        }

        /// <summary>
        /// En caso de que haya alguna excepción en la comunicación,
        /// mostrará el provider para saber el mensaje de error.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Error_Provider(object sender, Exception e)
        {
            numErrores++;

            // Socket failures, directly or as the inner exception, go to Log; everything else goes
            // to LogError, with the same banner layout.
            if (e is System.Net.Sockets.SocketException ||
                e.InnerException is System.Net.Sockets.SocketException)
            {
                formMain.Log("***********************************************************************");
                formMain.Log("EXCEPTION:\n" + e.ToString());
                formMain.Log("***********************************************************************");
                formMain.Log("EXCEPTION:\n" + e.Message);
                formMain.Log("***********************************************************************");

                if (e.InnerException != null)
                {
                    formMain.Log("INNER EXCEPTION:\n" + e.InnerException.ToString());
                    formMain.Log("***********************************************************************");
                    formMain.Log("ERROR:\n" + e.InnerException.Message);
                    formMain.Log("***********************************************************************");
                }
            }
            else
            {
                formMain.LogError("***********************************************************************");
                formMain.LogError("EXCEPTION:\n" + e.ToString());
                formMain.LogError("***********************************************************************");
                formMain.LogError("EXCEPTION:\n" + e.Message);
                formMain.LogError("***********************************************************************");

                if (e.InnerException != null)
                {
                    formMain.LogError("INNER EXCEPTION:\n" + e.InnerException.ToString());
                    formMain.LogError("***********************************************************************");
                    formMain.LogError("ERROR:\n" + e.InnerException.Message);
                    formMain.LogError("***********************************************************************");
                }
            }

            // Restart happens only while numErrores is 3 or less and the inner exception is not an
            // I/O or access error, so the fourth error leaves the service stopped.
            formMain.PararServicio();

            if (numErrores > 3)
                return;

            if (e.InnerException is System.IO.IOException)
                return;

            if (e.InnerException is System.UnauthorizedAccessException)
                return;

            formMain.IniciaServicioAsync();
        }
    }
}
