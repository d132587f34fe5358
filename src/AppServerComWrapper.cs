/*
 * Exposes a remote application service to COM clients: each public method forwards its arguments
 * to the WCF channel held in com and turns failures into COMException. Set_Appserver must run
 * first, since it creates that channel and records host and port, and ProgramLogin then records
 * its input. InicializaServer reuses those saved values to build a fresh channel and replay the
 * login. Several methods call it after a CommunicationException or TimeoutException and then
 * repeat their request once. The other methods do not reconnect and instead report the inactivity
 * message, an error code or the exception text.
 */
namespace AppServerBridge
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;
    using Midas;
    using AppServerBridge.ServiceReference;

    /// <summary>
    /// AutoDual builds the COM class interface from the public members, so adding, removing or
    /// reordering public methods changes the layout that early-bound COM clients depend on.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("EltaBex.WeldeLio")]
    [Guid("3FE554E3-D724-4087-9F31-D64C6180C6F0")]
    public class AppServerComWrapper : IAppServerComWrapper, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made before then fails with NullReferenceException
        /// inside its try, and the final catch of each method wraps that in a COMException.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// User-facing text appended to the exception's type name by timeout and some connection
        /// handlers. For example, a timeout in AS_GetParams yields "System.TimeoutException"
        /// immediately followed by this text, while the later custom methods put two spaces between
        /// them.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            // FaultException derives from CommunicationException, so its handler must stay first.
            // Otherwise a fault reported by the service would trigger a reconnect and a repeated
            // request instead of a COM error with the fault text.
            try
            {
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives a Null variant
                // rather than an empty one.
                return resultado ?? System.DBNull.Value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the request once. The repeated call sits
                // outside the try, so an exception from it leaves the method without being
                // converted to COMException.
                InicializaServer();
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado ?? System.DBNull.Value;
            }
            catch (TimeoutException)
            {
                // Timeouts also reconnect and repeat here, unlike AS_DataRequest,
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest, which report the inactivity
                // message instead.
                InicializaServer();
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado ?? System.DBNull.Value;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            // Normalises COM inputs before the call: a null CommandText becomes empty, and a
            // DBNull Params becomes "" so that it is sent as the one-element array {""}.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            // An object[] is passed as is and any other value is wrapped; for example, Params = 5
            // is sent as {5}.
            object[] arreglo = (Params is object[] && !(Params is System.DBNull)) ? (object[]) Params : new object[] {Params};
            try
            {
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                // Params is reset to "" after the call, so values the service writes back into
                // arreglo never reach the COM caller.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  object AS_DataRequest(string ProviderName, object Data) {
            // DBNull is sent as {""}, and any other Data must already be an object[]. Because this
            // cast runs before the try, a different type throws InvalidCastException without
            // COMException wrapping.
            object[] arr = 
                (Data is System.DBNull) ? new object[] { "" } : (object[])Data;
            try
            {
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Connection failures reconnect and repeat once; timeouts, handled below, do not.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  object AS_GetProviderNames() {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  object AS_GetParams(string ProviderName, ref object OwnerData) {
            try
            {
                // OwnerData is passed by reference, so whatever the service writes into it is
                // returned to the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  object AS_RowRequest(string ProviderName, object Row, int RequestType,ref object OwnerData){
            try
            {
                // Row is passed as is, with no DBNull or array normalisation like the other AS_
                // methods apply.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public  void AS_Execute(string ProviderName, string CommandText, ref Object Params,ref Object OwnerData){
            try{
                // AS_Execute does not reconnect: a connection failure becomes a COMException
                // carrying only its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch(CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch(TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch(Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region metodos Custom del programa
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer when it reconnects.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Login output from the replayed login; the COM caller does not receive it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver so that InicializaServer can recreate the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Rebuilds the channel from the saved host and port and then repeats the login with the
        /// saved input, so the new session, which the contract requires, is logged in before the
        /// caller's request is sent again.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A login result of 1, including a communication or timeout failure during this
            // login, becomes a COM error with the error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Every call replaces the current channel with a new one and aborts the previous one.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The casts to IClientChannel here and in Dispose assume the channel returned by the
            // wrapper implements that interface.
            var client = new ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService>(host, port);
            com = client.Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
            try
            {
                // Saved before the cast, so a later reconnect replays exactly this input even if
                // this login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the final handler converts
                // into a COMException.
                object[] arreglo = (object[]) p_data_in;
                object[] resultado;
                var retorno = com.ProgramLogin(arreglo, out resultado, out p_txtError);
                p_data_out = resultado;
                // The service's return code passes through unchanged; InicializaServer treats 1 as
                // a failed login.
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection failures during login do not throw; they return 1 with the exception
                // text in p_txtError and 0 in p_data_out instead of an array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e) {
                // Timeouts are reported the same way as connection failures.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public  int Generic(object pDataIN, out object pDataOUT) {
            try{
                // A DBNull input is sent as {""}; any other input must be an object[], or the cast
                // fails and becomes a COMException with the type name.
                object[] arreglo = (pDataIN is System.DBNull) ? new object[]{""} : (object[]) pDataIN;
                object[] resultado;
                var retorno = com.Generic(arreglo, out resultado);
                pDataOUT = resultado;
                return retorno;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                // Connection failures and timeouts both produce the inactivity message here, with
                // no reconnect.
                throw new COMException(e.GetType().FullName + InactivityMessage);                
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + InactivityMessage);        
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);        
            }            
        }
        
        public System.DateTime BuscarFechaServidor() {
		    try {
                return com.BuscarFechaServidor();
            }
		    catch (FaultException e) {
			    throw new COMException(e.Message);
            }
		    catch (CommunicationException e) {
			    // No reconnect: both connection failures and timeouts surface as the type name,
			    // two spaces and the inactivity message.
			    throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
		    catch (TimeoutException e) {
			    throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
		    catch (Exception e) {
			    throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
	    }

        public void ActualizarSalidas(string pStCodProg) {
            try {
                // The program code string is forwarded unchanged; errors follow the same mapping
                // as BuscarFechaServidor.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT) {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pDataOUTResultado = new object[0];
                // The service's out array replaces the empty array assigned above.
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTResultado);
                pDataOUT = pDataOUTResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(Object pDataIN) {
            try
            {
                object[] arrPrograma = (object[])pDataIN;
                // The cast sits inside the try, so a non-array input becomes a COMException with
                // the type name, and the service's integer is returned unchanged.
                return com.GenerarRMT(arrPrograma);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN) {
            try {
                object[] arrPrograma = (object[]) pDataIN;
                // No result comes back; success is signalled only by the absence of a
                // COMException.
                com.AsignaEmpresa(arrPrograma);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError) {
            try
            {
                object[] arrPrograma = (object[])pDataIN;
                object[] pDataOUTresult = new object[0];
                // The service's return code and pStError pass straight through to the caller.
                var retorno = com.EjecutarSQL(arrPrograma, out pDataOUTresult, out pStError);
                pDataOUT = pDataOUTresult;
                return retorno;
            }
            catch(FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again, then recasts the input and repeats the call once;
                // an exception from this second attempt is not caught here.
                InicializaServer();
                object[] arrPrograma = (object[])pDataIN;
                object[] pDataOUTresult = new object[0];
                var retorno = com.EjecutarSQL(arrPrograma, out pDataOUTresult, out pStError);
                pDataOUT = pDataOUTresult;
                return retorno;
            }
            catch (System.TimeoutException)
            {
                // Timeouts reconnect and repeat the same way as connection failures.
                InicializaServer();
                object[] arrPrograma = (object[])pDataIN;
                object[] pDataOUTresult = new object[0];
                var retorno = com.EjecutarSQL(arrPrograma, out pDataOUTresult, out pStError);
                pDataOUT = pDataOUTresult;
                return retorno;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public  int Procesar(object pDataIn, out object pDataOut, out string pStError) {
            try {
                object[] arreglo = (object[])pDataIn;
                object[] resultado;
                var retorno = com.Procesar(arreglo, out resultado, out pStError);
                pDataOut = resultado;
                return retorno;
            }
            catch(FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch(CommunicationException e)
            {
                // Procesar reports connection failures through its out values and returns 0
                // instead of throwing or retrying.
                pDataOut = 0;
                // pDataOut is the integer 0 rather than an array here, so callers must check
                // pStError before treating it as a result.
                pStError = e.Message;
                return 0;
            }
            catch(TimeoutException e)
            {
                // Timeouts are reported the same way as connection failures, with 0 returned.
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch(Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }  
        }

        public  int Progreso(object pDataIn, out object pDataOut, out string pStError) {
            try
            {
                object[] arreglo = (object[])pDataIn;
                object[] resultado;
                // On success the service's code, array and error text reach the caller unchanged.
                var retorno = com.Progreso(arreglo, out resultado, out pStError);
                pDataOut = resultado;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // As in EjecutarSQL, connection failures and timeouts reconnect and repeat once,
                // and the repeated call is outside the try.
                InicializaServer();
                object[] arreglo = (object[])pDataIn;
                object[] resultado;
                var retorno = com.Progreso(arreglo, out resultado, out pStError);
                pDataOut = resultado;
                return retorno;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] arreglo = (object[])pDataIn;
                object[] resultado;
                var retorno = com.Progreso(arreglo, out resultado, out pStError);
                pDataOut = resultado;
                return retorno;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }  
        }

        /// <summary>
        /// Attached to each channel that Set_Appserver creates. A faulted channel stays in com
        /// until a failing call triggers reconnection or Dispose aborts it.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            //ignore
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, because Close would throw, so it
                // is aborted instead. com is not cleared afterwards.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else 
                {
                    ((IClientChannel)com).Close(); // Close down the connection
                }
            }
        }



        #endregion
    }
}
