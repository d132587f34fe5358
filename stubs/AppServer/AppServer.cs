// Stand-in for the application server that the bridge talks to over WCF: it serves the contract
// of src/ServiceReference/IAppServerService.cs over net.tcp on loopback and answers each call from
// what the call sent, keeping the providers' data packets in memory.
namespace AppServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using AppServerBridge.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // Data packets by provider name, shared by all sessions.
        static readonly ConcurrentDictionary<string, object> Packets = new ConcurrentDictionary<string, object>();
        string user;

        /// <summary>Opens the service at net.tcp://127.0.0.1:{port}/.</summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            Open(port);
            Console.WriteLine("AppServer listening on net.tcp://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        void RequireLogin()
        {
            if (user == null)
                throw new FaultException("The session has not logged in");
        }

        object Stored(string providerName)
        {
            RequireLogin();
            object packet;
            if (providerName == null || !Packets.TryGetValue(providerName, out packet))
                throw new FaultException("Provider '" + providerName + "' has no data");
            return packet;
        }

        static bool Empty(object[] data)
        {
            return data == null || data.Length == 0 || string.IsNullOrEmpty(Convert.ToString(data[0]));
        }

        static void RequireValue(object[] data, string name)
        {
            if (Empty(data))
                throw new FaultException(name + " needs a value");
        }

        // Operations with a return code and an error text report an empty payload through them.
        int Answer(object[] dataIn, object[] answer, out object[] dataOut, out string error, string name)
        {
            RequireLogin();
            if (Empty(dataIn))
            {
                dataOut = new object[0];
                error = name + " needs a value";
                return 1;
            }
            dataOut = answer;
            error = "";
            return 0;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (Empty(pDataIN))
            {
                pStError = "The user is empty";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            if (string.IsNullOrEmpty(ProviderName))
                throw new FaultException("AS_ApplyUpdates needs a provider name");
            Packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var packet = Stored(ProviderName);
            RecsOut = 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Stored(ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return string.Join(",", Packets.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Stored(ProviderName);
            return "Params of " + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Stored(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Stored(ProviderName);
            Params = ProviderName + ": " + CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            RequireValue(new object[] { pStCodProg }, "ActualizarSalidas");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            RequireValue(pArrPrograma, "BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            RequireValue(pDataIN, "GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            RequireValue(pDataIN, "AsignaEmpresa");
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Answer(pDataIN, pDataIN, out pDataOUT, out pStError, "EjecutarSQL");
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer(pDataIn, new object[] { pDataIn == null ? 0 : pDataIn.Length }, out pDataOut, out pStError, "Procesar");
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer(pDataIn, pDataIn, out pDataOut, out pStError, "Progreso");
        }
    }
}
