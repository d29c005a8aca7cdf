/*
 * Forwards each logged message to the shared main form's Log.
 */
namespace GloryBridge
{
    public class LoggerFomulario : ILogger
    {
        public void Log(string mensaje)
        {
            Program.formMain.Log(mensaje);
        }
    }
}
