/*
 * Exposes a COM object that relays each call from a COM client to a session-based WCF service
 * channel. It turns Variant arguments into object arrays and hands results back as Variants.
 * Set_Appserver must run first to build the channel. ProgramLogin should follow, because its input
 * and the address are kept so that InicializaServer can rebuild the channel and log in again.
 * Service faults, timeouts and connection errors become COMException, though several methods
 * instead recover from a connection error by reinitialising once and repeating the call. Dispose
 * closes the channel, or aborts it when it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Net.NetworkInformation;
using Midas;
using KNmProyeBD.ServiceReference;
using KactusDiscovery;

namespace KNmProyeBD
{
    /// <summary>
    /// Methods take object where the service contract takes object[], so COM clients can pass
    /// Variant arrays; the class casts them before forwarding.
    /// </summary>
    [ComVisible(true)]
    [Guid("F415BE60-83D8-46F1-BFCE-A83E8E25B5AB")]
    public interface IKNmProye
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual publishes the class's own members through a dual interface, and the ProgId lets
    /// late-bound clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FEB295FF-E1A8-471A-A47D-F1B1E00A79F3")]
    [ProgId("KNmProyeBD.KNmProye")]
    public class KNmProye : IKNmProye, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text appended after the exception type name in the COMExceptions raised for
        /// timeouts and, in Generic and the methods after it, for connection errors.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmProye()
        {
        }
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs; a call made before then fails
        /// with a NullReferenceException inside the try and reaches the client as a COMException.
        /// </summary>
        private IProyeWcfService com;

        /// <summary>
        /// Last login input and output of ProgramLogin; InicializaServer replays g_data_in and
        /// overwrites g_data_out and g_Txterror on each reconnect.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address from the last Set_Appserver call, reused by InicializaServer to build a fresh
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Reconnects using the last address values and the last login input. Set_Appserver and
        /// ProgramLogin must each have run once. A login result of 1, or a connection error that
        /// ProgramLogin reports as text, counts as failure, and its error text is thrown to the client.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (1 == ProgramLogin(g_data_in, out g_data_out, out g_Txterror) || !string.IsNullOrEmpty(g_Txterror))
            {
                // Because callers reach this from inside a catch block, this COMException skips
                // their retry and goes straight to the client.
                throw new COMException(g_Txterror);
            }
        }
        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it has to be caught first; a
            // fault raised by the service is reported, not retried.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value, so the COM client receives a Null
                // Variant instead of an empty one.
                return (result == null ? DBNull.Value : result);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On connection loss the channel is rebuilt and the update is sent once more; an
                // exception from this second call leaves the method unwrapped, since it is thrown
                // inside a catch block.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null ? DBNull.Value : result);
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so a timeout is not retried.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before calling the service: a null CommandText becomes "", and
        /// Params always reaches the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "" and then, not being an array, is wrapped below, so the service
            // sees { "" }.
            if (Params is System.DBNull)
                Params = "";

            object[] arrParams;

            if (Params is object[])
                arrParams = ((object[])Params);
            else
            {
                // A single scalar is wrapped, e.g. Params = 5 gives arrParams = { 5 }; an array
                // that is already present is passed through as it is.
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to "" after the call, so any values the service writes back into
                // arrParams are not returned to the COM client.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other AS_ methods, a timeout here also reconnects and repeats the
                // read.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // The cast runs before the try, so a Data that is neither DBNull nor object[] throws
            // InvalidCastException to the client without a COMException wrapper.
            object[] arrData;

            // DBNull is replaced by { "" }; any other value must already be an object array.
            if (Data is System.DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
                arrData = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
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
                // Same single reconnect-and-retry as the other AS_ reads; a second failure
                // propagates as the raw WCF exception.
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
                // OwnerData is passed by reference to both the first attempt and the retry.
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

        public void AS_Execute(string ProviderName,
                                string CommandText,
                                ref object Params,
                                ref object OwnerData)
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
                // Connection loss is not retried here; it reaches the client as a COMException
                // that carries only the WCF message.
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

        #region IKNmProye Members
        /// <summary>
        /// The two values are kept so InicializaServer can rebuild the channel after a connection
        /// failure. Each call aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Abort discards the old channel at once and, unlike Close, does not throw when that
            // channel is faulted.
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            // Every later call, including the retries after InicializaServer, goes through this
            // new channel.
            this.com = new ServiceWrapper<IProyeWcfService>(host, port).Channel;
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer still has the input even when this
                // login fails.
                g_data_in = p_data_in;
                object[] pData;
                // The cast sits inside the try, so input that is not an array ends in the last
                // catch and becomes a COMException.
                int result = this.com.ProgramLogin((object[])p_data_in, out pData, out p_txtError);
                p_data_out = pData;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout errors do not throw here: the method returns 0, sets
                // p_data_out to 0 and puts the message in p_txtError, so callers must check the
                // text as well as the result.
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

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] arrDataIN;

            // Only DBNull is normalised, to { "" }; any other input must be an object array, and a
            // failed cast becomes a COMException through the last catch.
            if (pDataIN is System.DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else
                arrDataIN = (object[])pDataIN;

            try
            {
                object[] rData;
                int result = this.com.Generic(arrDataIN, out rData);
                pDataOUT = rData;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect; connection loss is reported with the type name
                // followed by Message.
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
        /// This method and the ones after it join the type name and the text with two spaces, and
        /// of them only EjecutarSQL retries after a connection error.
        /// </summary>
        public DateTime BuscarFechaServidor()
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
                com.ActualizarSalidas(pStCodProg);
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

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] rDataOUT;
                // pArrPrograma must be an object array; the service's output array is handed back
                // to the client as a Variant.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out rDataOUT);
                pDataOUT = rDataOUT;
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

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The integer result of the service is returned unchanged; input that is not an
                // array becomes a COMException through the last catch.
                return this.com.GenerarRMT((object[])pDataIN);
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
                // No value is returned; only exceptions tell the client that the call failed.
                com.AsignaEmpresa((object[])pDataIN);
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

        public int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] rDataOut;
                // Both out values come from the service; if this first attempt fails with a
                // connection error, the retry below assigns them.
                int result = this.com.EjecutarSQL((object[])pDataIN, out rDataOut, out pStError);
                pDataOUT = rDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // EjecutarSQL retries once on connection loss, after logging in again with the
                // stored credentials.
                InicializaServer();
                object[] rDataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out rDataOut, out pStError);
                pDataOUT = rDataOut;
                return result;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so a timeout is not retried.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region IDisposable Members

        void OnChannelFaulted(object sender, EventArgs e)
        {
          
        }
        public void Dispose()
        {
            // Nothing happens when Set_Appserver never ran, since no channel exists.
            if (this.com != null)
                {
                     IClientChannel channel = (IClientChannel)this.com;

                     // Close on a faulted channel throws CommunicationObjectFaultedException, so a
                     // faulted channel is aborted instead, while any other state gets an orderly
                     // Close.
                     if (channel.State == CommunicationState.Faulted)
                     {
                          channel.Abort();
                      }
                      else
                      {
                          channel.Close();
                      }
  
                 }
        }


        #endregion
    }
}
