/*
 * Exposes a COM-creatable class that forwards the Midas IAppServer calls and the IKGnRpsut calls
 * to a session-based WCF service channel held in com. It converts COM-shaped values, such as
 * DBNull and single objects, into the object arrays the service contract expects. Set_Appserver
 * must run first, because it records the server and port and builds the channel. ProgramLogin then
 * keeps its input so that InicializaServer can rebuild the channel and replay the login when some
 * calls hit a communication or timeout error, after which the call is repeated once. Service
 * faults and other errors reach the COM caller as COMException, and Dispose closes or aborts the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KGnRpsutBD
{
    /// <summary>
    /// Registered with an auto-dual class interface and the ProgId shown, so both late-bound and
    /// early-bound COM clients can create it. The constructor leaves com null until Set_Appserver
    /// is called, so a call made before that fails and is wrapped by the general catch as a
    /// COMException.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("D7ED6B4D-CF8E-4596-8221-FF3C33FC2733")]
    [ComVisible(true)]
    [ProgId("KGnRpsutBD.KGnRpsut")]
    public class KGnRpsut : IKGnRpsut, Midas.IAppServer, IDisposable
    {
        // Servicio WCF
        private KGnRpsutBD.ServiceReference.IKGnRpsutWCF com;
        /// <summary>
        /// Holds the input of the last ProgramLogin call. InicializaServer replays it after
        /// rebuilding the channel, so a reconnect can only log in again if a login has already been
        /// made.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two fields receive the output and the error text of the replayed login in
        /// InicializaServer. Only the error text is read, to build the exception thrown when that
        /// login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Server and port from the last Set_Appserver call, kept so that a reconnect targets the
        /// same endpoint.
        /// </summary>
        private string g_Servidor;
        private string g_Puerto;
        /// <summary>
        /// Appended to the exception type name when a communication or timeout error is reported to
        /// the caller instead of being retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; // Para capturar una CommunicationException

        public KGnRpsut()
        {

        }

        /// <summary>
        /// Builds a new channel and logs in again with the stored input. It throws only when the
        /// login returns 1. A login that itself hits a communication or timeout error returns 0, so
        /// in that case the caller goes on to repeat its request.
        /// </summary>
        private void InicializaServer()
        {
            //Reconecta con el server
            Set_Appserver(g_Servidor, g_Puerto);

            //Si tiene conexion anterior, Login otra vez ya que se cerro el canal
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) //Inicializa Server_Remoto
                throw new COMException(g_Txterror);
        }

        //***************** Wrappers para los metodos de IAppServer ******************************//
          
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is replaced by DBNull.Value, so the COM caller receives a null
                // variant rather than an empty reference.
                object a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                    return DBNull.Value;
                else
                    return a;
            }
            catch (FaultException e)
            {
                // A fault raised by the service is passed on with its message only, without the
                // exception type name.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retries once on a fresh channel. If this second call throws, the exception
                // leaves the catch block unwrapped, because sibling catch clauses do not handle
                // exceptions thrown inside a catch.
                InicializaServer();
                object a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                    return DBNull.Value;
                else
                    return a;
            }
            catch (TimeoutException e)
            {
                // El servidor pudo aplicar el delta: reconecta pero no lo envía otra vez
                InicializaServer();
                // The type name and the inactivity message are concatenated with no separator.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call. A null CommandText becomes an empty
        /// string. Params is sent as an object array, and a single value is wrapped in one. For
        /// example, a DBNull Params becomes "" and then the array { "" }, while an object[] is
        /// passed through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Caso CommandText nulo
            if (CommandText == null)
                CommandText = "";

            //Caso Params nulo
            if (Params is DBNull)
                Params = "";

            object[] ParamsArreglo;
            if (Params is object[] && !(Params is DBNull))
            {
                ParamsArreglo = (object[])Params;
            }
            else
            {
                ParamsArreglo = new object[] { Params };
            }

            try
            {
                object ob = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);
                // The caller's Params is reset to an empty string on return. Values the service
                // writes back through the ref array are not copied to the caller.
                Params = "";
                return ob;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Both communication and timeout errors lead to one reconnect and one repeat,
                // reusing the already converted ParamsArreglo.
                InicializaServer();
                object ob = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);
                Params = "";
                return ob;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a communication error and
                // the request is sent again.
                InicializaServer();
                object ob = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArreglo, ref OwnerData);
                Params = "";
                return ob;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A DBNull Data becomes the array { "" }. Any other value is cast to object[] before the
        /// try, so a non-array input reaches the caller as an InvalidCastException without
        /// COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Caso Data nulo
            object[] Data_Arr;
            if (!(Data is DBNull))
                Data_Arr = (object[])Data;
            else
                Data_Arr = new object[1] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, Data_Arr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried. A timeout is reported with the inactivity
                // message and is not repeated.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data_Arr);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // No arguments are converted. Errors follow the same pattern as AS_DataRequest.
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
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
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
                // OwnerData is passed by ref straight through to the service, so whatever the
                // service sets is what the caller sees.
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
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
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
                // Row and OwnerData are passed through unchanged. The method is retried once on a
                // communication error only.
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
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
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
                // This method never reconnects. A communication error is wrapped with its message,
                // and a timeout with the inactivity message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #region miembros IKGnRpsut

        /// <summary>
        /// Stores the raw input before the cast, so later reconnects replay exactly what the caller
        /// sent. The cast requires an object[], and any other type ends in the general catch as a
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                // The service's own error text reaches the caller through p_txtError. The result
                // code is returned unchanged.
                int res = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout errors are not thrown here. The method returns 0, sets
                // p_data_out to 0, and passes the exception message as the error text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }            
        }

        public int Generic(object pDataIN, out object pDataOUT)
        { //Nuevo metodo APPSERVER
            // 0 - Path_Programa = String ubicacion 
            // 1 - Conecta_BD = Integer 0-No , 1-Si (Entrega lo mismo que recibio)
            // 2 - Fecha_Servidor = Date para Marcar los registros
            // 3 - Empresa = Numero de empresa del usuario
            // 4 - Ancho 
            // 5 - Alto
            object[] pArray;
            // A DBNull input is sent as the one-element array { "" }. Any other value must already
            // be an object[], and this cast runs outside the try.
            if (pDataIN is DBNull)
            { 
                pArray=new object[1]{""};
            }
            else
            {
                pArray = (object[])pDataIN;
            }
            try
            {
                object[] p_data_out;
                // The comments above describe the expected positions of the array. The array is
                // forwarded as is, without checking its length.
                int re = com.Generic(pArray, out p_data_out);
                pDataOUT = p_data_out;
                return re;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // This method is never retried. Both communication errors and timeouts are
                // reported with the inactivity message.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        ///     Obtiene la fecha del servidor.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // This method and the four that follow share one pattern: a single forward with no
                // reconnect, and error text that separates the type name from the message with two
                // spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///     Busca el path de la forma que se le esta pasando (caso en que abra hijos dependientes de la forma madre)
        /// </summary>
        /// <param name="pArrPrograma">
        ///     Codigo del paarmetro en el xml asociado.
        /// </param>
        /// <param name="pStParams">
        ///     Parametros , en caso de ser necesarios
        /// </param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program array is cast inside the try, so a non-array input surfaces as a
                // COMException from the general catch.
                object[] pArr = (object[])pArrPrograma;

                object[] Out;
                com.BuscarPathProgramaArreglo(pArr, pStParams, pStTipUsua, pStCodUsua, out Out);
                // pDataOUT is assigned only when the call succeeds. On any error the caller gets
                // an exception instead of output.
                pDataOUT = Out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pArray = (object[])pDataIN;
                // The integer result of the service is returned to the caller unchanged.
                return com.GenerarRMT(pArray);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void AsignaEmpresa(object pDataIN)
        { 
            try
            {
                object[] pDataArr = (object[])pDataIN;
                // The array is forwarded without reading its contents here. Which company the
                // service assigns depends entirely on what the caller puts in it.
                com.AsignaEmpresa(pDataArr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Permite ejecutar un query con una sola fila de respuesta
        /// </summary>
        /// <param name="pDataIN">
        /// Arreglo de entrada con 4 posiciones pstQuery, pstConn, pntParan, empKactus
        /// </param>
        /// <param name="pDataOUT">
        /// Arreglo de salida con una fila a modo de matriz unidimenssional.
        /// </param>
        /// <param name="pStError">string Error</param>
        /// <returns>número= 1 OK > - 1/Error </number></returns>
        public int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError)
        {
            try
            {
                object[] pArrIn = (object[])pDataIN;
                object[] pArrOut;
                // An invalid cast in this block is not retried. It goes to the general catch, so
                // the casts in the retry blocks below only run for input that is already an
                // object[].
                int re = com.EjecutarSQL(pArrIn, out pArrOut, out pStError);
                pDataOUT = pArrOut;
                return re;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the request is rebuilt from pDataIN and sent once more.
                // Exceptions from this second attempt propagate unwrapped.
                InicializaServer();
                object[] pArrIn = (object[])pDataIN;
                object[] pArrOut;
                int re = com.EjecutarSQL(pArrIn, out pArrOut, out pStError);
                pDataOUT = pArrOut;
                return re;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same reconnect and single repeat as a communication error.
                InicializaServer();
                
                object[] pArrIn = (object[])pDataIN;
                object[] pArrOut;
                int re = com.EjecutarSQL(pArrIn, out pArrOut, out pStError);
                pDataOUT = pArrOut;
                return re;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region Miembros Auxiliares

        /// <summary>
        /// Must be called before any other member. It stores the server and port for later
        /// reconnects and replaces com with the channel of a new service wrapper. InicializaServer
        /// calls it again with the stored values.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            com = new KactusDiscovery.ServiceWrapper<KGnRpsutBD.ServiceReference.IKGnRpsutWCF>(pStServidor,pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because closing a WCF channel in that state throws.
        /// Otherwise the channel is closed normally. Each cast requires the channel object to
        /// implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
