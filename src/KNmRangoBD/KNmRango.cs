/*
 * Implements a COM-visible facade that forwards each call to a session-based WCF service through a
 * channel built by Set_Appserver. It first reshapes COM arguments such as DBNull, single values
 * and variants into the object arrays the service contract expects. It then converts failures into
 * COMException for COM callers. The class keeps shared state: the channel, the server and port,
 * and the last login input. The expected order is Set_Appserver, then ProgramLogin, then the other
 * calls. Some methods answer a communication failure or timeout by calling InicializaServer, which
 * rebuilds the channel and replays the login, and then retry the call once.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using KNmRangoBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmRangoBD
{
    /// <summary>
    /// Interface Implementada
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3488DF74-68F0-49C8-9127-4690543A310A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRangoBD.KNmRango")]
    public class KNmRango : IKNmRango, IAppServer, IDisposable
    {
        #region Variables
        /// <summary>
        /// The service proxy stays null until Set_Appserver runs, so any earlier call fails with a
        /// NullReferenceException that the general catch turns into a COMException.
        /// </summary>
        private IKNmRangoWCF com = null;
        /// <summary>
        /// Holds the last ProgramLogin input, so InicializaServer can replay the login on a new
        /// channel after a connection failure.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receives the outputs of a replayed login. If the replay returns 1, InicializaServer
        /// throws g_Txterror as the COMException message.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// The endpoint is remembered so InicializaServer can build a new channel without the
        /// caller supplying it again.
        /// </summary>
        private string g_servidor = null;
        private string g_puerto = null;
        /// <summary>
        /// The user-facing session-expired text, shown to the caller for communication failures and
        /// timeouts in the methods that do not retry. It is appended to the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion
        #region Servidor de Aplicaciones
        /// <summary>
        /// Aplica cambios realizados en la información de la matriz de datos customizada.
        /// </summary>
        /// <param name="ProviderName">Nombre de Proveedor de Datos</param>
        public object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first.
            // Otherwise a service-side fault would trigger a reconnect instead of reporting the
            // fault's message.
            try
            {
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM callers receive a database null
                // rather than an empty variant.
                return (value == null ? DBNull.Value : value);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After a communication failure the channel is rebuilt and the login replayed,
                // then the call is retried once. An exception thrown by the retry leaves this
                // method without conversion, because sibling catch clauses do not cover code
                // inside a catch block.
                InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (value == null ? DBNull.Value : value);
            }
            catch (TimeoutException)
            {
                // A timeout gets the same reconnect-and-retry treatment as a communication failure
                // here, unlike most of the other methods.
                InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (value == null ? DBNull.Value : value);
            }
            
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastExceptionSpecified cast...".
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Ejecuta una consulta y devuelve la información solicitada (ADO)
        /// </summary>
        /// <returns>Cursor solicitado</returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull argument becomes "", so the array built below holds a serializable string
            // rather than DBNull.
            if (Params is System.DBNull)
                Params = "";

            object[] pParams;

            // The service needs an array. An array passes through unchanged, and any other value
            // is wrapped. For example, Params = 5 becomes [5], and DBNull becomes [""].
            if (Params is object[])
                pParams = (object[])Params;
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }
            try
            {
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // Params is reset to "" after each call, so the caller never sees the values the
                // service wrote back into pParams.
                Params = "";
                return value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) {
                // This retry reuses pParams as the service left it after the failed attempt.
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Realiza solicitudes no ADO al servidor.
        /// </summary>
        /// <param name="Data">Arreglo de objetos</param>
        /// <returns>Arreglo de objetos</returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;

            // The cast sits outside the try, so a non-array, non-DBNull Data value throws
            // InvalidCastException to the caller without being wrapped in a COMException.
            if (!(Data is System.DBNull))
                pData = (object[])Data;
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) {
                // Only communication failures reconnect and retry here. A timeout below is
                // reported as an expired session instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                // The session-expired text replaces the timeout's own message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Devuelve el nombre de la tabla procesada en el proveedor.
        /// </summary>
        /// <returns>Nombre de Tabla</returns>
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
            catch (CommunicationException)
            {
                // The call has no arguments, so it can be retried as is after reconnecting.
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
        /// <summary>
        ///  Ejecuta SP y/o consultas escalares en el Repositorio.
        /// </summary>
        /// <returns>Arreglo de objetos</returns>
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
            catch (CommunicationException) {
                // OwnerData is passed by ref again on the retry, so the retry sees whatever the
                // failed attempt left in it.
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
        /// <summary>
        /// Modifica fila de objeto solicitado
        /// </summary>
        /// <returns>Lista de objetos</returns>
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
            catch (CommunicationException){
                // This is a single retry after a rebuilt channel and replayed login. A second
                // failure propagates unconverted.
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
        /// <summary>
        /// Ejecuta SP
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
                // Unlike the other AS_ methods, AS_Execute does not retry a communication failure.
                // It reports only the message, without the type name.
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

        #region Métodos Adicionales
        /// <summary>
        /// Inicializa Servidor de Aplicaciones
        /// </summary>
        private void InicializaServer()
        {
            // Builds a new channel to the endpoint saved by the last Set_Appserver call.
            Set_Appserver(g_servidor, g_puerto);

            // Replays the login with the saved input. Because ProgramLogin returns 1 rather than
            // throwing on connection errors, a failed reconnect surfaces here as a COMException
            // carrying the service or connection error text.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
       
        /// <summary>
        /// Creación de Channel
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // The endpoint is stored before the channel is built, so InicializaServer can reuse
            // it.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            // Each call replaces the proxy in the field with a new channel, and Dispose acts only
            // on the one held at that time.
            com = new ServiceWrapper<IKNmRangoWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// manejo de Metodo "Dispose" de la interface IDisposable
        /// </summary>
        public void Dispose()
        {
            // A faulted channel must be aborted, because Close on a faulted WCF channel throws. A
            // channel in any other state is closed normally.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }  
        }

        #endregion

        #region Metodos
        /// <summary>
        /// Login del Programa
        /// </summary>
        ///	<param name="p_data_in">Parametros de Inicio</param>
        ///	<param name="p_data_out">Parametros de Salida</param>
        ///	<param name="p_txtError">Texto del Error</param>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so a later reconnect can replay it even if
                // this first attempt fails.
                g_data_in = p_data_in;

                // A non-array p_data_in throws InvalidCastException here, which the last catch
                // turns into a COMException.
                int resp = com.ProgramLogin((object[])p_data_in, out object[] data, out p_txtError);
                p_data_out = data;

                return resp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures and timeouts return 1 with the error text instead of
                // throwing. p_data_out is set to 0 so both out parameters are assigned.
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
        /// Forwards a generic request as an array without retrying. Communication failures and
        /// timeouts are reported as an expired session.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;

            // DBNull becomes [""], and any other value must already be an array. This cast is
            // outside the try, so a bad type is not wrapped in a COMException.
            if (pDataIN is System.DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
                pData = (object[])pDataIN;
            try
            {
                int resp = com.Generic(pData, out object[] data);
                pDataOUT = data;

                return resp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
        /// Función para retornar Fecha del Servidor
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's date and time, not the local clock.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // These methods put two spaces between the exception type name and the message,
                // unlike the AS_ methods.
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
        /// <summary>
        /// Función para actualizar salida de Programa
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The service call is forwarded as is, with no retry. The service's own fault text
                // is passed through unchanged.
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
            /// <summary>
            /// Función para Buscar Path de Programa por Arreglo
            /// </summary>
            public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
            {
                try
                {
                    // The cast is inside the try, so a non-array argument becomes a COMException
                    // rather than a raw InvalidCastException.
                    com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] data);

                    pDataOUT = data;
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

            /// <summary>
            /// Función para Generar sentencia Select
            /// </summary>
            public int GenerarRMT(object pDataIN)
            {
                try
                {
                    // The service's integer result is returned unchanged.
                    return com.GenerarRMT((object[])pDataIN);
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
            /// <summary>
            /// Función para asignar valor a variable de empresa.
            /// </summary>
            public void AsignaEmpresa(object pDataIN)
            {
                try
                {
                    // This call depends on the channel's session, so it affects only later calls
                    // made on the same channel. After a reconnect it is not replayed
                    // automatically.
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
            /// <summary>
            /// Función para ejecutar SQL
            /// </summary>
            public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
            {
                try
                {
                    // pStError is filled by the service on success. The returned integer is the
                    // service's result code.
                    int resp = com.EjecutarSQL((object[])pDataIN, out object[] data, out pStError);

                    pDataOUT = data;
                    return resp;
                }
                catch (FaultException ex)
                {
                    throw new COMException(ex.Message);
                }
                catch (CommunicationException)
                {
                    // EjecutarSQL is one of the methods that reconnect and retry once, on both
                    // communication failures and timeouts. The input is cast again for the retry.
                    InicializaServer();

                    int resp = com.EjecutarSQL((object[])pDataIN, out object[] data, out pStError);

                    pDataOUT = data;
                    return resp;
                }
                catch (TimeoutException)
                {
                    InicializaServer();

                    int resp = com.EjecutarSQL((object[])pDataIN, out object[] data, out pStError);

                    pDataOUT = data;
                    return resp;
                }
                catch (Exception ex)
                {
                    // Any other exception, including an invalid cast of pDataIN, is reported with
                    // its type name and message.
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }
        #endregion
    }
}
