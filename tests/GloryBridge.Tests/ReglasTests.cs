/*
 * Checks smaller rules directly against fixed results. These cover how GloryIntegration groups
 * denominations and names statuses, and how Conexion builds connection strings. They also cover
 * reading and writing the registry through Parametros, the conversion extensions in AccesoDatos,
 * and a second launch of the program exiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FccInterfaceLib;
using GloryBridge.Services.Glory;
using Xunit;

namespace GloryBridge.Tests
{
    public class ReglasTests
    {
        [Fact]
        public void GetDenom_pone_las_monedas_primero_y_deja_fuera_otros_dispositivos()
        {
            // One entry for each of devid 1, 2 and 3, and only the first two count.
            List<Denomination> lista = new List<Denomination> {
                new Denomination { cc = "EUR", fv = 1000, devid = 1, Piece = 2 },
                new Denomination { cc = "EUR", fv = 50, devid = 2, Piece = 3 },
                new Denomination { cc = "EUR", fv = 200, devid = 3, Piece = 4 }
            };
            long total = 0;
            // total is passed by ref and adds face value times pieces: 1000*2 + 50*3 = 2150. The
            // devid 3 entry is left out, or 800 more would be added.
            Dictionary<string, GlorySingleton.Level> niveles = new GloryIntegration().getDenom(lista, ref total);
            // Key "1" comes first and holds the 3 pieces of the devid 2 entry, and key "0"
            // follows.
            Assert.Equal(new[] { "1", "0" }, niveles.Keys.ToArray());
            Assert.Equal(3, niveles["1"].numberOf);
            Assert.Equal(2150, total);
        }

        [Fact]
        public void GetStatusString_fuera_de_la_tabla_es_desconocido()
        {
            GloryIntegration glory = new GloryIntegration();
            Assert.Equal("IDLE", glory.GetStatusString(1));
            Assert.Equal("AUTORECOVERY", glory.GetStatusString(30));
            // 1 and 30 are the ends of the table, and 31 falls just past it.
            Assert.Equal("Unknown", glory.GetStatusString(31));
        }

        [Fact]
        public void GenerarConexion_toma_el_catalogo_de_la_cadena_o_el_indicado()
        {
            Conexion conexion = new Conexion();
            string erp = "Data Source=servidor;Initial Catalog=erp;User Id=otro;Password=otra";
            // User and password from the input are replaced, and the catalog is kept unless a
            // fourth argument names another one.
            Assert.Equal("Data Source=servidor;Initial Catalog=erp;User Id=u;Password=p", conexion.GenerarConexion(erp, "u", "p"));
            Assert.Equal("Data Source=servidor;Initial Catalog=tpv;User Id=u;Password=p", conexion.GenerarConexion(erp, "u", "p", "tpv"));
            // Server and Database, even with a space after the semicolon, come out as Data Source
            // and Initial Catalog.
            Assert.Equal("Data Source=servidor;Initial Catalog=erp;User Id=u;Password=p", conexion.GenerarConexion("Server=servidor; Database=erp", "u", "p"));
        }

        [Fact]
        public void Parametros_lee_y_escribe_en_cada_rama_del_registro()
        {
            const string clave = @"SOFTWARE\ICS\GloryBridgeTests";
            Parametros parametros = new Parametros();
            // true selects the current-user branch of the registry, and false switches to the
            // other branch.
            parametros.setUsarCurrentUser(true);
            parametros.SetValor("Puerto", "8080", clave, true);
            Assert.Equal(8080, parametros.getValorInt("Puerto", clave));
            // A value that is not numeric reads back as "0".
            parametros.SetValor("Puerto", "abc", clave, true);
            Assert.Equal("0", parametros.GetValor("Puerto", clave));
            // A value that is missing reads back as an empty string.
            Assert.Equal("", parametros.GetValor("NoExiste", clave));
            parametros.setUsarCurrentUser(false);
            // The key was only written under the current user, so the other branch gives 0.
            Assert.Equal(0, parametros.getValorInt("Puerto", clave));
        }

        [Fact]
        public void Conversores_de_AccesoDatos()
        {
            Assert.Equal(1234, 1234.0.ToInt());
            // 2.6m rounds to 3 rather than truncating to 2.
            Assert.Equal(3, 2.6m.ToInt());
            Assert.Equal(7, AccesoDatos.ToInt(null, 7));
            Assert.Equal(5, "x".ToInt(5));
            // With true the decimals are dropped, so "12,99" gives 12.
            Assert.Equal(12m, "12,99".ToNumber(true));
            Assert.Equal(-3m, "-3".ToNumber());
            // The dot groups thousands and the comma marks decimals, while in "EUR -1.5" the text
            // prefix is skipped and the dot is the decimal mark.
            Assert.Equal(1234.5m, "1.234,5".ToNumber());
            Assert.Equal(-1.5m, "EUR -1.5".ToNumber());
            Assert.Equal("1234.50", 1234.5m.ToStringNumber());
            Assert.Equal(2, new System.Collections.Hashtable { { "a", 2 } }.ToDictionary<object>()["a"]);
            Assert.Equal(4m, "nada".ToDecimal(4m));
            Assert.True("Verdadero".ToBoolean());
            Assert.False("falso".ToBoolean(true));
        }

        /// <summary>
        /// This test host has GloryBridge.exe loaded, so it counts as the copy already running.
        /// </summary>
        [Fact]
        public void Una_segunda_copia_del_programa_sale_al_momento()
        {
            // The program starts under mono with the reg_current_user argument.
            Process copia = Process.Start("mono", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GloryBridge.exe") + "\" reg_current_user");
            // Waits up to 10 s, and kills the copy if it is still running so no process is left
            // behind.
            if (!copia.WaitForExit(10000))
            {
                copia.Kill();
                Assert.Fail("La segunda copia sigue en marcha");
            }
            // Exit code 0 means the second copy stopped on its own.
            Assert.Equal(0, copia.ExitCode);
        }
    }
}
