/*
 * Keeps named settings as values under one registry key, in HKEY_LOCAL_MACHINE unless
 * setUsarCurrentUser(true) selects HKEY_CURRENT_USER. Each get or set opens the key, reads or
 * writes one value and closes it, so nothing is cached between calls.
 */
using Microsoft.Win32;

namespace GloryBridge
{
    public class Parametros
    {
        private const string CLAVE_REGISTRO = @"SOFTWARE\ICS\GloryBridge";
        /// <summary>
        /// Chosen hive for all later calls; Main sets it when an argument contains
        /// reg_current_user.
        /// </summary>
        private bool usar_current_user = false;

        public void SetValor(string parametro, string valor = "", string claveRegistro = CLAVE_REGISTRO, bool es_integer = false)
        {
            RegistryKey clave = null;

            if (this.usar_current_user)
            {
                // OpenSubKey returns null if the key does not exist yet, so it is created then.
                clave = Registry.CurrentUser.OpenSubKey(claveRegistro, true);//previamente creada
                if (clave == null)
                    clave = Registry.CurrentUser.CreateSubKey(claveRegistro);
            }
            else
            {
                clave = Registry.LocalMachine.OpenSubKey(claveRegistro, true);//previamente creada
                if (clave == null)
                    clave = Registry.LocalMachine.CreateSubKey(claveRegistro);
            }

            // With es_integer the text is converted by AccesoDatos.ToInt, passing 0 as its
            // fallback, before storing; otherwise the string is stored as given.
            if (es_integer == true)
                clave.SetValue(parametro, AccesoDatos.ToInt(valor, 0));
            else
                clave.SetValue(parametro, valor);

            clave.Close();
        }

        public string GetValor(string parametro, string claveRegistro = CLAVE_REGISTRO)
        {
            string ret = "";
            RegistryKey clave = null;

            if (this.usar_current_user)
                clave = Registry.CurrentUser.OpenSubKey(claveRegistro);
            else
                clave = Registry.LocalMachine.OpenSubKey(claveRegistro);

            // A missing key or missing value both yield the empty string; any stored type is
            // returned through ToString.
            if (clave != null)
            {
                object obj = clave.GetValue(parametro);
                if (obj != null)
                    ret = obj.ToString();
                clave.Close();
            }

            return ret;
        }

        public int getValorInt(string parametro, string claveRegistro = CLAVE_REGISTRO)
        {
            string valor = GetValor(parametro, claveRegistro);

            // Empty text, from a missing value or key, maps to 0; other text must parse as an int.
            if (valor == "")
                return 0;
            else
                return int.Parse(valor);
        }

        public void setUsarCurrentUser(bool current_user)
        {
            this.usar_current_user = current_user;
        }
        public bool getUsarCurrentUser()
        {
            return this.usar_current_user;
        }

        public string UrlGlory
        {
            get { return GetValor("UrlGlory", CLAVE_REGISTRO); }
            set { SetValor("UrlGlory", value, CLAVE_REGISTRO); }
        }

        public string DestinationIP
        {
            get { return GetValor("DestinationIP", CLAVE_REGISTRO); }
            set { SetValor("DestinationIP", value, CLAVE_REGISTRO); }
        }

        public string AcceptPort
        {
            get { return GetValor("AcceptPort", CLAVE_REGISTRO); }
            set { SetValor("AcceptPort", value, CLAVE_REGISTRO, true); }
        }
    }
}
