/*
 * Drives a cash-handling machine through an FccOperator. initGlory or statusGlory create the
 * operator, open the local event listener, register it with the machine, and then read status and
 * inventory into the shared _status object. amountGlory starts a charge on a background task and
 * returns paymentResult at once. Callers poll it with the same ticket ids while a one-second loop
 * refreshes the amount inserted so far. When the charge returns,
 * ChangeOperationCompletedEventHandler works out the inserted, change and remaining amounts. It
 * throws on any non-success result, and the task records that for the next poll. The operator must
 * exist before charging, cancelling or querying.
 */
using System;
using FccInterfaceLib;
using Nancy;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GloryBridge.Services.Glory
{
    /// <summary>
    /// Holds the state of one machine connection and one payment at a time. Fields are read and
    /// written both by request threads and by the background change and refresh tasks.
    /// </summary>
    public class GloryIntegration
    {
        /// <summary>
        /// Created on the first call to initGlory or statusGlory and kept afterwards. GetStatus,
        /// amountGlory, CancelChangeOperation and the refresh loop use it without a null check, so
        /// one of those two initialisers must run first.
        /// </summary>
        public FccOperator fccOperator;
        /// <summary>
        /// Formatted into the tail of every sequence number by GetSequenceNumber.
        /// </summary>
        private int seqNumber;
        /// <summary>
        /// Set back to 0 only after a successful change, together with currencyManualDetailList.
        /// </summary>
        private long currentManualAmount;
        
        /// <summary>
        /// Assigned by initGlory and read when GetStatusCompletedEventHandler logs a "Service Not
        /// Found" status error.
        /// </summary>
        public Parametros param;

        /// <summary>
        /// Holds the last response given to getStatusName or to GetStatusCompletedEventHandler,
        /// whichever wrote last.
        /// </summary>
        public BaseResponse response { get; set; }

        public StatusResponse responseCash { get; set; }

        public GlorySingleton enlace { get; set; }

        /// <summary>
        /// Becomes true only after initGlory has created the operator and its status query has
        /// finished.
        /// </summary>
        public bool appInitialized = false;

        public GlorySingleton.Resultado resultado = new GlorySingleton.Resultado();

        /// <summary>
        /// Shared status snapshot: levels, Cash, resultId/resultName, responseJson, machineResponse
        /// and importe. paymentResult.status is pointed at this same object, so writes through
        /// either name are seen by both.
        /// </summary>
        public GlorySingleton.Status _status = new GlorySingleton.Status();

        /// <summary>
        /// Cleared, with currentManualAmount, only when a change operation succeeds.
        /// </summary>
        private ArrayList currencyManualDetailList = new ArrayList();

        /// <summary>
        /// Set by CancelChangeOperation and reset by amountGlory before each new charge. The change
        /// task reads it right after Change returns and skips all result handling when it is true.
        /// </summary>
        bool previouslyCancelled = false;

        /// <summary>
        /// Task running the current charge. amountGlory waits on it before resetting
        /// previouslyCancelled, so a new charge never clears the flag an older task still has to
        /// read.
        /// </summary>
        Task<ChangeResponse> changeResponse = null;

        /// <summary>
        /// True from the start of a charge until the task ends or cancelAmountDue runs. While it is
        /// true, amountGlory only returns the live paymentResult, and the refresh loop keeps
        /// polling.
        /// </summary>
        bool gloryIsMakingPayment = false;
        /// <summary>
        /// The one result object handed to callers. The change task and the refresh loop mutate it
        /// in place, so each poll through amountGlory sees the latest inserted amount and outcome.
        /// </summary>
        public GlorySingleton.Resultado paymentResult = null;

        public GloryIntegration()
        {
            if (_status == null)
            {
                _status = new GlorySingleton.Status();
                _status.idTPVClaimed = 0;
                _status.dateTimeTPVClaimed = "";
            }
            if (resultado == null)
            {
                resultado = new GlorySingleton.Resultado();
            }
        }


        /// <summary>
        /// Reads connection settings from ICSSingleton and creates the operator once, with both
        /// timeouts at 170000. It starts listening on AcceptPort and registers DestinationIP and
        /// that port with the machine, then blocks on GetStatus. Later calls skip the setup and
        /// only refresh status.
        /// </summary>
        public GlorySingleton.Resultado initGlory()
        {
            Parametros conexion = ICSSingleton.Instance.Parametros;
            this.param = conexion;
            if (fccOperator == null)
            {
                var urlGlory = conexion.UrlGlory;
                // Only an empty string is rejected here; the check happens before anything is
                // created or any port is opened.
                if (urlGlory == "")
                {
                    throw new Exception("No se ha configurado el usuario");
                }

                var localHost = conexion.DestinationIP;
                var port = AccesoDatos.ToInt(conexion.AcceptPort, 0);

                fccOperator = new FccOperator(urlGlory);

                // statusGlory uses 600000 and 60000 instead, so whichever initialiser runs first
                // fixes the operator's timeouts for the rest of its life.
                fccOperator.SetChangeTimeout(170000);
                fccOperator.SetTimeout(170000);

                // The listener is started before RegisterEvent, so the port the machine is told
                // about is already open when the registration is sent.
                FccEventControler.Instance.Listen(port);

                var request = new RegisterEventRequest
                {
                    Id = GetId(),
                    SeqNo = GetSequenceNumber(),
                    Url = localHost,
                    Port = port
                };
                fccOperator.RegisterEvent(request);

            }

            // GetStatus is async; reading Result blocks here until it completes, and any failure
            // surfaces wrapped in an AggregateException.
            var machineStatus = GetStatus();

            // Stores the StatusResponse itself; GetStatus has already filled the rest of _status
            // through getStatusName, the status handler and getContenidoCajon.
            this._status.machineResponse = machineStatus.Result;
            this.appInitialized = true;
            return new GlorySingleton.Resultado();
            
        }
        /// <summary>
        /// Same lazy setup as initGlory but with different timeouts, and without storing param or
        /// setting appInitialized. It then blocks on a status query and returns the shared _status
        /// that the query has refreshed.
        /// </summary>
        public GlorySingleton.Status statusGlory()
        {
            Parametros conexion = ICSSingleton.Instance.Parametros;
            if (fccOperator == null)
            {
                var urlGlory = conexion.UrlGlory;
                if (urlGlory == "")
                {
                    throw new Exception("No se ha configurado el usuario");
                }

                var localHost = conexion.DestinationIP;
                var port = AccesoDatos.ToInt(conexion.AcceptPort, 0);

                fccOperator = new FccOperator(urlGlory);

                fccOperator.SetChangeTimeout(600000);
                fccOperator.SetTimeout(60000);

                FccEventControler.Instance.Listen(port);

                var request = new RegisterEventRequest
                {
                    Id = GetId(),
                    SeqNo = GetSequenceNumber(),
                    Url = localHost,
                    Port = port
                };
                fccOperator.RegisterEvent(request);

            }

            // Blocking on GetStatus refreshes _status.resultId, resultName, responseJson, Cash and
            // levels before it is returned below.
            var machineStatus = GetStatus().Result;

            long txtDepositedAmount = 0;

            var denominations = new Dictionary<string, GlorySingleton.Level>();

            return _status;

        }
        /// <summary>
        /// Has three outcomes. During a charge it returns the live paymentResult. After a charge
        /// for the same TPV and ticket ids it returns that finished result, or rethrows its
        /// recorded exception. Otherwise it starts a new charge on a background task and returns
        /// the fresh result object straight away.
        /// </summary>
        public GlorySingleton.Resultado amountGlory(ICSRequest.Parametros _request)
        {
            
            ICSSingleton.Instance.Log("Glory Making Payment: " + this.gloryIsMakingPayment);
            if (this.gloryIsMakingPayment)
            {
                //devolver el estado del importe que falta por completar
                return this.paymentResult;
            }
            else
            {
                if (this.paymentResult != null)
                {
                    // Both ids must match; a poll for any other ticket falls through and starts a
                    // new charge.
                    if(this.paymentResult.idTPVTicket == _request.idTPVTicket && this.paymentResult.idTicket == _request.idTicket)
                    {

                        if(this.paymentResult.exception != null)
                        {
                            // Zeroing the ids makes the next call for this ticket start a fresh
                            // charge instead of rethrowing the same exception again.
                            this.paymentResult.idTicket = 0;
                            this.paymentResult.idTPVTicket = 0;

                            throw this.paymentResult.exception; //reanudar excepción cuando se hace polling del resultado
                        }

                        return this.paymentResult;
                    }
                }
                // Refreshes _status.Cash and levels before the charge; failures are logged inside
                // and give an empty list.
                var currencyDetailList = this.getContenidoCajon();
                // Reset for each payment. CancelChangeOperation sets it, and the task checks it
                // after Change returns to skip result handling for a cancelled charge, so the
                // previous payment's task must end before it is reset.
                if (this.changeResponse != null)
                    this.changeResponse.Wait();
                this.previouslyCancelled = false;
                this.gloryIsMakingPayment = true;
                // Converts euros to cents. Both ToString and double.Parse use the current culture,
                // so they agree on the decimal separator. Convert.ToInt32 rounds to the nearest
                // integer instead of truncating, so 0.29 * 100, which is 28.999999999999996 in
                // double arithmetic, becomes 29 and not 28.
                int importeACobrar = Convert.ToInt32((double.Parse(_request.importe.ToString())) * 100);
                
                // se inicializa el GlorySingleton para que arranque con un nuevo ticket y que el request de polling al resultado no devuelva el resultado anterior por error
                paymentResult = new GlorySingleton.Resultado()
                {
                    ok = false,
                    user_message = ("Iniciando cobro de " + convertAmountFromGlory(importeACobrar)).ToUtf8(),
                    importeIntroducido = 0,
                    idTPVTicket = _request.idTPVTicket,
                    idTicket = _request.idTicket,
                    status = this._status
                };

                // Created unstarted so that changeResponse points at the task before it runs. Its
                // body sends Change, updates levels, hands the response to the completion handler,
                // and leaves the outcome in paymentResult. It returns the raw response in every
                // path.
                this.changeResponse = new Task<ChangeResponse>(() =>
                {

                    ChangeResponse resultChange = null;
                    try
                    {
                        ChangeRequest change = new ChangeRequest
                        {
                            Id = GetId(),
                            SeqNo = GetSequenceNumber(),
                            Amount = importeACobrar
                        };

                        // Change blocks until the machine ends the operation or the operator's
                        // timeout passes, which is why this runs off the caller's thread.
                        resultChange = fccOperator.Change(change);
                        long totalInsertedManually = 0;
                        // Sums fv * Piece of the coin and note entries of the first cash list; for
                        // example 2 pieces of fv 500 give 1000.
                        _status.levels = getDenom(resultChange.Cash[0].Denomination, ref totalInsertedManually);
                        _status.importe = totalInsertedManually;

                        ICSSingleton.Instance.Log("Respuesta ChangeAsync: " + resultChange.ToString());

                        string representStatus = "";
                        representStatus = getStatusName(resultChange);

                        // A cancel issued while Change was blocking, for example through
                        // cancelAmountDue, leaves paymentResult exactly as it was and ends the
                        // task here.
                        if (this.previouslyCancelled)
                        {
                            return resultChange;
                        }
                        // The handler throws for every result other than 0. Only result 10 with no
                        // recorded exception gets special handling below; any other exception is
                        // absorbed here and the flow goes on to the ok check.
                        try
                        {
                            ChangeOperationCompletedEventHandler(resultChange);
                            //avisar que se ha completado el pago
                            paymentResult.status.importe = paymentResult.importeIntroducido;
                        }
                        catch (Exception ex)
                        {
                            //La máquina no tiene cambio, por tanto se devolverá el efectivo al cliente.
                            if (paymentResult.returnValue == 10)
                            {
                                if (paymentResult.exception == null) //si ya hay una excepción el proceso se da por terminado
                                {
                                    // Sends a negative change for the inserted amount. If that
                                    // throws, the next line is skipped and the outer catch records
                                    // the new exception instead.
                                    returnCashToCustomer();
                                    paymentResult.exception = ex; // ahora la excepción indica que hay que mostrar el error
                                    // Rethrows the original exception to the outer catch, which
                                    // clears the busy flag and stores the same object again in
                                    // paymentResult.exception.
                                    throw;
                                }
                            }
                        }

                        // Reached with ok false when the handler threw and the exception was
                        // absorbed above; this issues one more change cancel and sets
                        // previouslyCancelled.
                        if (!paymentResult.ok)
                        {
                            CancelChangeOperation();
                        }

                        paymentResult.status = _status;
                        string error = "";

                        //Result no es 0
                        if (resultChange.result != 0 ||
                            resultChange.ErrorMessage != null)
                        {

                            // Any non-zero result or any ErrorMessage marks the result as failed
                            // and replaces the user message with the response's status name.
                            paymentResult.mensajeError = error;
                            paymentResult.user_message = ("Resultado amountGlory: " + representStatus).ToUtf8();
                            paymentResult.ok = false;
                            paymentResult.status = _status;
                        }
                        // Clearing the flag makes the next amountGlory poll for this ticket take
                        // the finished-result path, and it stops the refresh loop at its next
                        // wake.
                        this.gloryIsMakingPayment = false;
                        // paymentResult.status is the shared _status, so this also zeroes
                        // _status.importe.
                        paymentResult.status.importe = 0;

                        //avisar que se ha completado el pago
                        return resultChange;
                    }
                    catch (Exception ex)
                    {
                        //Error producido en el proceso de cobro
                        this.gloryIsMakingPayment = false;
                        // Stores the failure so the next poll for the same ticket rethrows it from
                        // amountGlory.
                        paymentResult.mensajeError = ex.Message.ToUtf8();
                        paymentResult.user_message = ex.Message.ToUtf8();
                        paymentResult.ok = false;
                        paymentResult.status = _status;
                        paymentResult.exception = ex; //la excepción se resume
                        //avisar que se ha completado el pago
                        return resultChange;
                        
                        
                    }
                });

                // The refresh loop is started after the task so it finds gloryIsMakingPayment
                // already true on its first wake.
                this.changeResponse.Start();
                refrescaImporteIntroducido();

                // Returned before the charge completes, with ok false and importeIntroducido 0;
                // callers see progress by polling.
                return paymentResult;
            }
        }

        /// <summary>
        /// Each call schedules one task that waits 1000 ms, returns if no charge is running, and
        /// otherwise reads the machine status. It converts the coin and note total of the first
        /// cash list to euros into paymentResult.importeIntroducido, then calls itself to schedule
        /// the next round. The task is not awaited, so an exception in a round ends the chain
        /// without reaching any caller.
        /// </summary>
        void refrescaImporteIntroducido()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            Task t = Task.Run(async () =>
            {
                await Task.Delay(1000, cts.Token);

                //on wake
                if (!gloryIsMakingPayment) return;
                StatusRequest request = new StatusRequest
                {
                    Id = GetId(),
                    SeqNo = GetSequenceNumber(),
                    Option = 1
                };
                var response = fccOperator.GetStatus(request);

                long totalValue = 0;

                // getDenom only counts entries with devid 1 or 2; for example fv 1000 x 1 plus fv
                // 200 x 2 gives 1400.
                _status.levels = this.getDenom(response.Cash[0].Denomination, ref totalValue);
                // 1400 cents becomes 14.00.
                decimal importeCobrando = convertAmountFromGlory(totalValue);

                //en Glory solo se devuelve el dato de Importe introducido
                paymentResult.importeIntroducido = importeCobrando;

                ICSSingleton.Instance.Log("Importe introducido por el cliente: (amountGlory) " + importeCobrando + " €");



                // The new round runs on its own task and this call returns at once, so the chain
                // does not deepen the call stack.
                refrescaImporteIntroducido();
            });
        }

        /// <summary>
        /// Does nothing when no charge is running. Otherwise it cancels on the machine, which sets
        /// previouslyCancelled so the change task drops its result, and then clears the busy flag,
        /// which stops the refresh loop.
        /// </summary>
        public void cancelAmountDue()
        {
            if (!this.gloryIsMakingPayment)
            {
                return;
            }

            this.CancelChangeOperation();

            this.gloryIsMakingPayment = false;
        }

        /// <summary>
        /// Pays back everything inserted so far by sending a change with a negative amount, and
        /// waits for it synchronously. The completion handler then rewrites paymentResult from this
        /// reversal's response, and an exception from either ends the method.
        /// </summary>
        private void returnCashToCustomer()
        {

            // Euros to cents; the cast truncates toward zero, so 12.50 gives 1250 and 12.345 would
            // give 1234.
            int importe = (int)(paymentResult.importeIntroducido * 100);

            // Nothing was inserted, so no reversal is sent and no exception is raised.
            if (importe == 0)
            {
                return;
            }

            String mensaje = string.Format("{0:f2}", (double)(importe / 100.0));

            ICSSingleton.Instance.Log("No hay cambio disponible en el cajón. Se va a devolver el importe introducido: " + mensaje);
            ChangeRequest change = new ChangeRequest
            {
                Id = GetId(),
                SeqNo = GetSequenceNumber(),
                Amount = importe * -1
            };

            // Result blocks the change task's thread until the reversal ends.
            ChangeResponse resultChange = this.fccOperator.ChangeAsync(change).Result;

            ICSSingleton.Instance.Log("Respuesta ChangeAsync: " + resultChange.ToString());

            string representStatus = "";
            representStatus = getStatusName(resultChange);

            this.ChangeOperationCompletedEventHandler(resultChange);

            if (resultChange.result == 0)
            {
                ICSSingleton.Instance.Log("Se ha devuelto " + mensaje);
            }
            else
            {
                throw new Exception("No se ha podido devolver el importe " + mensaje);
            }
        }

        /// <summary>
        /// Works out the amounts first: inserted is the first cash list plus ManualDeposit, and
        /// change is the second cash list. Then it branches on the result code. Only result 0
        /// returns normally. Every other code cancels the change on the machine, writes failure
        /// details into paymentResult and throws. Response.Cash must hold at least two lists for
        /// the indexing below.
        /// </summary>
        private void ChangeOperationCompletedEventHandler(ChangeResponse response)
        {
            string representStatus = getStatusName(response);
            string error = "";
            bool ok = false;
            var error_result = "";
            string user_message = "";
            long totalValue = 0, paymentInput = 0;
            // getDetailDenom counts every entry, whatever its devid, plus a positive manual
            // amount; for example fv 1000 x 2 and ManualDeposit 250 give 2250, which becomes
            // 22.50.
            getDetailDenom(response.Cash[0].Denomination, ref totalValue, response.ManualDeposit);
            getDetailDenom(response.Cash[1].Denomination, ref paymentInput, 0);
            this.paymentResult.importeIntroducido = convertAmountFromGlory(totalValue);
            this.paymentResult.importeCambio = convertAmountFromGlory(paymentInput);
            // The cast happens before the division, so cents survive: 1000 becomes 10.00 rather
            // than 10.
            decimal importeTotal = (decimal)response.Amount / 100;
            // Remaining amount = total - inserted + change. For example, a 10.00 charge with 20.00
            // inserted and 10.00 change gives 0.
            this.paymentResult.importeNecesarioCompletarOperacion = importeTotal - this.paymentResult.importeIntroducido + this.paymentResult.importeCambio;

            // A negative result is only logged here; it still goes through the branches below and
            // lands in the final else.
            if (response.result < 0)
            {
                error = "ChangeOperationCompletedEventHandler Error.\nMsg=" + response.ErrorMessage;
                ICSSingleton.Instance.Log(error);
            }

            // This text from the result code is reused in the user messages below.
            string error_info = FccConst.ResultCode.GetNames(response);
            ICSSingleton.Instance.Log(error_info);

            if (response.result == 0)
            {
                representStatus += "SUCCESS  --- ChangeOperationCompletedEventHandler --> ResultCode.SUCCESS";
                ICSSingleton.Instance.Log("ChangeOperationCompletedEventHandler --> ResultCode.SUCCESS");
                // UpdateInventory is async void; it returns before the inventory arrives, and
                // _status.Cash changes later.
                UpdateInventory();
                representStatus = representStatus + " --- Current Status:  " + getStatusName(response);
                ICSSingleton.Instance.Log("Cobrado correctamente. " + response.result);
                representStatus = representStatus + " --- Cobrado correctamente. " + response.result;
                ok = true;
            }
            else if (response.result == 1)
            {
                ICSSingleton.Instance.Log("ChangeOperationCompletedEventHandler --> ResultCode.CANCEL");
                UpdateInventory();
                // Result 1 leaves error empty, so the exception thrown at the end of this method
                // carries an empty message.
                representStatus = "CANCEL ------";
                ok = false;
                var status = getStatusName(response);

            }
            else if (response.result == 10 || response.result == 9 ||
                    response.result == 12 || response.result == 100)
            {
                ICSSingleton.Instance.Log("ChangeOperationCompletedEventHandler --> ResultCode.SHORTAGE_CASH || DISCORD_CASH || ERROR_DLL");
                // Sets previouslyCancelled as well; the change task has already read the flag, so
                // this does not stop its own handling.
                CancelChangeOperation();
                UpdateInventory();
                var status = getStatusName(response);

                if (response.result == 10)
                {
                    user_message = "No hay cambio en la máquina: " + error_info;
                    error += user_message;
                }
                else if (response.result == 9)
                {
                    user_message = "No hay cambio disponible en la máquina : " + error_info;
                    error += user_message;
                }
                else if (response.result == 11)
                {
                    user_message = "Máquina ocupada: " + error_info;
                    error += user_message;
                }
                else
                {
                    // For 12 and 100 only user_message is filled; error stays empty, so the
                    // exception thrown below has an empty message.
                    user_message = error_info;
                }

                paymentResult.mensajeError = error;
                paymentResult.user_message = user_message.ToUtf8();
                paymentResult.ok = false;
                paymentResult.status = _status;
                // The change task reads this to decide whether to return the inserted cash.
                paymentResult.returnValue = response.result;
                ok = false;

                // Leaves the method here, so the ok check and the success block below are not
                // reached for these codes.
                throw new Exception(error);


            }
            else
            {
                // Covers every other code, including negative results and 11; ok stays false, so
                // the block below cancels a second time and throws.
                error_result = getStatusName(response);
                error = error + "Change Operation failed. " + error_result;
                ICSSingleton.Instance.Log(error);
                if (response.result == 11)
                {
                    user_message = "Máquina ocupada: " + error_info;
                    error += user_message;
                }
                CancelChangeOperation();
                paymentResult.mensajeError = error;
                paymentResult.user_message = ("Resultado ChangeOperationCompletedEventHandler: " + error_result).ToUtf8();
                paymentResult.ok = false;
                paymentResult.status = _status;
            }

            ICSSingleton.Instance.Log("¿OK?: " + ok);
            if (!ok)
            {
                CancelChangeOperation();

                throw new Exception(error);
            }

            // Reached only for result 0, the single path that returns without throwing.
            currentManualAmount = 0;
            currencyManualDetailList.Clear();

            paymentResult.mensajeError = error;
            paymentResult.user_message = ("Resultado ChangeOperationCompletedEventHandler: " + getStatusName(response)).ToUtf8();
            paymentResult.ok = ok;
            paymentResult.status = _status;
        }

        /// <summary>
        /// Sends a synchronous change cancel, logs its outcome, and then sets previouslyCancelled
        /// even when the cancel itself reported a failure.
        /// </summary>
        public void CancelChangeOperation()
        {
            var request = new ChangeCancelRequest
            {
                Id = GetId(),
                SeqNo = GetSequenceNumber()
            };

            var response = fccOperator.ChangeCancel(request);

            ChangeCancelOperationCompletedEventHandler(response);
            previouslyCancelled = true;
        }

        /// <summary>
        /// Adds fv * Piece of every entry to amount, plus manual when it is positive. It adds onto
        /// the caller's starting value, so callers pass 0. The returned text lists each line, or is
        /// "Nothing" when there is no list and no manual amount.
        /// </summary>
        private string getDetailDenom(List<Denomination> dnm, ref long amount, int manual)
        {
            int i;
            string detailofCash;

            detailofCash = "";
            if (dnm != null || (manual > 0))
            {
                if (dnm != null)
                {
                    for (i = 0; i < dnm.Count; i++)
                    {
                        amount = amount + (dnm[i].fv * dnm[i].Piece);
                        // fv is in cents; 2000 is written as "20.00".
                        detailofCash = detailofCash + "\n " + String.Format("{0:f2}", (double)dnm[i].fv / 100) + " Euro " + dnm[i].Piece + " Pieces, ";
                    }
                }

                if (manual > 0)
                {
                    amount = amount + manual;
                    detailofCash = detailofCash + "\n   Manual Input " + String.Format("{0:f2}", (double)(manual / 100.0)) + "Euro, ";
                }
            }
            else
            {
                detailofCash = "Nothing";
            }
            return detailofCash;
        }
        /// <summary>
        /// Builds display levels from one denomination list, coins (devid 2) first and then notes
        /// (devid 1), and adds fv * Piece of those entries to amount. Entries with any other devid
        /// are skipped. manual only decides whether the block runs; it is never added.
        /// </summary>
        public Dictionary<string, GlorySingleton.Level> getDenom(List<Denomination> dnm, ref long amount, int manual = 0)
        {
            // Between this reset and the caller assigning the return value, _status.levels is an
            // empty dictionary that another thread reading _status can see.
            _status.levels = new Dictionary<string, GlorySingleton.Level>();

            Dictionary<string, GlorySingleton.Level> levels = new Dictionary<string, GlorySingleton.Level>();

            try
            {
                int i;
                string detailofCash;

                detailofCash = "";
                if (dnm != null || (manual > 0))
                {
                    if (dnm != null)
                    {
                        for (i = 0; i < dnm.Count; i++)
                        {
                            //COIN
                            if (dnm[i].devid != 2)
                            {
                                continue;
                            }
                            amount = amount + (dnm[i].fv * dnm[i].Piece);
                            detailofCash = detailofCash + "\n " + String.Format("{0:f2}", (double)dnm[i].fv / 100) + " Euro " + dnm[i].Piece + " Pieces, ";

                            var aux = new GlorySingleton.Level();
                            aux.denominationString = String.Format("{0:f2}", (double)dnm[i].fv / 100) + " " + dnm[i].cc;
                            aux.numberOf = dnm[i].Piece;
                            aux.warningMessage = dnm[i].Status.ToString();

                            // Keys are the entry's index in dnm, so they are unique across both
                            // loops; a coin at index 0 and a note at index 1 give keys "0" and
                            // "1".
                            levels.Add(i.ToString(), aux);

                        }
                        for (i = 0; i < dnm.Count; i++)
                        {
                            //NOTE
                            if (dnm[i].devid != 1)
                            {
                                continue;
                            }
                            amount = amount + (dnm[i].fv * dnm[i].Piece);
                            detailofCash = detailofCash + "\n " + String.Format("{0:f2}", (double)dnm[i].fv / 100) + " Euro " + dnm[i].Piece + " Pieces, ";

                            var aux = new GlorySingleton.Level();
                            aux.denominationString = String.Format("{0:f2}", (double)dnm[i].fv / 100) + " " + dnm[i].cc;
                            aux.numberOf = dnm[i].Piece;
                            aux.warningMessage = dnm[i].Status.ToString();

                            levels.Add(i.ToString(), aux);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, and whatever levels were built before the failure are still
                // returned.
                ICSSingleton.Instance.Log("GloryIntegration.getDenom Error.\nMsg=" + e.Message + "\n" + e.StackTrace.ToString());
            }
            return levels;
        }

        /// <summary>
        /// Queries status asynchronously and stores the whole response as JSON in _status. It runs
        /// the status handler, names the result into _status and refreshes the cash contents
        /// synchronously. The response is returned whatever its result code.
        /// </summary>
        public async Task<StatusResponse> GetStatus()
        {
            ICSSingleton.Instance.Log("Obteniendo estado");
            var request = new StatusRequest
            {
                Id = GetId(),
                SeqNo = GetSequenceNumber(),
                Option = 1
            };
            var response = await fccOperator.GetStatusAsync(request);

            _status.responseJson = JsonConvert.SerializeObject(response);

            // The handler is async void and is not awaited. It runs synchronously until its first
            // await, including any Thread.Sleep, and it may start further GetStatus calls that
            // continue on their own.
            GetStatusCompletedEventHandler(response);
            var aux = getStatusName(response);

            //añadimos el status 
            
            var cash = getContenidoCajon();
            

            return response;
        }

        /// <summary>
        /// Reads the cash inventory synchronously. A null Cash returns an empty list without
        /// touching _status. Otherwise it stores Cash and levels and logs the total. Any exception
        /// is logged and also yields an empty list.
        /// </summary>
        public CashList getContenidoCajon()
        {
            try
            {
                var request = new InventoryRequest
                {
                    Id = GetId(),
                    SeqNo = GetSequenceNumber(),
                    Option = 1
                };
                var response = fccOperator.GetInventory(request);
                if(response.Cash == null)
                {
                    return new CashList();
                }
                _status.Cash = response.Cash;
                long tot = 0;
                // The total uses the first cash list only; for example fv 200 x 3 plus fv 500 x 1
                // gives 1100, logged as 11.00.
                _status.levels = this.getDenom(response.Cash[0].Denomination, ref tot);

                ICSSingleton.Instance.Log("Importe Total en cajón (getContenidoCajon): " + convertAmountFromGlory(tot) + " €");

                return response.Cash;
            }
            catch (Exception e)
            {
                ICSSingleton.Instance.Log("getContenidoCajon. Error: " + e.Message);
                return new CashList();

            }
           
        }

        /// <summary>
        /// Local time as culture-formatted text, so two requests made within the same second share
        /// an Id.
        /// </summary>
        private string GetId()
        {
            return DateTime.Now.ToString();
        }

        /// <summary>
        /// The date as yyyyMMdd followed by seqNumber padded to four digits; a seqNumber of 7 gives
        /// the date followed by "0007".
        /// </summary>
        private string GetSequenceNumber()
        {
            string result = DateTime.Today.ToString("yyyyMMdd");

            result += seqNumber.ToString("000#");

            return result;
        }

        /// <summary>
        /// Reacts to a status response. Code 1 triggers an inventory update. Codes 0 and 8 wait one
        /// second and query again. Other codes log when another TPV has a claim, or otherwise reset
        /// the machine. Any non-zero result waits one second and queries again, with no retry
        /// limit.
        /// </summary>
        private async void GetStatusCompletedEventHandler(StatusResponse response)
        {
            ICSSingleton.Instance.Log("Respuesta: " + response.result);
            if (response.result < 0)
            {
                var error = response.ErrorMessage;
                ICSSingleton.Instance.Log("GetStatusCompletedEventHandler Error.\nMsg=" + error);

                // A "Service Not Found" error stops the event listener on the configured port; the
                // retry in the outer else still runs afterwards.
                if (error.Contains("Service Not Found"))
                {
      
                    ICSSingleton.Instance.Log("La url del servicio no es válida: URL: " + param.UrlGlory + ", PORT: " + param.AcceptPort + ", DESTINATION IP: " + param.DestinationIP);
                    
                    FccEventControler.Instance.StopListen(AccesoDatos.ToInt(param.AcceptPort, 0));
                }
            }

            //estatus humano
            getStatusName(response);

            if (response.result == 0)
            {
                ICSSingleton.Instance.Log("Connected Success");
                ICSSingleton.Instance.Log("Codigo estado: " + response.Status.Code + " Estado Device: " + response.Status.DevStatus);


                if (response.Status.Code == 1)
                {
                    ICSSingleton.Instance.Log("Ready");
                    UpdateInventory();
                }
                else if (response.Status.Code == 0 || response.Status.Code == 8)
                {
                    // Thread.Sleep blocks whichever thread is running this handler, which can be
                    // the caller of GetStatus.
                    Thread.Sleep(1000);
                    ICSSingleton.Instance.Log("INITIALIZING o RESETTING");
                    // Not awaited: the new query runs on its own while this handler goes on and
                    // stores the current response.
                    GetStatus();
                }
                else
                {
                 

                    // A non-zero idTPVClaimed only produces a log line; no reset is sent.
                    if (this._status != null && this._status.idTPVClaimed != 0)
                    {
                        //otro TPV está conectado a Glory (claimed)
                        var error_msg = "La máquina está siendo utilizada ahora mismo por el TPV " + this._status.idTPVClaimed;
                        ICSSingleton.Instance.Log(error_msg);

                    }
                    else
                    {
                        // Uses a fixed Id string instead of GetId.
                        var request = new ResetRequest
                        {
                            Id = "Initial Reset",
                            SeqNo = GetSequenceNumber()
                        };
                        ICSSingleton.Instance.Log("FCC Error");

                        Thread.Sleep(1000);
                        // Everything after this await runs when the reset response arrives, after
                        // GetStatus may already have returned.
                        var resetResponse = await fccOperator.ResetAsync(request);

                        ResetOperationCompletedEventHandler(resetResponse);
                        string status = getStatusName(resetResponse);
                        ICSSingleton.Instance.Log("Reiniciando cajón");



                    }
                }
            }
            else
            {
                // Reached for every non-zero result, including the negative ones handled above, so
                // an unreachable service keeps being polled once a second.
                Thread.Sleep(1000);
                GetStatus();
            }

            // Overwrites the response that getStatusName stored earlier in this handler.
            this.response = response;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions, and a failed request is
        /// logged here. _status.Cash is set only once the inventory response arrives.
        /// </summary>
        public async void UpdateInventory()
        {
            // Uses Option 0, while getContenidoCajon asks with Option 1.
            var request = new InventoryRequest
            {
                Id = GetId(),
                SeqNo = GetSequenceNumber(),
                Option = 0
            };
            InventoryResponse response;
            try
            {
                response = await fccOperator.GetInventoryAsync(request);
            }
            catch (Exception e)
            {
                ICSSingleton.Instance.Log("UpdateInventory. Error: " + e.Message);
                return;
            }

            ICSSingleton.Instance.Log("Respuesta UpdateInventory: " + "IdTransacción: " + response.TransactionId + " - Result: " + response.result + " Status: " + getStatusName(response));

            // The handler only logs a negative result, and SetInventory ignores any non-zero one.
            InventoryOperationCompletedEventHandler(response);
            //añadimos el status 
            var cash = response.Cash;
            // Assigned whatever the result was, replacing any value SetInventory set just before.
            this._status.Cash = cash;
        }

        /// <summary>
        /// Logs negative results and always forwards the response to SetInventory, which decides
        /// for itself whether to use it.
        /// </summary>
        private void InventoryOperationCompletedEventHandler(InventoryResponse response)
        {
            if (response.result < 0)
            {
                ICSSingleton.Instance.Log("InventoryOperationCompletedEventHandler Error.\nMsg=" + response.ErrorMessage);
            }

            SetInventory(response);
        }

        /// <summary>
        /// Only logs; a failed reset does not trigger another reset or status query.
        /// </summary>
        public void ResetOperationCompletedEventHandler(ResetResponse response)
        {
            if (response.result < 0)
            {
                ICSSingleton.Instance.Log("ResetOperationCompletedEventHandler Error.\nMsg=" + response.ErrorMessage);
            }

            if (response.result != 0)
            {
                ICSSingleton.Instance.Log("Reset could not be achieved.");
            }

        }

        /// <summary>
        /// Returns at once for any non-zero result. When CashUnits is present, it copies
        /// response.Cash into _status.Cash.
        /// </summary>
        public void SetInventory(InventoryResponse response)
        {
            int i, j, k;
            int numCoinTotal = 0;
            int numNoteTotal = 0;
            int numberTemp = 0;

            int numNote1 = -1;
            int numCoin1 = -1;
            int numNote2 = -1;
            int numNote3 = -1;
            int numNote4 = -1;

            if (response.result != 0)
            {
                return;
            }
            ICSSingleton.Instance.Log("clsBrueBoxService_InventoryOperationCompleted");

            if (response.Cash != null)
            {
                for (i = 0; i < response.Cash.Count; i++)
                {
                    if (response.Cash[i].type == 4)
                    {
                        var denom = response.Cash[i].Denomination;
                        if (denom.Count > 1)
                        {
                            for (k = 0; k < denom.Count; k++)
                            {
                                if (denom[k].devid == 1)
                                {
                                    numNoteTotal = numNoteTotal + 1;
                                }
                                else if (denom[k].devid == 2)
                                {
                                    numCoinTotal = numCoinTotal + 1;
                                }
                            }
                        }
                    }
                }
            }
            var cashUnits = response.CashUnits;
            if (cashUnits != null)
            {
                _status.Cash = response.Cash;
                for (i = 0; i < cashUnits.Count; i++)
                {
                    List<CashUnit> alCashUnit = cashUnits[i].CashUnit;

                    if (cashUnits[i].devid == 1)
                    {
                        for (j = 0; j < alCashUnit.Count; j++)
                        {
                            switch (alCashUnit[j].unitno)
                            {
                                case 4056:
                                case 4057:
                                case 4058:
                                case 4059:
                                case 4060:
                                    var denom = alCashUnit[j].Denomination;
                                    if (denom != null)
                                    {
                                        for (k = 0; k < denom.Count; k++)
                                        {
                                            numberTemp += denom[k].Piece;
                                        }
                                    }
                                    break;
                                case 4118:
                                case 4119:
                                case 4120:
                                case 4121:
                                case 4122:
                                case 4123:
                                    if (alCashUnit[j].st != 22) //Jam En desuso
                                    {
                                        numNote1 = 0;
                                        denom = alCashUnit[j].Denomination;
                                        if (denom != null)
                                        {
                                            for (k = 0; k < denom.Count; k++)
                                            {
                                                numNote1 += denom[k].Piece;
                                            }
                                        }
                                    }
                                    break;
                                case 4108:
                                case 4109:
                                case 4110:
                                case 4111:
                                    if (alCashUnit[j].st != 22) //Jam En desuso
                                    {
                                        numCoin1 = 0;
                                        denom = alCashUnit[j].Denomination;
                                        if (denom != null)
                                        {
                                            for (k = 0; k < denom.Count; k++)
                                            {
                                                numCoin1 += denom[k].Piece;
                                            }
                                        }
                                    }
                                    break;
                                case 4113:
                                case 4114:
                                case 4115:
                                case 4116:
                                    if (alCashUnit[j].st != 22) //Jam En desuso
                                    {
                                        numNote2 = 0;
                                        denom = alCashUnit[j].Denomination;
                                        if (denom != null)
                                        {
                                            for (k = 0; k < denom.Count; k++)
                                            {
                                                numNote2 += denom[k].Piece;
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else if (cashUnits[i].devid == 2)
                    {
                        for (j = 0; j < alCashUnit.Count; j++)
                        {
                            switch (alCashUnit[j].unitno)
                            {
                                case 4084:
                                    if (alCashUnit[j].st != 22)
                                    {
                                        numNote3 = 0;
                                        var denom = alCashUnit[j].Denomination;
                                        for (k = 0; k < denom.Count; k++)
                                        {
                                            numNote3 += denom[k].Piece;
                                        }
                                    }
                                    break;
                                case 4165:
                                    if (alCashUnit[j].st != 22)
                                    {
                                        numNote4 = 0;
                                        var denom = alCashUnit[j].Denomination;
                                        for (k = 0; k < denom.Count; k++)
                                        {
                                            numNote4 += denom[k].Piece;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a label from the response's runtime type name. ChangeResponse maps to
        /// DeviceStatus names, InventoryResponse to Inventory names, the other listed types to
        /// FccStatus names, and anything else to "Other number". It also stores the response and
        /// writes the result code and label into _status, so calling it only to log still changes
        /// shared state.
        /// </summary>
        public string getStatusName(BaseResponse response)
        {
            this.response = response;
            // GetType gives the runtime type, so a subclass with a name not listed below falls
            // through to "Other number".
            Type aType = response.GetType();
            string cmdName = "Other number";

            string result;

            var name = aType.Name;
            result = name;

            switch (result)
            {
                case "StatusResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "InventoryResponse":
                    cmdName = "Inventory: " + FccConst.Inventory.GetNames(response);
                    break;
                case "ChangeResponse":
                    cmdName = "DeviceStatus: " + FccConst.DeviceStatus.GetNames(response);
                    break;
                case "ChangeCancelResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "StartCashinResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "EndCashinResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "CashinCancelResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                //--------------------------------------------------------------
                case "UpdateManualDepositTotalResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "StartReplenishmentFromEntranceResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "EndReplenishmentFromEntranceResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "ReplenishmentFromEntranceCancelResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "StartReplenishmentFromCassetteResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "EndReplenishmentFromCassetteResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "RefreshSalesTotalResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "CashoutResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "CollectResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "ResetResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "LoginUserResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "LogoutUserResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "OpenResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "CloseResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "OccupyResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "ReleaseResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "ReturnCashResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "EnableDenomResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
                case "DisableDenomResponse":
                    cmdName = "FccStatus: " + FccConst.FccStatus.GetNames(response);
                    break;
            }

            ICSSingleton.Instance.Log("Estado actual de la máquina: " + cmdName);

            //añadimos otros parámetros
            this._status.resultId = response.result;
            this._status.resultName = cmdName;

            return cmdName;
        }

        /// <summary>
        /// Only logs; CancelChangeOperation sets previouslyCancelled whatever this reports.
        /// </summary>
        private void ChangeCancelOperationCompletedEventHandler(ChangeCancelResponse response)
        {
            if (response.result < 0)
            {
                ICSSingleton.Instance.Log("ChangeCancelOperationCompletedEventHandler Error.\nMsg=" + response.ErrorMessage);
            }

            if (response.result != 0)
            {
                ICSSingleton.Instance.Log("Change Cancel could not be achieved.");
            }
        }

        /// <summary>
        /// Maps a status number to a label by its index in the table below: 1 gives "IDLE", 8 gives
        /// "RESET", and 30 gives "AUTORECOVERY".
        /// </summary>
        public string GetStatusString(int st)
        {
            // Initiating
            // Idle
            // Setting Change
            // Waiting Cash Insert
            // Cash Recognizing
            // Cash Dispensing

            // Wait Removing Rejects
            // Wait Removing Dispensing Cash
            // Resetting
            // cancelling
            // Checking Sum
            // Cancel
            //COLLECTING
            //ERROR
            //DOWNLOADING FARMWARE
            //READING LOGS
            //WAIT REFILL
            //UNLOCK

            //INVENTORY_WAIT
            //FIX_DEPOSITAMOUNT
            //FIX_DISPENSEAMOUNT
            //DISPENSE_WAIT

            //CHANGECANCEL_WAIT
            //COUNTED_CATEGORY
            //WAITING_DEPOSIT_END

            //AUTORECOVERY

            string[] statuses;
            // Indexes 26 to 29 are empty strings, so those numbers return "" rather than
            // "Unknown".
            statuses = new string[] {
            "INIT",
            "IDLE",
            "CHANGE",
            "DEPOSIT WAIT",
            "DEPOSIT COUNTING",
            "DISPENSE",

            "WAIT REMOVING REJECTS",
            "WAIT REMOVING DISPENSE",
            "RESET",
            "DEPOSIT CANCEL",
            "CALCULATING AMOUNT",
            "CASH IN CANCEL",

            "COLLECTING",
            "ERROR",
            "DOWNLOADING FARMWARE",
            "READING LOGS",
            "WAIT REFILL",
            "CALCULATING REFILL AMOUNT",

            "UNLOCK",

            "INVENTORY_WAIT",
            "FIX_DEPOSITAMOUNT",
            "FIX_DISPENSEAMOUNT",
            "DISPENSE_WAIT",

            "CHANGECANCEL_WAIT",
            "COUNTED_CATEGORY",
            "WAITING_DEPOSIT_END",
            "",
            "",
            "",
            "",
            "AUTORECOVERY"

        };
            // The table has 31 entries, so 31 and above return "Unknown"; a negative st is not
            // checked and makes the array index throw.
            if ((statuses.Length) <= st)
            {
                return "Unknown";
            }
            return statuses[st];
        }

        /// <summary>
        /// Normaliza a decimal un valor que viene en formato DAT de Glory (es decir, máquina: 1234 , euros: 12.34). Se aplica a todos los cálculos que recibimos de Glory.
        /// </summary>
        public decimal convertAmountFromGlory(long amount)
        {
            // Casting before dividing keeps the cents: 1234 gives 12.34, where long division would
            // give 12.
            decimal amount_converted = (decimal)amount/100;

            return amount_converted;
        }
    }
}
