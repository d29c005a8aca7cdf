using System;

namespace GloryBridge
{
    /// <summary>
    /// Holds what the whole process shares: the parameters, and the error and log handlers that
    /// Program sets.
    /// </summary>
    public class ICSSingleton
    {
        private static ICSSingleton _instance = null;

        public delegate void delegadoErrorProvider(object sender, Exception e);
        public delegate void delegadoLog(string mensaje);

        public delegadoErrorProvider _errorProvider;
        public delegadoLog _log;

        public Parametros Parametros { get; } = new Parametros();

        public static ICSSingleton Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ICSSingleton();
                }
                return _instance;
            }
        }

        public void Log(string mensaje)
        {
            if (_log != null)
                _log(mensaje);
        }
    }
}
