/*
 * Keeps one process-wide GlorySingleton that owns a GloryIntegration and carries out the
 * operations the HTTP routes call. inicializaGlory creates the integration when it is needed and
 * connects it while it is not yet initialized. When Program.Fake is set, it reports success
 * without connecting. Access to the drawer is a lock recorded in the integration's _status: claim
 * stores the TPV id and time, unclaim clears them, and an id of 0 means free. amountDue ties these
 * together. It claims, runs the payment, and unclaims when the payment succeeds or an exception
 * occurs.
 */
using FccInterfaceLib;
using Newtonsoft.Json;
using Nancy;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Media;
using System.Runtime.CompilerServices;

namespace GloryBridge.Services.Glory
{
    public class GlorySingleton
    {
        /// <summary>
        /// Created on first access through Instance and replaceable through its setter.
        /// </summary>
        private static GlorySingleton _instance = null;

        /// <summary>
        /// Common response body for the routes: ok and mensajeError report success or failure, and
        /// status may carry drawer state.
        /// </summary>
        public class Resultado
        {
            public Status status;
            //Propiedades estándar
            public bool ok { get; set; }
            public string mensajeError { get; set; }
            public int returnValue { get; set; }
            //Propiedades específicas del callBE para procesar el amountdue
            public decimal importeNecesarioCompletarOperacion { get; set; }
            public decimal importeIntroducido { get; set; }
            public decimal importeCambio { get; set; }
            //Propiedades de seguridad para controlar el acceso a la máquina de Glory
            public string user_message { get; set; }
            public int idTPVTicket { get; set; }
            public int idTicket { get; set; }
            public Exception exception {get; set;}
        }

        /// <summary>
        /// Drawer state, also held by GloryIntegration as _status. idTPVClaimed and
        /// dateTimeTPVClaimed hold the lock that claim writes and unclaim clears, with 0 meaning no
        /// holder.
        /// </summary>
        public class Status
        {
            public Status()
            {
                // Starts as an empty dictionary, so readers see no null before getStatus replaces
                // it.
                levels = new Dictionary<string, Level>();
            }

            //Propiedades de seguridad para controlar el acceso a la máquina de Glory
            public int idTPVClaimed { get; set; }

            public decimal importe { get; set; }
            /// <summary>
            /// Total value of the drawer, set by getStatus from a cent total divided by 100.
            /// </summary>
            public decimal importeTotalCajon { get; set; }
            /// <summary>
            /// Written by claim in d/M/yyyy H:mm:ss form, i.e. without padding day, month and hour,
            /// and emptied by unclaim.
            /// </summary>
            public string dateTimeTPVClaimed { get; set; }

            //Propiedades estándar
            public Int16 status { get; set; }
            public Int16 mode { get; set; }
            public Dictionary<string, Level> levels { get; set; }

            /// <summary>
            /// 0 means the machine reported success; statusGlory derives ok from it.
            /// </summary>
            public int resultId { get; set; }
            public string resultName { get; set; }

            /// <summary>
            /// Raw machine data, removed by cleanResponseData and cleanStatusData before the
            /// response leaves the bridge.
            /// </summary>
            public string responseJson { get; set; }
            public BaseResponse machineResponse { get; set; }

            public CashList Cash { get; set; }
        }

        public class Level
        {
            public Int16 warningType { get; set; }
            public int denomination { get; set; }
            public int numberOf { get; set; }
            public string typeString { get; set; }
            public string denominationString { get; set; }
            public string warningMessage { get; set; }
            public string extInfo { get; set; }
        }

        public FccInterfaceLib.FccOperator fccOperator;
        private int seqNumber;
        private Resultado resultado { get; set; }

        /// <summary>
        /// Created on first use by inicializaGlory or statusGlory. It holds the machine connection
        /// and the shared _status.
        /// </summary>
        public GloryIntegration gloryInt = null;

        public GlorySingleton()
        {
            resultado = new Resultado();
        }

        //Devuelve una lista de las denominaciones y el cajón activado, la cantidad de moneda y si está llena o vacía

        public Status getStatus(ICSRequest.Parametros parametros) {

            // Builds the drawer report in three steps: initialize, read the fresh machine status,
            // then compute levels and the total. The last step uses the first cash list in the
            // integration's stored _status, not the fresh status.
            inicializaGlory(parametros.nombreTPV, parametros.nombreCamarero);
            
            Status status = gloryInt._status;
            Resultado res = statusGlory();
            Int64 amountTotalCajon = 0;
            // getDenom returns the per-denomination levels and adds up the drawer value in cents
            // through amountTotalCajon.
            res.status.levels = gloryInt.getDenom(status.Cash[0].Denomination, ref amountTotalCajon);

            // Converts cents to currency units, e.g. 12345 becomes 123.45. Convert.ToInt32 throws
            // OverflowException if the total exceeds Int32.MaxValue cents.
            res.status.importeTotalCajon = Convert.ToInt32(amountTotalCajon) / 100m;
            ICSSingleton.Instance.Log("Importe Total en cajón (getStatus): " + gloryInt.convertAmountFromGlory(amountTotalCajon) + " €");

            return res.status;

        }

        /// <summary>
        /// Creates the single instance on first access and returns that same instance after that.
        /// </summary>
        public static GlorySingleton Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GlorySingleton();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public Dictionary<string, Level> getLevels(CashList Cash, int ManualDeposit = 0)
        {
            Dictionary<string, Level> respuesta = new Dictionary<string, Level>();

            //Los niveles se actualizan al inicio y tras cada operación (en CallBE hay que llamar a UpdateInventory para que se actualice el inventario
            //antes de llamar al la función
            gloryInt.UpdateInventory();

            return respuesta;

        }

        /**
     * Inicializa la comunicación con el Glory y devuelve si la comunicación se ha establecido correctamente
     */

        public Resultado inicializaGlory(string nombreTPV = "", string nombreCamarero = "")
        {

            // res keeps an empty Status unless initGlory runs, so an already initialized
            // connection returns ok with an empty status.
            Resultado res = new Resultado();
            res.status = new Status();
            if (gloryInt == null)
            {
                ICSSingleton.Instance.Log("Glory: inicializaGlory. Create GloryIntegration");
                gloryInt = new GloryIntegration();
            }
            
            //Conectamos con el Glory para detectar la denominación de monedas y billetes de cada cajón
            if (!gloryInt.appInitialized)
            {

                string mensajeError = "";

                // In fake mode the machine is never contacted and the call reports success.
                if (Program.Fake)
                {
                    ICSSingleton.Instance.Log("Glory: salimos de inicializaGlory Fake");
                    return new Resultado() { mensajeError = mensajeError, ok = true };
                }

                try {
                    ICSSingleton.Instance.Log("Glory: inicializaGlory. initGlory");
                    // Failures in initGlory or the drawer read are caught and returned as ok false
                    // with the message, not rethrown, so callers must check ok.
                    res = gloryInt.initGlory();                    
                    getImporteCajonActualizado();                    
                    ICSSingleton.Instance.Log("Glory: initGlory OK");
                } catch (Exception question) {
                    
                    ICSSingleton.Instance.Log("Error al inicializar la conexión con Glory: " + question.Message);
                    
                    return new Resultado() { mensajeError = question.Message.ToUtf8(), ok = false };
                }
            }
            return new Resultado() { mensajeError = "Conexión con Glory OK".ToUtf8(), ok = true, status = res.status };
        }

        private void getImporteCajonActualizado() {

            //Actualizamos el importe total que había en el cajón al inicializar
            CashList cash = gloryInt.getContenidoCajon();

        }

        /// <summary>
        /// Runs one payment for the request's TPV while holding the drawer lock. A failed setup
        /// becomes an exception, so the route reports it as 406.
        /// </summary>
        public Resultado amountDue(ICSRequest.Parametros _request)
        {
            ICSSingleton.Instance.Log("Glory: amountDueGlory");

            Resultado inicio = inicializaGlory();
            if (!inicio.ok)
                throw new Exception(inicio.mensajeError);
            string mensajeError = "";

            if (Program.Fake)
            {
                ICSSingleton.Instance.Log("Glory: salimos de amountDueGlory Fake");
                return new Resultado() { mensajeError = mensajeError, ok = true };
            }

            try
            {
                claim(_request.idTPV);
                Resultado res = gloryInt.amountGlory(_request);

                // If the payment result is not ok, the lock stays with this TPV until it calls
                // unclaim.
                if (res.ok)
                {
                    unclaim(_request.idTPV);
                }
                ICSSingleton.Instance.Log("Glory: amountDue. Importe introducido: " + res.importeIntroducido.ToString());
                return res;

            }
            catch (Exception e)
            {
                // Releases the lock before rethrowing. If claim failed because another TPV holds
                // the drawer, this unclaim throws as well and its message replaces the original
                // one.
                unclaim(_request.idTPV);
                if (fccOperator != null)
                {
                    fccOperator = null;
                }
                throw e;
            }
        }

        /**
         * Indica quién está usando el glory en cada momento, ese TPV únicamente podrá acceder al glory hasta que se desbloquée con unclaim
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Resultado claim(int idTPV)
        {
            // Synchronized locks on this instance, so two claims cannot both see the drawer free
            // and both take it.
            Resultado res = new Resultado();

            if (idTPV == 0)
                throw new Exception("Es obligatorio indicar el código del TPV que va a bloquear el cajón");

            // A second claim by the TPV that already holds the lock succeeds and keeps the
            // recorded time.
            if (gloryInt._status.idTPVClaimed == idTPV)
            {
                res.user_message = "El TPV " + idTPV + " ya tiene bloqueado el cajón";
                res.ok = true;
                return res;
            }

            string error = "El cajón está bloqueado por el TPV " + gloryInt._status.idTPVClaimed + " desde " + gloryInt._status.dateTimeTPVClaimed;

            // idTPVClaimed 0 means free; any id other than the caller's means another TPV holds
            // the lock.
            if (gloryInt._status.idTPVClaimed != 0 && gloryInt._status.idTPVClaimed != idTPV)
            { //Existe ya un bloqueo de otro TPV
                ICSSingleton.Instance.Log(error);
                throw new Exception(error);
            }

            ICSSingleton.Instance.Log("Bloqueamos el Glory con para el TPV " + idTPV);
            gloryInt._status.idTPVClaimed = idTPV;            
            gloryInt._status.dateTimeTPVClaimed = DateTime.Now.ToString("d/M/yyyy H:mm:ss");
            ICSSingleton.Instance.Log("Glory bloqueado para el TPV " + idTPV);            

            res.user_message = "El TPV " + idTPV + " ha bloqueado el cajón";
            res.ok = true;
            // The returned status is the integration's live _status object, not a copy.
            res.status = gloryInt._status;
            return res;
        }

        /**
         * Desbloquea el TPV para las peticiones de cobros de ese TPV
         */
        public Resultado unclaim(int idTPV)
        {

            // Unlike claim, this method is not synchronized. It rejects id 0 and refuses while
            // another TPV holds the lock; releasing a drawer that is already free is allowed.
            if (idTPV == 0)
                throw new Exception("Es obligatorio indicar el código del TPV que va a desbloquear el cajón");

            if (gloryInt._status.idTPVClaimed != 0 && gloryInt._status.idTPVClaimed != idTPV)
            {                
                throw new Exception("El cajón está bloqueado por otro TPV (" + gloryInt._status.idTPVClaimed + ") desde " + gloryInt._status.dateTimeTPVClaimed);
            }
            string mensaje = "";

            if (gloryInt._status.idTPVClaimed != 0)
            {
                ICSSingleton.Instance.Log("Desbloqueamos el Glory del TPV " + idTPV);
                gloryInt._status.idTPVClaimed = 0;
                gloryInt._status.dateTimeTPVClaimed = "";              
                ICSSingleton.Instance.Log("Glory desbloqueado del TPV " + idTPV);
                mensaje = "El TPV " + idTPV + " ha desbloqueado el cajón";
            }
            else
            {
                mensaje = "El cajón ya está desbloqueado previamente";
            }

            // Runs whether or not a lock was held. It cancels any pending payment and resets the
            // ticket ids on the last payment result.
            gloryInt.cancelAmountDue();

            if (gloryInt.paymentResult != null)
            {
                gloryInt.paymentResult.idTPVTicket = 0;
                gloryInt.paymentResult.idTicket = 0;
            }

            // ok is left false and status null; the /unclaim route sets ok itself.
            return new Resultado() { user_message = mensaje };

        }

        /// <summary>
        /// Queries the machine state and reports ok only when resultId is 0. It creates the
        /// integration if needed but does not initialize it.
        /// </summary>
        public Resultado statusGlory() {

            Resultado res = new Resultado() { ok = false, mensajeError = "El estado del cajón no es válido" };

            if (gloryInt == null)
            {                
                gloryInt = new GloryIntegration();
            }

            Status status = gloryInt.statusGlory();
            bool ok = false;

            if (status.resultId == 0)
            {
                ok = true;
            }

            res = new Resultado() { ok = ok, status = status };

            return res;
        }

        /// <summary>
        /// Cancels a running change operation when an integration exists, and reports success in
        /// every case.
        /// </summary>
        public Resultado stopGlory()
        {                        
            ICSSingleton.Instance.Log("Glory: stopGlory");

            if (gloryInt != null)
            {
                gloryInt.CancelChangeOperation();
            }
            return new Resultado() { mensajeError = "Conexión con Glory detenida correctamente".ToUtf8(), ok = true };
        }

        /// <summary>
        /// Returns readable text instead of throwing: the setup message prefixed with "Resultado:
        /// ", a success text when that message is empty, or the exception message.
        /// </summary>
        public string TestGlory()
        {
            try
            {                
                Resultado res = inicializaGlory();
                string resultado = res.mensajeError;
                if (resultado == "")
                {
                    resultado = "Conexión con Glory correcta";
                }
                
                return "Resultado: " + resultado;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }        
        
    }
}
