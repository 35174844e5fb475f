/*
 * Exposes a remote service to COM clients through a class that forwards each call to a session
 * channel and reports most failures as COMException. Set_Appserver must run first, since it stores
 * host and port and creates the channel; ProgramLogin then stores its input so the session can be
 * rebuilt later. On a CommunicationException several calls rebuild the channel and log in again
 * through InicializaServer, then repeat the call once, while the rest only report the error. COM
 * variants arrive as object, so inputs are unwrapped into object[] before reaching the channel,
 * and in some calls DBNull becomes a one-element array holding an empty string.
 */
#pragma warning disable 1591

namespace KNmRconcBD
{
    using System;
   
    //Comunicación con el servidor
    using System.ServiceModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AutoDual publishes the public members as a dual class interface, so COM clients can reach
    /// them both by name and through the vtable under this ProgId.
    /// </summary>
    [ComVisible(true)]   
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("790449DA-832A-4877-977E-11379AE79D22")]
    [ProgId("KNmRconcBD.KNmRconc")]
    public class KNmRconc:IKNmRconc,Midas.IAppServer,IDisposable
    {
        /// <summary>
        /// Session channel to the service: null until Set_Appserver runs, replaced on every
        /// reconnect, and closed or aborted by Dispose.
        /// </summary>
        ServiceReference.IKNmRconcWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to open a new session
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Out values of the replayed login; g_Txterror becomes the COMException text when that
        /// login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused on reconnect.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Inactivity notice appended to the exception type name when a call times out or, in some
        /// methods, when communication fails.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A null result is turned into DBNull.Value, so the COM caller gets a DBNull variant
        /// instead of an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Result;

            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null) return System.DBNull.Value;
                else return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // This clause stays before CommunicationException because FaultException derives
                // from it; faults raised by the service pass through with their message only and
                // never trigger a reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Rebuilds the channel and session, then repeats the call once; an exception from
                // this retry is not handled by the sibling catch clauses and reaches the caller
                // unwrapped.
                InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null) return System.DBNull.Value;
                else return Result;
            }
            catch (System.TimeoutException ex)
            {
                // Reconnects so the next call finds a fresh session, but this call still fails
                // with the inactivity notice.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" directly followed by its message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, 
            int Options, string CommandText,
            ref object Params, ref object OwnerData)
        {
            object[] ParamsInArray;

            // A null CommandText is replaced by "" so a string is always sent.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "" and then falls into the wrapping branch below, so the service
            // receives [""].
            if (Params is System.DBNull)
                Params = "";

            // An object[] is passed as it is; any other single value is wrapped as the only
            // element, e.g. 5 becomes [5].
            if (Params is object[] && !(Params is System.DBNull))
                ParamsInArray = (object[])Params;
            else
            {
                ParamsInArray = new object[1];
                ParamsInArray[0] = Params;
            }

            object Result;

            try
            {
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,CommandText, ref ParamsInArray, ref OwnerData);
                // Params is reset to "" after every successful call, so the caller's ref variable
                // does not carry back the array the service received by ref.
                Params = "";
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsInArray, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (System.TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and retries the call instead
                // of failing it.
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsInArray, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataInArray;

            // The cast runs before the try block, so a value that is neither DBNull nor object[]
            // raises InvalidCastException directly, without the COMException wrapping.
            if (!(Data is System.DBNull))
                DataInArray = (object[])Data;
            else
            {
                DataInArray = new object[1];
                DataInArray[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, DataInArray);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataInArray);
            }
            catch (System.TimeoutException ex)
            {
                // Timeouts are reported with the inactivity notice and are not retried.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // Same single retry after reconnect as the other provider calls; a second failure
                // escapes unwrapped.
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // OwnerData is passed by ref again on the retry, so the caller sees whatever the
                // second call returned.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row,
            int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // Row is forwarded as received, with no DBNull or array conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
      
        /// <summary>
        /// Unlike the other provider calls, a communication failure here does not reconnect; it
        /// only reports the message, while Params and OwnerData come back through the ref arguments
        /// on success.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, 
                        ref object Params,ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params,ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Creates no channel; Set_Appserver must be called before any service method, otherwise
        /// com is null and the resulting NullReferenceException surfaces as a COMException through
        /// the general catch.
        /// </summary>
        public KNmRconc()
        {
        }

        /// <summary>
        /// Order matters: a new channel first, then login with the stored input. A result of 1,
        /// which ProgramLogin also returns on its own communication or timeout failure, throws with
        /// the error text, so the caller's retry never runs.
        /// </summary>
        void InicializaServer() 
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The old channel is aborted rather than closed, so a faulted channel does not throw
            // while being replaced.
            if (this.com != null)
                ((System.ServiceModel.ICommunicationObject)(this.com)).Abort();
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmRconcWCF>(host, port).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a failed login leaves the data that
                // InicializaServer replays.
                this.g_data_in = p_data_in;
                object[] DataInArray = (object[])p_data_in;
                object[] DataOut;
                int Result = com.ProgramLogin(DataInArray, out DataOut, out p_txtError);
                p_data_out = DataOut;
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures do not throw: they return 1 with p_data_out
                // set to 0 and the exception text as the error, the same shape as a refused login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.Exception ex)
            {
               throw new COMException(ex.Message);
            }
        }
        
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataInArray;
            
            // DBNull becomes [""]; any other value must be an object[], and this cast happens
            // outside the try block.
            if (pDataIN is System.DBNull)
            {
                DataInArray = new object[1];
                DataInArray[0] = "";
            }
            else
                DataInArray = (object[])pDataIN;

            try
            {
                object[] DataOut;
                int Result = com.Generic(DataInArray, out DataOut);
                pDataOUT = DataOut;
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here; a communication failure is reported with the inactivity
                // notice, exactly like a timeout.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From here on, two spaces separate the type name from the message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                 throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


            
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Reports failures the same way as BuscarFechaServidor and never reconnects.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma,
                           string pStParams,
                           string pStTipUsua, 
                           string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try, so a non-array argument is reported as a wrapped
                // COMException by the general catch.
                object[] DataInArray = (object[])pArrPrograma;
                object[] DataOut;
                com.BuscarPathProgramaArreglo(DataInArray, pStParams, pStTipUsua, pStCodUsua, out DataOut);
                pDataOUT = DataOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result as it is; there is no DBNull handling, so
                // DBNull fails the cast.
                object[] DataInArray = (object[])pDataIN;
                return com.GenerarRMT(DataInArray);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] DataInArray = (object[])pDataIN;
                // Same conversion and error reporting as GenerarRMT, with no result returned.
                com.AsignaEmpresa(DataInArray);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel is aborted because closing it would throw; otherwise it is closed
        /// gracefully so the session ends normally.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)(this.com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(this.com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.ICommunicationObject)(this.com)).Close();
                }
            }
        }

        /// <summary>
        /// Follows the AS_ApplyUpdates pattern: one retry after reconnect on a communication
        /// failure, and reconnect then throw on a timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] DataInArray = (object[])pDataIN;           
                object[] DataOut;                
                int Result = com.EjecutarSQL(DataInArray, out DataOut,out pStError);
                pDataOUT = DataOut;
                return Result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();                
                // The input is cast again because the variables declared in the try block are out
                // of scope in this catch.
                object[] DataInArray = (object[])pDataIN;
                object[] DataOut;
                int Result = com.EjecutarSQL(DataInArray, out DataOut, out pStError);
                pDataOUT = DataOut;
                return Result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();                
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
            
        private void OnChannelFaulted(object sender, EventArgs e)
		{
		}    
    }
#pragma warning restore 1591
}
