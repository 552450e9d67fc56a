/*
 * Exposes a remote service to COM callers by forwarding each call over a WCF channel and
 * converting most failures into a COMException or an error status. Set_Appserver builds the
 * channel and remembers its URL and service name. ProgramLogin then sends login data and keeps it,
 * so InicializaServer can later rebuild the channel and log in again with the same data. When a
 * call hits a CommunicationException or TimeoutException, the method does one of three things:
 * reconnects and retries once, reports the fixed inactivity message, or returns an error status.
 * Arguments arrive as object and are cast to object[] before sending, and Dispose closes or aborts
 * the channel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCtcovBD.ServiceReference;

namespace KNmCtcovBD
{
    /// <summary>
    /// AutoDual exposes the public members through a dual class interface for both late- and
    /// early-bound COM callers. The ProgId is the name clients use to create the object, and the
    /// Guid must stay fixed for existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("9E45E1DF-D906-43BD-8CD6-9CA33F786B4A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCtcovBD.KNmCtcov")]
    public class KNmCtcov : IKNmCtcov, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel proxy used for every remote call. It stays null until Set_Appserver runs, so a
        /// call made earlier fails inside its try block and surfaces through the general catch as a
        /// COMException.
        /// </summary>
        private IKNmCtcovWCF com;

        /// <summary>
        /// Login data saved by ProgramLogin and replayed by InicializaServer on reconnect;
        /// g_data_out and g_Txterror only receive the outputs of that replay.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// User-facing message asking the user to log in again. It is sent to COM callers, prefixed
        /// with the exception type name, when a lost connection or timeout is reported instead of
        /// retried.
        /// </summary>
        String g_MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel to the same
        /// server and service.
        /// </summary>
        private string g_UrlServidor = null;
        private string g_Servicio = null; 

        /// <summary>
        /// COM creation needs a public parameterless constructor. No channel is built here, so
        /// Set_Appserver has to run before any remote call.
        /// </summary>
        public KNmCtcov()
        {// Constructor
        }

        /// <summary>
        /// Reconnects after a transport failure in two ordered steps: build a fresh channel to the
        /// saved endpoint, then repeat the login over it with the saved data. A login result of 1,
        /// which ProgramLogin also returns when the server still cannot be reached, becomes a
        /// COMException carrying the login error text. In that case the caller's retry does not
        /// run.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_UrlServidor, g_Servicio);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                 throw new COMException(g_Txterror);
        }

     //  Implementación de la interfaz IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object d;
                d = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant rather than an empty one.
                if (d == null)
                    return DBNull.Value;
                else
                    return d;
            }
            catch (FaultException ex)
            {
                // This catch must stay ahead of the CommunicationException catch because
                // FaultException derives from it. A server-side fault is reported as is rather
                // than triggering a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On a lost connection, reconnect and retry once. The retry sits outside any try,
                // so a second failure reaches the caller as the raw WCF exception.
                this.InicializaServer();
                object d = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                if (d == null)
                    return DBNull.Value;
                else
                    return d;
            }
            catch (TimeoutException ex)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch;
                // here it gets the same reconnect and single retry.
                this.InicializaServer();
                object d = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                if (d == null)
                    return DBNull.Value;
                else
                    return d;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a cast failure, is reported with its type name
                // joined directly to the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes COM arguments before the call: a null command becomes an empty string, and
        /// Params always reaches the service as an object[]. For example, Params = 5 is sent as
        /// {5}, and Params = DBNull.Value becomes "" and is sent as {""}. An existing object[] is
        /// sent unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params == DBNull.Value)
                Params = "";

            object[] t;
            if (Params is object[])
                t = (object[])Params;
            else
            {
                t = new object[1];
                t[0] = Params;
            }
            try
            {
                object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t, ref OwnerData);
                // On success, whatever the service wrote back into t is dropped and the caller's
                // Params comes back as an empty string.
                Params = "";
                return d;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect and retry once with the same normalized array t.
                this.InicializaServer();
                object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t, ref OwnerData);
                Params = "";
                return d;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                object d = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t, ref OwnerData);
                Params = "";
                return d;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] t;
            // Any value other than DBNull.Value must already be an object[]. The cast runs before
            // the try, so a mismatch raises InvalidCastException directly instead of a
            // COMException.
            if (Data != DBNull.Value)
            { 
                t = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                t = new object[1];
                t[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, t);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message instead.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, t);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: reconnect and retry once on a lost connection, and
        /// report the inactivity message on timeout.
        /// </summary>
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
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref through to the service, so a value the service writes back
        /// reaches the COM caller. Lost connections are retried once, as in AS_DataRequest.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType are forwarded untouched. A lost connection gets one reconnect and
        /// retry, and a timeout reports the inactivity message.
        /// </summary>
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
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, a lost connection is not retried here; it is
        /// reported with the exception's own message.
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
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        // Fin de la Implementación de la interfaz IAppServer

        // Setea la url del servidor
        public void Set_Appserver(string pStUrlServidor, string pStServicio)
        {
            // The endpoint is saved before the channel is built so InicializaServer can repeat
            // this exact setup later.
            g_UrlServidor = pStUrlServidor;
            g_Servicio = pStServicio; 
            // The channel comes from a wrapper typed on the service contract, and every later
            // remote call in this class goes through it.
            com = new KactusDiscovery.ServiceWrapper<IKNmCtcovWCF>(pStUrlServidor, pStServicio).Channel ;            
        }

        /// <summary>
        /// Sends login data and stores it in g_data_in before the cast, so the stored value is
        /// whatever was passed. A non-null p_data_in must be an object[]; any other type is
        /// reported as a COMException. A lost connection or timeout does not throw: it returns 1
        /// with the exception message in p_txtError and the boxed integer 0 in p_data_out, and
        /// InicializaServer turns that into an exception.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
          try
          {
               g_data_in = p_data_in;
               object[] l_pData = (object[])p_data_in;
               object[] l_data_out;
               int l_result = com.ProgramLogin(l_pData, out l_data_out, out p_txtError);
               p_data_out =l_data_out;
               return l_result;
          }
          catch (FaultException ex)
          {
               throw new COMException(ex.Message);
          }
          catch (CommunicationException ex)
          {
               p_data_out = 0;
               p_txtError = ex.Message;
               return 1;
          }
          catch (TimeoutException ex)
          {
               p_data_out = 0;
               p_txtError = ex.Message;
               return 1;
          }
          catch (Exception ex)
          {
               throw new COMException(ex.Message);
          }
        }
          

        /// <summary>
        /// DBNull.Value is sent as {""}. Any other value must be an object[], and that cast sits
        /// outside the try. Neither a lost connection nor a timeout is retried; both report the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] t;
            if (pDataIN is DBNull)
            {
                t = new object[1] ;
                t[0] = "";
            }
            else t = (object[])pDataIN;
            try
            {
                object[] l_data_out;
                int l_result = com.Generic(t, out l_data_out);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No retry here. From this method on, messages put two spaces between the exception type
        /// name and the text.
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
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (TimeoutException ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (Exception ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
               }
          }
  
          /// <summary>
          /// The program code is forwarded as is, and transport failures report the inactivity
          /// message without retrying.
          /// </summary>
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
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (TimeoutException ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (Exception ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
               }
          }
          
          /// <summary>
          /// pArrPrograma must be an object[]. The cast is inside the try, so a mismatch becomes a
          /// COMException naming InvalidCastException.
          /// </summary>
          public void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
          {
               try
               {
                    object[] t =(object[])pArrPrograma;
                    object[] l_data_out;
                    com.BuscarPathProgramaArreglo(t, pStParams, pStTipUsua, pStCodUsua, out l_data_out);
                    pDataOUT =l_data_out;
               }
               catch (FaultException ex)
               {
                    throw new COMException(ex.Message);
               }
               catch (CommunicationException ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (TimeoutException ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
               }
               catch (Exception ex)
               {
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
               }
          }
      
        /// <summary>
        /// The service's int result is returned directly; a cast or transport failure becomes a
        /// COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] t = (object[])pDataIN;
                return com.GenerarRMT(t);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as GenerarRMT, but nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] t = (object[])pDataIN;
                com.AsignaEmpresa(t); 
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Both a lost connection and a timeout trigger a reconnect and one retry. Each retry casts
        /// pDataIN again because t is scoped to the try block.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] t = (object[])pDataIN;
                object[] l_data_out;
                int l_result = com.EjecutarSQL(t, out l_data_out, out pStError);
                pDataOUT= l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                object[] t = (object[])pDataIN;
                object[] l_data_out;
                int l_result = com.EjecutarSQL(t, out l_data_out, out pStError);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                object[] t = (object[])pDataIN;
                object[] l_data_out;
                int l_result = com.EjecutarSQL(t, out l_data_out, out pStError);
                pDataOUT = l_data_out;
                return l_result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// On a lost connection or timeout, this returns 0 with the exception message in pStError
        /// and the boxed integer 0 in pDataOut rather than throwing. ProgramLogin returns 1 in the
        /// same situation.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] t = (object[])pDataIn;
                object[] l_data_out;
                int l_result = com.Procesar(t, out l_data_out, out pStError);
                pDataOut=l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0 ;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                    pDataOut = 0 ;
                    pStError = ex.Message;
                    return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        
        }

        /// <summary>
        /// Same reconnect-and-retry-once policy as EjecutarSQL, for both lost connections and
        /// timeouts.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] t = (object[])pDataIn;
                object[] l_data_out;
                int l_result = com.Progreso(t, out l_data_out, out pStError);
                pDataOut=l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                object[] t = (object[])pDataIn;
                object[] l_data_out;
                int l_result = com.Progreso(t, out l_data_out, out pStError);
                pDataOut=l_data_out;
                return l_result;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                object[] t = (object[])pDataIn;
                object[] l_data_out;
                int l_result = com.Progreso(t, out l_data_out, out pStError);
                pDataOut=l_data_out;
                return l_result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// No retry: a lost connection and a timeout both report the inactivity message.
        /// </summary>
        public int ProcesarWeb(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] t = (object[])pDataIn;
                object[] l_data_out;
                int l_result = com.ProcesarWeb(t, out l_data_out, out pStError);
                pDataOut= l_data_out;
                return l_result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
          {
          }

        /// <summary>
        /// A faulted channel is aborted because closing a faulted WCF channel throws; otherwise
        /// Close shuts it down gracefully. The cast relies on the channel object also implementing
        /// IClientChannel.
        /// </summary>
        public void Dispose() 
        {
            if (com !=null)
            {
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
}
