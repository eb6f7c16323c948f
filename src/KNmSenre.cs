/*
 * Exposes a COM object that relays each call from a COM client to a session-based WCF service,
 * through both the Midas.IAppServer methods and IKNmSenre. Set_Appserver must run first to build
 * the channel held in com. ProgramLogin comes next, and its input is kept so that InicializaServer
 * can later rebuild the channel and log in again. Several calls answer a CommunicationException
 * with that reconnect and one retry, and AS_GetRecords also does so for a timeout. Other failures
 * in the wrapped calls are rethrown as COMException, except that ProgramLogin reports a lost
 * connection or timeout through its return value. COM-side values such as DBNull or single items
 * are turned into the object arrays the contract expects, and Dispose closes or aborts the
 * channel.
 */
using System; 
using System.ServiceModel; 
using KactusDiscovery;
using System.Runtime.InteropServices;
namespace KNmSenreBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9507C710-F11B-42af-BA96-368A4BF0BC46")]
    [ProgId("KNmSenreBD.KNmSenre")]
    public class KNmSenre : IKNmSenre, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, so a service call made earlier raises
        /// NullReferenceException, which the general catch turns into a COMException. A new channel
        /// replaces it on each reconnect.
        /// </summary>
        KNmSenreBD.ServiceReference.IKNmSenreWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output and error text of a replayed login. Only g_Txterror is read, as the
        /// COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Sends a delta for the named provider and returns the server's result, reconnecting and
        /// resending once after a lost connection.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object ApplyUpdates;
            try
            {
                ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,ref OwnerData);
                // A null result goes back as DBNull.Value, which COM sees as a null variant rather
                // than a missing object.
                if (ApplyUpdates == null)
                    return System.DBNull.Value;
                return ApplyUpdates;

            }
            catch (FaultException exc)
            {
                // FaultException derives from CommunicationException, so this clause has to stay
                // before the next one. A service-side fault is reported with its message and does
                // not trigger a reconnect.
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                // Only one resend is made; an exception it raises leaves this catch block without
                // being wrapped in a COMException.
                InicializaServer();
                ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ApplyUpdates == null)
                    return System.DBNull.Value;
                return ApplyUpdates;
            }
            catch (TimeoutException exc)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The type name is followed directly by the message with no separator, for example
                // "System.InvalidCastException" and then the text.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

         /// <summary>
         /// Appended to the exception type name when a timeout, or in some methods a lost
         /// connection, is reported to the client.
         /// </summary>
         string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Fetches records from the named provider after turning the COM-side command text and
        /// parameters into the forms the contract expects.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null text from a COM caller is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull is replaced by an empty string, which is then wrapped below, so the service
            // receives { "" }.
            if (Params is System.DBNull)
                Params = "";
            object[] sParams;
            // The contract takes object[], so an array is passed as it is and any other value is
            // wrapped, e.g. Params = 5 is sent as { 5 }.
            if (Params is object[])
            {
                sParams = (object[])Params;
            }
            else
            {
                sParams = new object[1];
                sParams[0] = Params;
            }
 
              object GetRecords;

            try
            {
                 GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                 // Params is reset to an empty string on success, so the caller's ref argument
                 // never gets back the array that was sent or any values the service wrote into
                 // sParams.
                 Params = "";
                 return GetRecords;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return GetRecords;
            }
            catch (TimeoutException )
            {
                // A timeout here gets the same reconnect and single retry as a lost connection.
                InicializaServer();
                GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return GetRecords;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] sData;
            // DBNull becomes { "" }, and any other value must already be an object[]. This cast
            // runs outside the try, so a non-array raises InvalidCastException rather than a
            // COMException.
            if (!(Data is System.DBNull))
                sData = (object[])Data;
            else
            {
                 sData = new object[1];
                 sData[0] = "";
              }
            try
            {
                return com.AS_DataRequest(ProviderName, sData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, sData);
            }
                
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Takes no input. A lost connection gets one reconnect and retry, and other failures
        /// become a COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by ref, so values the service writes into it reach the caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and OwnerData go to the service unchanged, with no DBNull or array
                // conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                // Unlike the other AS_ calls, a lost connection is not followed by a reconnect
                // here; it is reported with the exception message only.
                throw new COMException(exc.Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Creates the object with no channel, so COM clients must call Set_Appserver before any
        /// service call.
        /// </summary>
        public KNmSenre() { }
 
        /// <summary>
        /// Restores a usable session after a lost connection. It builds a new channel from the
        /// stored server and port and repeats the last login, because the contract requires a
        /// session and a new channel does not carry the earlier one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // The login call also overwrites g_data_out and g_Txterror. ProgramLogin also returns 1
            // when it cannot reach the server, so such a reconnect throws here too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);        
        }

        /// <summary>
        /// Stores the address before building the channel, so later reconnects reuse exactly these
        /// values.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            // The previous channel, often faulted, is aborted before it is replaced.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The proxy returned by Channel is also an IClientChannel, which the abort above and
            // Dispose depend on.
            com = new ServiceWrapper<KNmSenreBD.ServiceReference.IKNmSenreWCF>(servidor, puerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the service result code. On a lost connection or a timeout it returns 1, a failed
        /// login, with the exception text in p_txtError and 0 in p_data_out, instead of throwing.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays this input
                // even if the login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the last catch turns
                // into a COMException with its message only.
                Object[] data_in = (Object[])p_data_in;
                Object[] data_out;
                // The service's code is returned as it is, and InicializaServer treats a value of
                // 1 as a failed login.
                int ProgramLogin = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return ProgramLogin;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Runs the generic service call. A DBNull input is sent as { "" }, any other input must be
        /// an object[] cast outside the try, and lost connections are not retried.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] sDataIN;
            if (!(pDataIN is System.DBNull))
                sDataIN = (object[])pDataIN;
            else
            {
                sDataIN = new object[1];
                sDataIN[0] = "";
            }
            try
            {
                 object[] pDataOUTC;
                int Generic = com.Generic(sDataIN, out pDataOUTC);
                // A local object[] is needed because an out parameter of type object cannot be
                // passed where the contract expects out object[].
                pDataOUT = pDataOUTC;
                return Generic;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Returns the server's date and time. No failure here leads to a reconnect, and the
        /// messages put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array program list reaches the client as a
                // COMException naming InvalidCastException.
                var data_in = (Object[])pArrPrograma;
                Object[] pDataOUTTEMP;
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out pDataOUTTEMP);
                pDataOUT = pDataOUTTEMP;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
       
        /// <summary>
        /// Returns the service's int result for the given array, without reconnecting on any
        /// failure.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] sDataIN = (Object[])pDataIN;
                return com.GenerarRMT(sDataIN);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            }

        /// <summary>
        /// Sends the array to the service with no result, reporting failures the same way as
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] sDataIN = (Object[])pDataIN;
                com.AsignaEmpresa(sDataIN);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Runs an SQL request, making one reconnect and retry after a lost connection.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                var sDataIN = (Object[])pDataIN;
                object[] pDataOutTempo;
                var iReturn = com.EjecutarSQL(sDataIN, out pDataOutTempo, out pStError);
                pDataOUT = pDataOutTempo;
                return iReturn;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because variables declared in the try block are out of
                // scope in the catch.
                var sDataIN = (Object[])pDataIN;
                object[] pDataOutTempo;
                var iReturn = com.EjecutarSQL(sDataIN, out pDataOutTempo, out pStError);
                pDataOUT = pDataOutTempo;
                return iReturn;
            }
            catch (TimeoutException exc)
            {
                // The server may still be executing the statement, so it is not sent again.
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void Dispose()
        {
            if (com != null)
            {
                var channel = (IClientChannel)com;

                // Closing a faulted channel throws, so a faulted channel is aborted instead and a
                // channel in any other state is closed normally.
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
    }
}
