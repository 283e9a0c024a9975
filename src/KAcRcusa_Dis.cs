/*
 * Exposes a session-based WCF service to COM clients. KAcRcusa forwards each provider call (AS_*)
 * and each business call to the one channel in com, converting COM variants such as DBNull or
 * single values into the object[] shapes the service contract expects. Set_Appserver must run
 * first to create the channel, and ProgramLogin should follow, because its input is kept and
 * replayed whenever a call reconnects. Errors are mostly rethrown as COMException, while some
 * methods reconnect through InicializaServer and repeat the call once. Dispose closes the channel,
 * or aborts it when it has faulted.
 */
using Midas;

using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using KactusDiscovery;
using KAcRcusaBD.ServiceReference;

namespace KAcRcusaBD
{
    /// <summary>
    /// COM-visible contract under a fixed GUID that holds the login and business operations. The
    /// AS_ provider methods are not listed here, but reach COM through the class's dual interface
    /// and through IAppServer.
    /// </summary>
    [Guid("1FF5014B-8AD1-4069-801F-1477DFB4A012"), ComVisible(true)]
    public interface IKAcRcusa
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out System.String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out System.String pStError);
    }

    /// <summary>
    /// AutoDual exposes every public method of the class, including the AS_ methods, to both
    /// early-bound and late-bound COM clients, and the ProgId lets them create it by name. One
    /// instance owns one channel plus the saved login data.
    /// </summary>
    [Guid("7584C6AB-6E24-4190-85A6-D07A5ECD0785"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KAcRcusaBD.KAcRcusa"), ComVisible(true)]
    public class KAcRcusa : IKAcRcusa, IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a call times out or loses its connection.
        /// The first methods join them with no separator, so the result reads
        /// "System.TimeoutException" followed directly by this text. BuscarFechaServidor and the
        /// methods after it put two spaces in between.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Current WCF proxy. It stays null until Set_Appserver runs and is replaced on every
        /// reconnect, so no other code should hold on to an old reference.
        /// </summary>
        IKAcRcusaWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. It stays null if
        /// ProgramLogin was never called.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two receive the replayed login's outputs. Only g_Txterror is read afterwards, as
        /// the message when the replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Connection arguments from the last Set_Appserver call, which InicializaServer passes
        /// back unchanged.
        /// </summary>
        string g_valueA;
        string g_valueB;



        /// <summary>
        /// Reconnect step that runs inside catch blocks. It rebuilds the channel from the saved
        /// arguments and logs in again with the saved input. Both steps are needed because the
        /// contract requires a session, and a new channel starts a session that has no login. Any
        /// exception thrown here goes straight to the COM caller, unwrapped by the sibling catch
        /// clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a result of 1 counts as failure. ProgramLogin returns 0 when the new channel
            // cannot reach the server, so in that case the retry still runs, and its own exception
            // propagates.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The values are kept so that InicializaServer can build a fresh channel after a drop.
        /// Each call aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKAcRcusaWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This method retries once after a communication failure. The retry runs outside any try
        /// block, so a second failure reaches the COM caller as the raw WCF exception rather than
        /// as a COMException. A timeout is not retried, since the server may already have applied
        /// the updates; it is reported together with the inactivity message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object varRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so the COM caller receives a null
                // variant. The retry below does the same.
                if (varRetorno == null)
                    return DBNull.Value;
                return varRetorno;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must come
                // first. As a result, faults raised by the server are reported with their message
                // only and never trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and repeats the call once with the same Delta and OwnerData.
                // ErrorCount and OwnerData end up holding whatever the successful call assigned.
                InicializaServer();
                object varRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (varRetorno == null)
                    return DBNull.Value;
                return varRetorno;
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Catches every other exception and prefixes its type name. For example, if
                // Set_Appserver was never called, com is null and the caller gets
                // "System.NullReferenceException" followed by the message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes "", which then falls into the single-value branch below, so the
            // service receives {""}.
            if (Params is DBNull)
                Params = "";
            object[] varTmpParams;
            // An object[] is passed through as it is, and any other value is wrapped. For example,
            // Params = 7 is sent as {7}.
            if (Params is object[])
            {
                varTmpParams = (object[])Params;
            }
            else
            {
                varTmpParams = new object[1]; varTmpParams[0] = Params;
            }
            try
            {                
                object varRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varTmpParams, ref OwnerData);
                // The array the service hands back by ref is not returned: the caller's Params is
                // always left as "" after a successful call.
                Params = "";
                return varRetorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object varRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varTmpParams, ref OwnerData);
                Params = "";
                return varRetorno;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other provider calls, a timeout here also reconnects and repeats the
                // read once. A second failure in either retry path reaches the caller unwrapped.
                InicializaServer();
                object varRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref varTmpParams, ref OwnerData);
                Params = "";
                return varRetorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike AS_GetRecords, this one and the next three reconnect only after a communication
        /// failure. A timeout is reported to the caller together with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] varTmpData;
            // Any Data other than DBNull must already be an object[]. The cast runs before the try
            // block, so a value of another type surfaces as an unwrapped InvalidCastException.
            // DBNull is sent as {""}.
            if (Data is DBNull == false)
            {
                varTmpData = (object[])Data;
            }
            else
            {
                varTmpData = new object[1];
                varTmpData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, varTmpData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, varTmpData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData makes a round trip by ref. After a retry, the caller sees the value
                // set by the second call.
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as it is, with no array conversion, unlike Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData are updated only when this call succeeds, because no path
                // repeats it.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike every other call here, a communication failure neither reconnects nor
                // adds the inactivity text. Only the WCF message is passed on.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // Saved before the call, so a later reconnect replays this input even when this
                // first login fails or the cast below throws.
                g_data_in = p_data_in;
                object[] varTmpOut;
                // The cast sits inside the try block. A non-array input causes an
                // InvalidCastException, which is reported through the final catch with its message
                // only. Null passes through as a null array.
                int varResult = com.ProgramLogin((object[])p_data_in, out varTmpOut, out p_txtError);
                p_data_out = varTmpOut;
                return varResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection is reported by returning 0, not by an exception. p_data_out is
                // a boxed 0 rather than an array, and p_txtError holds the WCF message.
                // InicializaServer treats this as a successful login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                //Aceptarlo sin error, ya que puede ser un error de programación, por tanto,
                //no existe conexión con el servidor de aplicaciones y para usarlo en el programa que llama,
                //como si no se hubiera realizado la conexión con el servidor de aplicaciones
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the type name is dropped here, so only the message
                // text reaches COM.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] varTmpIn;
            // DBNull is sent as {""}. Any other value must be an object[] and is cast outside the
            // try block.
            if (pDataIN is DBNull)
            {
                varTmpIn = new object[1];
                varTmpIn[0] = "";
            }
            else
            {
                varTmpIn = (object[])pDataIN;
            }
            try
            {
                object[] varTmpOut;
                int varResult = com.Generic(varTmpIn, out varTmpOut);
                pDataOUT = varTmpOut;
                return varResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects. Communication failures and timeouts produce the same
                // type-name-plus-inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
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
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From this method on, two spaces separate the type name from the text. For
                // example: "System.ServiceModel.CommunicationException  " followed by Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrSalida;
                // The cast runs inside the try block. A non-array pArrPrograma is therefore
                // reported as "System.InvalidCastException  " plus its message, and pDataOUT is
                // never assigned.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrSalida);
                pDataOUT = arrSalida;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // A null pDataIN casts to a null array and is sent as null. Any other non-array
                // value is reported through the final catch.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Same wrapping pattern as GenerarRMT, with no return value and no retry.
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// This is the only non-provider call that retries after a communication failure. The retry
        /// repeats the cast and runs unguarded, so a second failure is not wrapped. A timeout is
        /// not retried, since the server may already have run the statement.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out object pDataOUT, out String pStError)
        {
            object[] arrSalida;
            Int32 iResultado;
            try
            {
                // This first cast is guarded, so a non-array input becomes a COMException with the
                // type name prefixed.
                iResultado = com.EjecutarSQL((Object[])pDataIN, out arrSalida, out pStError);
                pDataOUT = arrSalida;
                return iResultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                iResultado = com.EjecutarSQL((Object[])pDataIN, out arrSalida, out pStError);
                pDataOUT = arrSalida;
                return iResultado;
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel must be aborted, because Close on a faulted WCF channel throws.
        /// Otherwise, Close ends the session in an orderly way. com is not cleared, so any call
        /// after Dispose goes to the closed channel.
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
    }
}
