/*
 * Static extension helpers that turn loosely typed values into dates, numbers, booleans and
 * dictionaries, format dates as SQL literals, and call static FindAll, Find or TryFind members on
 * a type through reflection. The conversion methods share one pattern: a null input returns the
 * caller's default, a value already of the target type is returned directly, and anything else is
 * parsed from its ToString text, falling back to the default when parsing fails. Parsing follows
 * the current culture, and ToStringNumber builds on ToNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;

using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Dynamic;
using System.Windows.Forms;

namespace GloryBridge
{
    public static class AccesoDatos
    {
        static private Dictionary<string, OdbcConnection> connections = new Dictionary<string, OdbcConnection>();


        public static string Traduce(this string texto)
        {
            return texto;
        }

        /// <summary>
        /// Passes the text through UTF-8, so it reaches the terminal as it is.
        /// </summary>
        public static string ToUtf8(this string texto)
        {
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(texto));
        }

        /// <summary>
        /// Builds the format as yyyy, MM and dd joined by the separator, then wraps the result in
        /// single quotes unless told not to. A separator of "/" is read by DateTime.ToString as the
        /// culture's date separator, not as a literal slash.
        /// </summary>
        public static string ToStringDateSQLFormat(this DateTime fecha, bool entreComillasSimples = true, string separador = "-")
        {
            string formato = "yyyy" + separador + "MM" + separador + "dd";
            string resultado = fecha.ToString(formato);
            if (entreComillasSimples)
                resultado = "'" + resultado + "'";
            return resultado;
        }

        /// <summary>
        /// The ':' in the format is the culture's time separator, so a culture with another time
        /// separator changes the output.
        /// </summary>
        public static string ToStringHourSQLFormat(this DateTime fecha, bool entreComillasSimples = true)
        {
            string formato = "HH:mm:ss";
            string resultado = fecha.ToString(formato);
            if (entreComillasSimples)
                resultado = "'" + resultado + "'";
            return resultado;
        }

        /// <summary>
        /// Reflection reads the public properties of T, not of the runtime type of obj, so T must
        /// be obj's type or one of its base types.
        /// </summary>
        public static Dictionary<string, object> ToDictionary<T>(this object obj)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // A Dictionary<string, object> comes back as is; any other IDictionary is copied entry
            // by entry, with its keys as text.
            if (obj is IDictionary)
            {
                // This returns the caller's own instance, not a copy, so later changes to the
                // result also change the source. For other dictionaries, two keys with the same
                // ToString text make Add throw.
                if (obj is Dictionary<string, object>)
                    return obj as Dictionary<string, object>;
                foreach (DictionaryEntry item in (IDictionary)obj)
                {
                    dict.Add(item.Key.ToString(), item.Value);
                }
            }
            else if (obj is ExpandoObject)
            {
                ExpandoObject expando = obj as ExpandoObject;
                foreach (KeyValuePair<string, object> item in expando)
                {
                    dict.Add(item.Key, item.Value);
                }
            }
            else
            {
                Type type = typeof(T);
                foreach (PropertyInfo prp in type.GetProperties())
                {
                    object value = prp.GetValue(obj, null);
                    dict.Add(prp.Name, value);
                }
            }
            return dict;
        }

        /// <summary>
        /// A boxed DateTime is returned as is. Any other value is parsed from its text in the
        /// current culture, and text that does not parse gives valorPorDefecto.
        /// </summary>
        public static DateTime ToDateTime(this object obj, DateTime valorPorDefecto = default(DateTime))
        {
            if (obj == null)
                return valorPorDefecto;
            DateTime? nullableDate = obj as DateTime?;
            if (nullableDate != null)
                return nullableDate.GetValueOrDefault();
            DateTime resultado;
            if (!(DateTime.TryParse(obj.ToString(), out resultado)))
                resultado = valorPorDefecto;
            return resultado;
        }

        /// <summary>
        /// Floating values are rounded and formatted without group separators before parsing, so
        /// 2.6 becomes "3" and 1234.0 becomes "1234".
        /// </summary>
        public static int ToInt(this object obj, int valorPorDefecto = 0)
        {
            if (obj == null)
                return valorPorDefecto;

            int resultado;
            string numero = obj.ToString();
            if (obj is decimal)
                numero = ((decimal)obj).ToString("F0");
            if (obj is double)
                numero = ((double)obj).ToString("F0");
            if (obj is float)
                numero = ((float)obj).ToString("F0");

            // Text outside the int range, or with a fractional part such as "12.5", fails to parse
            // and gives valorPorDefecto.
            if (!(int.TryParse(numero, out resultado)))
                resultado = valorPorDefecto;
            return resultado;
        }

        public static decimal ToDecimal(this object obj, decimal valorPorDefecto = 0)
        {
            if (obj == null)
                return valorPorDefecto;
            // Only a boxed decimal takes this shortcut. Other numeric types, such as double, are
            // turned into text and parsed again in the current culture.
            decimal? nullableDecimal = obj as decimal?;
            if (nullableDecimal != null)
                return nullableDecimal.GetValueOrDefault();
            decimal resultado;
            if (!(decimal.TryParse(obj.ToString(), out resultado)))
                resultado = valorPorDefecto;

            return resultado;
        }

        public static float ToFloat(this object obj, float valorPorDefecto = 0)
        {
            if (obj == null)
                return valorPorDefecto;
            // A boxed double is not a float?, so it is parsed from its text instead of being
            // returned directly.
            float? nullableFloat = obj as float?;
            if (nullableFloat != null)
                return nullableFloat.GetValueOrDefault();
            float resultado;
            if (!(float.TryParse(obj.ToString(), out resultado)))
                resultado = valorPorDefecto;
            return resultado;
        }

        /// <summary>
        /// The result always uses '.' as the decimal separator and no group separator, whatever the
        /// culture, so 1234.5 gives "1234.50".
        /// </summary>
        public static string ToStringNumber(this object obj, string format = "N2")
        {
            // Calling this on null throws on ToString. Text with no digits goes through ToNumber
            // as 0 and comes out as "0.00". The ',' group separators that N2 adds in the invariant
            // culture are then removed.
            string numero = obj.ToString();
            return ToNumber(numero).ToString(format, CultureInfo.InvariantCulture).Replace(",", "");
        }

        /// <summary>
        /// Keeps only digits, the last separator and a minus before the first digit, so "EUR -1.5"
        /// parses to -1.5. The last ',' or '.' becomes the culture's currency decimal separator and
        /// earlier ones group thousands and are dropped, so "1.234,5" gives 1234.5.
        /// </summary>
        public static decimal ToNumber(this string str, bool entero = false)
        {
            // Null returns zero. An empty string, or a string with no digits, leaves the built
            // text empty or holding only a separator, so TryParse fails and the result is 0.
            if(str == null)
                return decimal.Zero;

            decimal resultado;
            string numero = "";
            foreach (var caracter in str)
            {
                if (caracter == '0' || caracter == '1' || caracter == '2' || caracter == '3' || caracter == '4'
                 || caracter == '5' || caracter == '6' || caracter == '7' || caracter == '8' || caracter == '9')
                {
                    numero += caracter.ToString();
                }
                else if (caracter == ',' || caracter == '.')
                {
                    // With entero set, the first ',' or '.' ends the scan, so "12,75" gives 12 and
                    // "1.234" gives 1.
                    if (entero)
                        break;
                    // Earlier separators are removed before this one is appended, so the built
                    // text keeps only the last separator.
                    numero = numero.Replace(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator, "");
                    numero += NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
                }
            }
            if (str.Length > 0)
            {
                int primerDigito = str.IndexOfAny("0123456789".ToCharArray());
                // The search runs backwards from the character before the first digit, so a '-'
                // anywhere before it counts, even with spaces between: "- 5" gives -5, while "5-"
                // stays positive.
                if (primerDigito > 0 && str.LastIndexOf('-', primerDigito - 1) >= 0)
                {
                    numero = "-" + numero;
                }
            }

            // Parsing uses the current culture, so the separator appended above is read as its
            // decimal point.
            if (!(decimal.TryParse(numero, out resultado)))
                resultado = 0;
            return resultado;
        }

        public static bool ToBoolean(this object obj, bool valorPorDefecto = false)
        {
            if (obj == null)
                return valorPorDefecto;

            // The Spanish and English words are compared in lower case, so "VERDADERO" and "False"
            // are matched.
            if (obj.ToString().ToLower() == "verdadero" || obj.ToString().ToLower() == "true")
                return true;
            else if (obj.ToString().ToLower() == "falso" || obj.ToString().ToLower() == "false")
                return false;

            bool resultado;
            // bool.TryParse also accepts "true" or "false" with surrounding white space. Any other
            // text, such as "1", gives valorPorDefecto.
            if (!(bool.TryParse(obj.ToString(), out resultado)))
                resultado = valorPorDefecto;

            return resultado;
        }

        public static TYPE[] FindAll<TYPE>()
        {
            Type tipo = typeof(TYPE);
            // Invokes a public static method named FindAll with no arguments, on TYPE or inherited
            // from a base type through FlattenHierarchy. The result must be castable to TYPE[].
            TYPE[] datos = (TYPE[])tipo.InvokeMember("FindAll", BindingFlags.InvokeMethod |
            BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, tipo, new object[0]);
            return datos;
        }

        /// <summary>
        /// Passes id as the single argument, and the binder picks a public static Find overload
        /// that accepts it. Exceptions thrown inside the target come back wrapped in
        /// TargetInvocationException.
        /// </summary>
        public static TYPE Find<TYPE>(object id)
        {
            Type tipo = typeof(TYPE);
            List<object> parametros = new List<object>();
            parametros.Add(id);
            TYPE datos = (TYPE)tipo.InvokeMember("Find", BindingFlags.InvokeMethod |
            BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, tipo, parametros.ToArray());
            return datos;
        }

        /// <summary>
        /// Works like Find but invokes the method named TryFind.
        /// </summary>
        public static TYPE TryFind<TYPE>(object id)
        {
            Type tipo = typeof(TYPE);
            List<object> parametros = new List<object>();
            parametros.Add(id);
            TYPE datos = (TYPE)tipo.InvokeMember("TryFind", BindingFlags.InvokeMethod |
            BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, tipo, parametros.ToArray());
            return datos;
        }
    }
}
