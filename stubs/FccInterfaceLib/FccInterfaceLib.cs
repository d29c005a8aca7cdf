// Stand-in for the cash machine's interface library (FccInterfaceLib), written for GloryBridge
// from the project's calls: the requests, responses and constants it uses, and the listener
// where the machine would call back with events.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace FccInterfaceLib
{
    public class RegisterEventRequest
    {
        public string Id { get; set; }
        public string SeqNo { get; set; }
        public string Url { get; set; }
        public int Port { get; set; }
    }

    public class StatusRequest
    {
        public string Id { get; set; }
        public string SeqNo { get; set; }
        public int Option { get; set; }
    }

    public class InventoryRequest : StatusRequest
    {
    }

    public class ChangeRequest
    {
        public string Id { get; set; }
        public string SeqNo { get; set; }
        public int Amount { get; set; }
    }

    public class ChangeCancelRequest
    {
        public string Id { get; set; }
        public string SeqNo { get; set; }
    }

    public class ResetRequest : ChangeCancelRequest
    {
    }

    public class BaseResponse
    {
        public int result { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class DeviceState
    {
        public int Code { get; set; }
        public int DevStatus { get; set; }
    }

    public class StatusResponse : BaseResponse
    {
        public DeviceState Status { get; set; }
        public CashList Cash { get; set; }
    }

    public class InventoryResponse : BaseResponse
    {
        public string TransactionId { get; set; }
        public CashList Cash { get; set; }
        public CashUnits CashUnits { get; set; }
    }

    public class ChangeResponse : BaseResponse
    {
        public int Amount { get; set; }
        public int ManualDeposit { get; set; }
        public CashList Cash { get; set; }
    }

    public class ChangeCancelResponse : BaseResponse
    {
    }

    public class ResetResponse : BaseResponse
    {
    }

    public class Denomination
    {
        public string cc { get; set; }
        /// <summary>Face value in cents.</summary>
        public int fv { get; set; }
        /// <summary>1 for notes, 2 for coins.</summary>
        public int devid { get; set; }
        public int Piece { get; set; }
        public int Status { get; set; }
    }

    public class Cash
    {
        public int type { get; set; }
        public List<Denomination> Denomination { get; set; } = new List<Denomination>();
    }

    public class CashList : List<Cash>
    {
    }

    public class CashUnit
    {
        public int unitno { get; set; }
        public int st { get; set; }
        public List<Denomination> Denomination { get; set; }
    }

    public class DeviceCashUnits
    {
        public int devid { get; set; }
        public List<CashUnit> CashUnit { get; set; }
    }

    public class CashUnits : List<DeviceCashUnits>
    {
    }

    public class FccEventControler
    {
        public static FccEventControler Instance { get; } = new FccEventControler();

        private readonly Dictionary<int, TcpListener> escuchas = new Dictionary<int, TcpListener>();

        public void Listen(int port)
        {
            lock (escuchas)
            {
                if (escuchas.ContainsKey(port))
                    return;
                TcpListener escucha = new TcpListener(IPAddress.Loopback, port);
                escucha.Start();
                escuchas[port] = escucha;
            }
        }

        public void StopListen(int port)
        {
            lock (escuchas)
            {
                TcpListener escucha;
                if (escuchas.TryGetValue(port, out escucha))
                    escucha.Stop();
                escuchas.Remove(port);
            }
        }
    }

    public static class FccConst
    {
        private static string Nombres(BaseResponse response)
        {
            string nombre;
            switch (response.result)
            {
                case 0: nombre = "SUCCESS"; break;
                case 1: nombre = "CANCEL"; break;
                case 10: nombre = "NO CHANGE"; break;
                default: nombre = "RESULT " + response.result; break;
            }
            StatusResponse status = response as StatusResponse;
            if (status != null && status.Status != null)
                nombre += ", STATUS " + status.Status.Code;
            return nombre;
        }

        public static class ResultCode
        {
            public static string GetNames(BaseResponse response) { return Nombres(response); }
        }

        public static class FccStatus
        {
            public static string GetNames(BaseResponse response) { return Nombres(response); }
        }

        public static class Inventory
        {
            public static string GetNames(BaseResponse response) { return Nombres(response); }
        }

        public static class DeviceStatus
        {
            public static string GetNames(BaseResponse response) { return Nombres(response); }
        }
    }
}
