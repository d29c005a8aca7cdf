// Stand-in for the cash machine, written for GloryBridge from the project's calls: one machine
// simulated in process, whose customer pays each charge in cash, one piece a second.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FccInterfaceLib
{
    public class FccOperator
    {
        // Stock at start: face value in cents, devid (2 coins, 1 notes) and pieces.
        private static readonly int[,] STOCK_INICIAL = {
            { 1, 2, 10 }, { 2, 2, 10 }, { 5, 2, 10 }, { 10, 2, 10 }, { 20, 2, 10 }, { 50, 2, 10 }, { 100, 2, 10 }, { 200, 2, 10 },
            { 500, 1, 5 }, { 1000, 1, 5 }, { 2000, 1, 5 }, { 5000, 1, 5 }, { 10000, 1, 0 }, { 20000, 1, 0 }, { 50000, 1, 0 }
        };

        private const int IDLE = 1;
        private const int DEPOSIT_WAIT = 3;

        private readonly object bloqueo = new object();
        private readonly List<Denomination> stock = new List<Denomination>();
        private List<Denomination> introducido = new List<Denomination>();
        private bool esperando = false;
        private bool cancelado = false;
        private int timeout = 60000;
        private int changeTimeout = 600000;
        private string url;
        private string urlEventos;
        private int puertoEventos;

        public FccOperator(string url)
        {
            this.url = url;
            for (int i = 0; i < STOCK_INICIAL.GetLength(0); i++)
                stock.Add(new Denomination { cc = "EUR", fv = STOCK_INICIAL[i, 0], devid = STOCK_INICIAL[i, 1], Piece = STOCK_INICIAL[i, 2] });
        }

        public void SetTimeout(int timeout)
        {
            this.timeout = timeout;
        }

        public void SetChangeTimeout(int changeTimeout)
        {
            this.changeTimeout = changeTimeout;
        }

        public BaseResponse RegisterEvent(RegisterEventRequest request)
        {
            urlEventos = request.Url;
            puertoEventos = request.Port;
            return new BaseResponse();
        }

        public StatusResponse GetStatus(StatusRequest request)
        {
            lock (bloqueo)
            {
                return new StatusResponse
                {
                    Status = new DeviceState { Code = esperando ? DEPOSIT_WAIT : IDLE },
                    Cash = Lista(Copia(introducido))
                };
            }
        }

        public Task<StatusResponse> GetStatusAsync(StatusRequest request)
        {
            return Task.Run(() => GetStatus(request));
        }

        public InventoryResponse GetInventory(InventoryRequest request)
        {
            lock (bloqueo)
            {
                return new InventoryResponse { TransactionId = request.SeqNo, Cash = Lista(Copia(stock)), CashUnits = new CashUnits() };
            }
        }

        public Task<InventoryResponse> GetInventoryAsync(InventoryRequest request)
        {
            return Task.Run(() => GetInventory(request));
        }

        /// <summary>
        /// A positive Amount waits for the customer's cash, then pays the change out of the stock;
        /// a negative one pays that sum out. Result 10 where the sum can't be paid exactly.
        /// </summary>
        public ChangeResponse Change(ChangeRequest request)
        {
            ChangeResponse response = new ChangeResponse { Amount = request.Amount, Cash = Lista(new List<Denomination>(), new List<Denomination>()) };
            lock (bloqueo)
            {
                int aPagar = -request.Amount;
                if (request.Amount > 0)
                {
                    introducido = new List<Denomination>();
                    esperando = true;
                    cancelado = false;
                    DateTime limite = DateTime.Now.AddMilliseconds(changeTimeout);
                    foreach (Denomination pieza in PagoDelCliente(request.Amount))
                    {
                        Monitor.Wait(bloqueo, 1000);
                        if (cancelado || DateTime.Now >= limite)
                        {
                            // Hands back what was inserted.
                            Retirar(introducido);
                            esperando = false;
                            response.result = 1;
                            response.Cash = Lista(Copia(introducido), Copia(introducido));
                            return response;
                        }
                        Sumar(stock, pieza);
                        Sumar(introducido, pieza);
                    }
                    esperando = false;
                    response.Cash[0].Denomination = Copia(introducido);
                    aPagar = introducido.Sum(d => d.fv * d.Piece) - request.Amount;
                }

                List<Denomination> pagado = Pagar(aPagar);
                if (pagado == null)
                    response.result = 10;
                else
                    response.Cash[1].Denomination = pagado;
            }
            return response;
        }

        public Task<ChangeResponse> ChangeAsync(ChangeRequest request)
        {
            return Task.Run(() => Change(request));
        }

        public ChangeCancelResponse ChangeCancel(ChangeCancelRequest request)
        {
            return new ChangeCancelResponse { result = Cancelar() ? 0 : 1 };
        }

        public Task<ResetResponse> ResetAsync(ResetRequest request)
        {
            Cancelar();
            return Task.FromResult(new ResetResponse());
        }

        private bool Cancelar()
        {
            lock (bloqueo)
            {
                if (!esperando)
                    return false;
                cancelado = true;
                Monitor.PulseAll(bloqueo);
                return true;
            }
        }

        /// <summary>
        /// The smallest single denomination that covers the amount or, above the largest one, as
        /// many of the largest as it takes.
        /// </summary>
        private List<Denomination> PagoDelCliente(int importe)
        {
            Denomination mayor = stock.Last();
            Denomination justa = stock.FirstOrDefault(d => d.fv >= importe);
            int piezas = justa != null ? 1 : (importe + mayor.fv - 1) / mayor.fv;
            return Enumerable.Repeat(justa ?? mayor, piezas).ToList();
        }

        /// <summary>
        /// Pays the amount out of the stock, largest pieces first; null, with the stock untouched,
        /// where it can't be paid exactly.
        /// </summary>
        private List<Denomination> Pagar(int importe)
        {
            List<Denomination> pagado = new List<Denomination>();
            foreach (Denomination d in Enumerable.Reverse(stock))
            {
                int piezas = Math.Min(d.Piece, importe / d.fv);
                if (piezas == 0)
                    continue;
                importe -= piezas * d.fv;
                pagado.Add(new Denomination { cc = d.cc, fv = d.fv, devid = d.devid, Piece = piezas });
            }
            if (importe != 0)
                return null;
            Retirar(pagado);
            return pagado;
        }

        private void Retirar(List<Denomination> piezas)
        {
            foreach (Denomination d in piezas)
                Buscar(stock, d.fv).Piece -= d.Piece;
        }

        private static Denomination Buscar(List<Denomination> lista, int fv)
        {
            return lista.FirstOrDefault(d => d.fv == fv);
        }

        private static void Sumar(List<Denomination> lista, Denomination pieza)
        {
            Denomination d = Buscar(lista, pieza.fv);
            if (d == null)
                lista.Add(d = new Denomination { cc = pieza.cc, fv = pieza.fv, devid = pieza.devid });
            d.Piece++;
        }

        private static List<Denomination> Copia(List<Denomination> lista)
        {
            return lista.Select(d => new Denomination { cc = d.cc, fv = d.fv, devid = d.devid, Piece = d.Piece, Status = d.Status }).ToList();
        }

        private static CashList Lista(params List<Denomination>[] listas)
        {
            CashList cash = new CashList();
            foreach (List<Denomination> lista in listas)
                cash.Add(new Cash { Denomination = lista });
            return cash;
        }
    }
}
