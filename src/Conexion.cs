/*
 * Keeps one SqlConnection that every caller shares, reached through a lazily created Conexion
 * instance. It also builds SQL Server connection strings from another connection string plus
 * credentials, and fills DataTables from SQL text. AbrirConexion must run before Buscar, because
 * Buscar uses that shared connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace GloryBridge
{
    class Conexion
    {
        static object syncRoot = new Object();
        static Conexion conexion = null;
        static SqlConnection sqlConexion = null;

        /// <summary>
        /// Creates the instance on first access. The SqlConnection itself is static, so every
        /// instance works on the same connection.
        /// </summary>
        public static Conexion ConexionSql
        {
            get
            {
                if (conexion == null)
                {
                    lock (syncRoot)
                    {
                        conexion = new Conexion();
                    }
                }
                return conexion;
            }
        }

        public void AbrirConexion(string conexionoldb)
        {
            if (sqlConexion == null)
                sqlConexion = new SqlConnection();
            // ConnectionString can only be changed while the connection is closed. Closing first
            // lets a second call switch databases, and Close on a connection that is already
            // closed does nothing.
            sqlConexion.Close();
            sqlConexion.ConnectionString = conexionoldb;
            sqlConexion.Open();
        }

        public void CerrarConexion()
        {
            if (sqlConexion!=null)
                sqlConexion.Close();
        }

        /// <summary>
        /// Keeps only the server and database keys from conexionErp. Keys are trimmed and matched
        /// without regard to case, while values are kept untrimmed and cut at their first '='. The
        /// first database key wins unless BaseDeDatos is given, while a later server key replaces
        /// an earlier one. For example, "Server=srv;Database=db" with user u gives "Data
        /// Source=srv;Initial Catalog=db;User Id=u;Password=…".
        /// </summary>
        public string GenerarConexion(string conexionErp, string usuario, string password, string BaseDeDatos = "")
        {
            string userId = usuario;
            string server = "";
            string PASS = password;
            string conectString = "Data Source={0};Initial Catalog={1};User Id={2};Password={3}";
            string[] parts = conexionErp.Split(new char[] { ';' });
            foreach (string part in parts)
            {
                string[] subpart = part.Split(new char[] { '=' });
                string clave = subpart[0].Trim().ToUpper();
                if (clave == "INITIAL CATALOG" || clave == "DATABASE")
                {
                    if (BaseDeDatos == "")
                    {
                        BaseDeDatos = subpart[1];
                    }
                }
                else if (clave == "DATA SOURCE" || clave == "SERVER")
                    server = subpart[1];
            }
            return string.Format(conectString, server, BaseDeDatos, userId, PASS);
        }

        public DataTable Buscar(string sql)
        {
            DataTable dt = new DataTable();
            // If the shared connection is closed, Fill opens it for the query and closes it
            // afterwards. If it is open, Fill leaves it open.
            using (SqlDataAdapter scacc2 = new SqlDataAdapter(sql, sqlConexion))
            {
                scacc2.Fill(dt);
            }
            return dt;
        }
    }
}
