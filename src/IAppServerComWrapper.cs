/*
 * Declares the COM-visible custom operations that AppServerComWrapper implements alongside
 * IAppServer. Set_Appserver must be called before the other members, since it creates the channel
 * they use.
 */
using System;
using System.Runtime.InteropServices;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
	[ComVisible(true)]
    [Guid("E5AA506B-EFF0-414B-B787-330C13439E8C")]
	public interface IAppServerComWrapper
	{
        void Set_Appserver(string host, string port);
        /// <summary>
        /// The implementation keeps this input and replays it whenever it reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
	}
}
