/*
 * Exposes a COM class that forwards the AS_ data-provider calls and the named business operations
 * to a session-based WCF channel, turning COM variants into object arrays on the way.
 * Set_Appserver must run first, because it creates the channel every method uses. ProgramLogin
 * saves its input so that InicializaServer can rebuild the channel to the same server and port and
 * repeat that login. Several methods reconnect this way after a CommunicationException and retry
 * once. Most other failures reach the COM caller as COMException, though ProgramLogin returns 0
 * with the error text instead.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KGnTexprBD
{
    /// <summary>
    /// AutoDual makes COM build a dual class interface over every public member, so clients reach
    /// the AS_ methods, the business operations and Dispose by early or late binding, and create
    /// the object through the ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("138B59D2-3B5A-471E-8C72-2C8623ED056C")]
    [ProgId("KGnTexprBD.KGnTexpr")]
    public class KGnTexpr : IKGnTexpr, Midas.IAppServer, IDisposable
    {
        #region Declaración de variables
        /// <summary>
        /// Null until Set_Appserver runs; every forwarding call dereferences it inside its try
        /// block, so a call made earlier surfaces as a COMException.
        /// </summary>
        private ServiceReference.IKGnTexprWCF com;
        /// <summary>
        /// Last login input, replayed by InicializaServer after the channel is rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Out target for the repeated login in InicializaServer; it is only written.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the repeated login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_txtError;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused by InicializaServer to open a new
        /// channel to the same place.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        #endregion
        #region Declaración del mensaje cuando la reconexion a Appserver falla
        /// <summary>
        /// Appended to the exception type name when a timeout or communication failure is reported,
        /// with no separator in the AS_ methods and Generic and after two spaces elsewhere.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion
        #region Funciones del Appserver
        #region AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, object OwnerData)
        /// <summary>
        /// A null result is replaced by DBNull.Value so the COM caller gets a null variant instead
        /// of an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object value;
            try 
            {
                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (value == null)
                    return DBNull.Value;
                else
                    return value;
            }
             catch (FaultException ex)
            {
                // FaultException must be caught before CommunicationException because it derives
                // from it; it carries the service's own error message, so no reconnect is
                // attempted.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Rebuilds the channel, logs in again and repeats the call once; the retry sits
                // outside any try, so a second failure reaches the caller as the raw WCF
                // exception, not a COMException.
                InicializaServer();
                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (value == null)
                    return DBNull.Value;
                else
                    return value;
            }
            catch (TimeoutException ex)
            {
                // The channel is rebuilt for later calls, but this call is not repeated; the
                // caller gets a COMException and must send the updates again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, object Params, object OwnerData)
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                    string CommandText, ref object Params, ref object OwnerData)
        {
            object value;
            if (CommandText == null) CommandText = "";
            // Params is normalised to an object array: an array passes through, anything else
            // becomes its single element; for example DBNull becomes "" and then [""], and 5
            // becomes [5].
            if (Params as DBNull != null) Params = "";
            object[] lP;
            if ((Params is object[]) && (Params as DBNull == null))
                lP = (object[])Params;
            else
            {
            lP = new object[1];
            lP[0]=Params;
            }
            try
            {
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lP, ref OwnerData);
                // The caller's Params is set to an empty string after the call; whatever the
                // service returns through lP is not copied back.
                Params = "";
                return value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lP, ref OwnerData);
                Params = "";
                return value;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other methods, a timeout here also reconnects and retries once with
                // the same normalised lP.
                InicializaServer();
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lP, ref OwnerData);
                Params = "";
                return value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region AS_DataRequest (string ProviderName, object Data)
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // Data must be DBNull or an object array; the cast runs before the try block, so
            // another type fails with an InvalidCastException that is not wrapped. DBNull is sent
            // as [""].
            if (Data as DBNull == null)
                data = (object[])Data;
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // One reconnect and retry as in AS_ApplyUpdates; a timeout is reported without
                // rebuilding the channel.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region AS_GetProviderNames()
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region AS_GetParams (string ProviderName, ref object OwnerData)
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region    AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) 
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region    AS_Execute(string ProviderName, string CommandText, object Params, ref object OwnerData)
        /// <summary>
        /// Unlike the other AS_ methods, a communication failure is not retried: it is rethrown
        /// with its message and the channel is not rebuilt here.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #endregion
        #region Funciones de Kactus
        /// <summary>
        /// Returns the service result; InicializaServer treats 1 as a failed login. Communication
        /// failures and timeouts are not thrown: the caller gets 0, the error text, and a boxed 0
        /// as output.
        /// </summary>
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            
            try
            {
                // Saved before the cast, so input that is not an object array is still kept and
                // fails again with a COMException when InicializaServer replays it.
                this.g_data_in = p_data_in;
                object[] lDataIN = (object[])p_data_in;
                object[] lDataOUT;
                int lRes = com.ProgramLogin(lDataIN, out lDataOUT, out p_txtError);

                p_data_out = lDataOUT;
                return lRes;
              
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lData;
            // DBNull input is sent as [""]; as in AS_DataRequest, the cast happens before the try
            // block.
            if (pDataIN as DBNull == null)
                lData = (object[])pDataIN;
            else
            {
                lData = new object[1];
                lData[0] = "";
            }
            try
            {
                object[] data;
                int lRes = com.Generic(lData, out data);
                pDataOUT= data;
                return lRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: communication failures and timeouts both end in a
                // COMException with the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Like ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa, every
        /// failure becomes a COMException and the channel is never rebuilt.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,   out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a non-array argument reaches the caller as
                // a COMException naming InvalidCastException.
                object[] lArrPrograma = (object[])pArrPrograma;
                object[] lDataOUT;
                com.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOUT);
                pDataOUT = lDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
           
        }
        
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] lDataIN = (object[])pDataIN;
                return com.GenerarRMT(lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
           
        }

        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] lDataIN = (object[])pDataIN;
                com.AsignaEmpresa(lDataIN);
            }
             catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] lDataIN;
            object[] lDataOUT;
            int lResult;
            try
            {
                lDataIN = (object[])pDataIN;
                lResult = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return lResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and repeats the request once, casting the original argument again.
                InicializaServer();
                lDataIN = (object[])pDataIN;
                lResult = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return lResult;
            }
            catch (TimeoutException ex)
            {
                // As in AS_ApplyUpdates, the channel is rebuilt but the statement is not repeated;
                // the caller decides whether to run it again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        #endregion
        #region InicializaServer()
        /// <summary>
        /// The order matters: the new channel must exist before ProgramLogin uses it, and since the
        /// contract uses sessions the login is replayed with g_data_in on the new session. Only a
        /// result of 1 throws; if the login itself hits a communication failure, ProgramLogin
        /// returns 0 and the caller's retry proceeds.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_servidor, g_puerto);
            
            if(ProgramLogin(g_data_in, out g_data_out, out g_txtError)==1)
                throw new COMException(g_txtError);
        }
        #endregion
        #region Set_Appserver(string pStServidor, string pStPuerto)
        /// <summary>
        /// Stores the endpoint for later reconnects and replaces com; the previous channel is not
        /// closed here, since only Dispose closes or aborts the current one.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<ServiceReference.IKGnTexprWCF>(pStServidor,pStPuerto).Channel;

        }
        #endregion
        #region OnChannelFaulted(object sender, EventArgs e)
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because Close throws on a faulted WCF channel; otherwise
        /// Close ends the session. Nothing happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
        }
        #endregion
    }
}
