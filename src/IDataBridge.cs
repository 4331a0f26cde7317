/*
 * Declares the COM-visible contract, with a fixed interface GUID, that KNmDcado implements beside
 * its app-server members. Every payload and result crosses COM as an untyped object.
 */
using System;
using System.Runtime.InteropServices;
namespace KNmDcadoBD
{
    [ComVisible(true)]
    [Guid("1A6FA521-D4E1-4477-9A34-1AC6F58936C3")]
    public interface IDataBridge
    {
        void Set_Appserver(string pServidor, string pPuerto);
       
        /// <summary>
        /// KNmDcado casts p_data_in to an object array and keeps it so that it can log in again
        /// automatically after reconnecting.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);        
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);       
    }
}
