/*
 * Exposes a WCF session service to COM clients. Each member forwards to one channel held in com,
 * turns COM variants such as DBNull into the object arrays the contract expects, and rethrows
 * failures as COMException. Set_Appserver must run first to build the channel. ProgramLogin stores
 * its input so that InicializaServer can rebuild the channel from the stored server and port and
 * log in again. Several calls use that path to reconnect and retry once, while the others report a
 * fixed inactivity message. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
namespace KNmDcadoBD
{
     [ComVisible(true)]
     [ClassInterface(ClassInterfaceType.AutoDual)]
     [Guid("DB35CEA1-4EE5-4F15-898A-ED261BE51FFA")]
      [ProgId("KNmDcadoBD.KNmDcado")]
    public class KNmDcado :IDataBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Set_Appserver replaces this channel. Every forwarding method reads it at call time, so a
        /// retry after InicializaServer goes through the newly built channel.
        /// </summary>
        private KNmDcadoBD.ServiceReference.IKNmDcadoWCF com;
        /// <summary>
        /// Fixed user-facing text sent in place of the exception's own message when a call times
        /// out. Most bridge methods without a retry also use it for communication failures.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
       
        public KNmDcado()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then repeats the last login with
        /// the stored input, so the new session is logged in before the caller retries. A login
        /// result of 1 becomes a COMException carrying the service's error text. A communication
        /// failure or timeout during this login makes ProgramLogin return 0, so the retry still
        /// goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new System.Runtime.InteropServices.COMException(g_Txterror));
            }
        }

        #region IAppServer Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result becomes DBNull.Value, which COM interop marshals as a null variant
                // rather than an empty one.
                object lObjeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(lObjeto == null)
                {
                    return DBNull.Value;
                }
                return lObjeto;
            }
          
           catch (System.ServiceModel.FaultException fe)
           {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one. Otherwise errors reported by the service would trigger a
                // reconnect and retry.
                throw new System.Runtime.InteropServices.COMException(fe.Message);
           }
           catch(System.ServiceModel.CommunicationException)
           {
               // Reconnects, logs in again and retries once. An exception thrown by the retry is
               // not caught by this method's other handlers, so it reaches the caller unconverted.
               InicializaServer();
               object lObjeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
               if(lObjeto == null)
               {
                   return DBNull.Value;
               }
               return lObjeto;
           }
            	 
           catch(System.TimeoutException)
           {
               // TimeoutException is not a CommunicationException, so it needs its own handler to
               // get the same reconnect and retry.
               InicializaServer();
               object lObjeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
               if(lObjeto == null)
               {
                   return DBNull.Value;
               }
               return lObjeto;
           }
            catch (System.Exception ex)
            {
                // The message is the exception type's full name followed directly by its message
                // with no separator, for example System.InvalidCastException joined to the cast
                // error text.
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                    string CommandText, ref object Params, ref object OwnerData)
        {

            // A null CommandText is forwarded as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            // The service takes Params as an object array. DBNull is first turned into an empty
            // string and then wrapped, giving a one-element array holding an empty string. Any
            // other non-array value is wrapped the same way, so 5 becomes an array holding 5. An
            // array passes through unchanged.
            object[] lparams;
            if (Params is object[] && !(Params is DBNull))
            {
                lparams = (object[])Params;
            }
            else
            {
                lparams = new object[1];
                lparams[0] = Params;
            }
            
            try
            {
                object lRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                // Params is set to an empty string after the call, so values the service writes
                // back into lparams are not returned to the COM caller.
                Params = "";
                return lRetorno;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object lRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return lRetorno;
            }
            catch(System.TimeoutException)
            {
                InicializaServer();
                object lRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return lRetorno;
            }
            catch (System.Exception ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lData;
            
            // DBNull becomes a one-element array holding an empty string, and anything else is
            // cast to object[]. The cast runs before the try block, so a non-array value escapes
            // as InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                lData = (object[])Data;
            }
            else
            {
                lData = new object[1];
                lData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, lData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // This call is retried after a communication failure only. A timeout is reported
                // with the inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lData);
            }
            catch (System.TimeoutException ex)
            {
                // The exception text is replaced by the fixed inactivity message.
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad));
            }
            catch (System.Exception ex)
            {
                
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // Same pattern as AS_DataRequest: reconnect and retry once on communication
                // failure, but report a timeout with the inactivity message.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad));
            }
            catch (System.Exception ex)
            {              
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
      
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                // Retries once through the rebuilt channel with the same ProviderName and
                // OwnerData reference.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad));
            }
            catch (System.Exception ex)
            {
                
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad));
            }
            catch (System.Exception ex)
            {
                
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch(System.ServiceModel.CommunicationException ce)
            {
                // Unlike the other app-server calls, a communication failure here is not retried.
                // It becomes a COMException carrying only the exception's message.
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad));
            }
             catch (System.Exception ex)
            {
                
                throw (new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message));
            }
        }
        #endregion

        #region IDataBridge Members
        /// <summary>
        /// Login input from the latest ProgramLogin call, which InicializaServer replays after
        /// reconnecting.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// The automatic re-login writes its output and error text into these two fields.
        /// g_Txterror becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the latest Set_Appserver call, passed back to it when the channel
        /// is rebuilt.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and call so that a later reconnect can repeat this same
                // login.
                g_data_in = p_data_in;
                // The input must be an object array. Otherwise the cast fails inside the try block
                // and reaches the caller as a COMException with the message only, without the type
                // name.
                object[] pData_in = (object[])p_data_in;
                object[] pdata_out;
                int r = com.ProgramLogin(pData_in, out pdata_out, out p_txtError); 
                p_data_out = pdata_out;
                return r;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
             catch (System.ServiceModel.CommunicationException ce)
            {  
                // Communication failures and timeouts are not thrown. The method returns 0, sets
                // the output to the integer 0 and passes the exception message back as error text.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (System.TimeoutException tm)
            {               
                p_data_out = 0;
                p_txtError = tm.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// Aborts the previous channel and replaces it. Every later call goes through the new
        /// channel.
        /// </summary>
        public void Set_Appserver(string pServidor, string pPuerto)
        {
            // Stored so that InicializaServer can call this method again with the same values.
            g_servidor = pServidor;
            g_puerto = pPuerto;
            // The old channel is aborted rather than closed, so replacing a faulted channel does
            // not throw here.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The new channel is later cast to IClientChannel by this method and by Dispose.
            com = new ServiceWrapper<KNmDcadoBD.ServiceReference.IKNmDcadoWCF>(pServidor, pPuerto).Channel;

               
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ldataIn;
            // DBNull becomes a one-element array holding an empty string. Other input is cast
            // outside the try block, so a non-array value escapes as InvalidCastException.
            if(pDataIN is DBNull)
            {
                ldataIn = new object[1];
                ldataIn[0] = "";
            }
            else
            {
                ldataIn = (object[])pDataIN;
            }
            try
            {
                object[] pData;
                int r = com.Generic(ldataIn, out pData);
                pDataOUT = pData;
                return r;
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
             catch (System.ServiceModel.CommunicationException ce)
            {
                // Generic does not reconnect. A communication failure and a timeout are both
                // reported as the exception type name followed directly by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + MensajeInactividad);
            }
            
            catch (System.TimeoutException tm)
            {
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + MensajeInactividad);
            } 
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
             catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
             catch (System.ServiceModel.CommunicationException ce)
            {
                // From this method on, the type name and the text are joined with two spaces, for
                // example System.TimeoutException, two spaces, then the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tm)
            {               
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + "  " + MensajeInactividad);
            } 
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tm)
            {               
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + "  " + MensajeInactividad);
            } 
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try block, so a non-array input reaches COM as a
                // COMException whose message starts with System.InvalidCastException.
                object[] plArrayPrograma = (object[])pArrPrograma;
                object[] plDataOUT;
                com.BuscarPathProgramaArreglo(plArrayPrograma,pStParams,pStTipUsua,pStCodUsua,out plDataOUT);
                pDataOUT = plDataOUT;
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
             catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tm)
            {               
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + "  " + MensajeInactividad);
            } 
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same cast and error mapping as BuscarPathProgramaArreglo. The service's integer
                // result is returned unchanged.
                object[] lObjetoData = (object[])pDataIN;
                return com.GenerarRMT(lObjetoData);
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
             catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tm)
            {               
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + "  " + MensajeInactividad);
                 
            } 
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // There is no reconnect here. A lost connection or a timeout is reported with the
                // inactivity message.
                object[] lDataIN = (object[])pDataIN;
                com.AsignaEmpresa(lDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tm)
            {               
                throw new System.Runtime.InteropServices.COMException(tm.GetType().FullName + "  " + MensajeInactividad);
            } 
             catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lDataIN = (object[])pDataIN;
                object[] lDataOUT;
                int r = com.EjecutarSQL(lDataIN,out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return r;
            }
            catch (System.ServiceModel.FaultException fe)
            {                
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The input is cast again because the locals declared in the try block are out of
                // scope in this handler. The retry goes through the channel that InicializaServer
                // rebuilt.
                InicializaServer();
                object[] lDataIN = (object[])pDataIN;
                object[] lDataOUT;
                int r = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return r;
            }
            catch (System.TimeoutException) 
            { 
                // A timeout also reconnects and retries once, as in AS_ApplyUpdates and
                // AS_GetRecords.
                InicializaServer();
                object[] lDataIN = (object[])pDataIN;
                object[] lDataOUT;
                int r = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return r;
            }
             catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted instead. A null
        /// channel, when Set_Appserver was never called, is skipped.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }

                channel.Close();
            }
        }

        #endregion
    }
}
