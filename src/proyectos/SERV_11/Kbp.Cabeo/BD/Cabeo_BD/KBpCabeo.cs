/*
 * Exposes to COM clients an object that forwards each call to a session-based WCF service through
 * the channel held in com. It converts COM variants (DBNull, single values, arrays) into the
 * object[] shapes the service contract expects, and turns every service failure into a
 * COMException. Set_Appserver must run first, because it records server and port and creates the
 * channel. ProgramLogin records its input in g_data_in. On a communication failure or timeout,
 * several methods call InicializaServer, which rebuilds the channel from the saved server and
 * port, repeats the login with the saved input, and then retries the call once. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using System;
using System.Net.Mail;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using KactusDiscovery;
using KBpCabeoBD.ServiceReference;
using System.ServiceModel.Description;

namespace KBpCabeoBD
{
    /// <summary>
    /// COM contract for the business operations; the fixed Guid identifies the interface to COM
    /// clients, so changing it breaks existing registrations.
    /// </summary>
    [ComVisible(true), Guid("7079842B-084A-48F9-8DDC-C9360B3A6F3B")]
    public interface IKBpCabeo
    {
        /// <summary>
        /// Must be called before any other member, since it is the only place the channel is
        /// created.
        /// </summary>
        void Set_Appserver(String servidor, String puerto);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }

    /// <summary>
    /// With AutoDual, COM clients can late-bind or early-bind to every public method of the class,
    /// including the Midas.IAppServer methods that IKBpCabeo does not declare.
    /// </summary>
    [Guid("D0FEA45C-76C0-43A9-8DDD-2610F5EFD55B"), ProgId("KBpCabeoBD.KBpCabeo"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KBpCabeo : IKBpCabeo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service; null until Set_Appserver runs, and replaced by a new one
        /// on each reconnect.
        /// </summary>
        IKBpCabeoWCF com;
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can log in again; g_data_out
        /// only receives the result of that repeated login.
        /// </summary>
        Object g_data_in,
            g_data_out;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer; g_Txterror
        /// holds the error text of a failed re-login.
        /// </summary>
        String g_Txterror,
            g_servidor,
            g_puerto;
        /// <summary>
        /// Spanish text telling the user that the inactivity time was exceeded and to log in again;
        /// appended to the COMException when a communication failure or timeout is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
         //---------------------------------------------------------
        //Funciones de configuracion
        //---------------------------------------------------------

        public KBpCabeo() {
            
        }

        /// <summary>
        /// Reconnects and logs in again with the stored input. ProgramLogin turns communication and
        /// timeout failures into a return value of 1, so a failed re-login reaches the caller as a
        /// COMException carrying that error text.
        /// </summary>
        void InicializaServer() {
            Set_Appserver(g_servidor, g_puerto);
            // The login result must be checked here, because the retry that follows in the caller
            // assumes the new session is logged in.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
         public void Set_Appserver(String servidor, String puerto)
         {
             g_servidor = servidor;
             g_puerto = puerto;
             // Each call builds a new wrapper and takes its channel, so both a first connection
             // and a reconnect go through this line.
             var client = new ServiceWrapper<IKBpCabeoWCF>(servidor, puerto);
             com = client.Channel;
        }
        
        private void OnChannelFaulted(System.Object sender, System.EventArgs e) 
        {
        }

        /// <summary>
        /// Leaves com untouched when Set_Appserver was never called.
        /// </summary>
        public void Dispose() 
        {
            if (com != null)
            {
                // A faulted WCF channel cannot be closed gracefully, because Close throws on it,
                // so it is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }   
        }
        //---------------------------------------------------------
        //Funciones del IAppServer
        //---------------------------------------------------------

        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors,
                                      out Int32 ErrorCount, ref Object OwnerData)
        {
            // FaultException derives from CommunicationException, so it is caught first: a fault
            // reported by the service becomes a COMException without any retry. Only transport
            // failures and timeouts reconnect and retry, and only once. An exception from the
            // retry inside a catch block is not caught by the later catch clauses, so it leaves as
            // the raw WCF exception.
            try
            {
                Object varDelta = com.AS_ApplyUpdates(ProviderName, Delta,
                                                    MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null
                // variant, so the client always gets a variant it can test.
                return varDelta != null ? varDelta : System.DBNull.Value;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                Object varDelta = com.AS_ApplyUpdates(ProviderName, Delta,
                                                   MaxErrors, out ErrorCount, ref OwnerData);
                return varDelta != null ? varDelta : System.DBNull.Value;
            }
            catch (System.TimeoutException )
            {
                InicializaServer();
                Object varDelta = com.AS_ApplyUpdates(ProviderName, Delta,
                                                   MaxErrors, out ErrorCount, ref OwnerData);
                return varDelta != null ? varDelta : System.DBNull.Value;
            }
            catch (Exception excepcion)
            {
                // The type's full name and the message are joined with no separator, for example
                // "System.InvalidCastException" immediately followed by the message text.
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
            
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options,
                                    String CommandText, ref Object Params, ref Object OwnerData)
        {

            // The service receives an empty string rather than null for CommandText.
            if (CommandText == null)
                CommandText = "";
            // A COM Null becomes "" so that, further down, it is wrapped as a one-element array
            // {""}.
            if (Params is System.DBNull)
                Params = "";
            
            object[] ArrParams;
            // Arrays are passed through unchanged and any other value is wrapped in a one-element
            // array; for example Params = 5 is sent as {5}. The DBNull test is always true here,
            // because an object[] is never DBNull.
            if ((Params is object[]) && ((Params is System.DBNull) == false))
                ArrParams = (object[])(Params);
            else
            {
                ArrParams = new object[1];
                ArrParams[0] = Params;
            }
            try
            {
                // ArrParams is passed by ref, but what the service writes back is not copied into
                // Params. Params is then set to "", so the caller always gets an empty string
                // back.
                Object varDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                ref ArrParams, ref OwnerData);
                Params = "";
                return varDatos;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                Object varDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                ref ArrParams, ref OwnerData);
                Params = "";
                return varDatos;
            }
            catch (System.TimeoutException )
            {
                InicializaServer();
                Object varDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                                                ref ArrParams, ref OwnerData);
                Params = "";
                return varDatos;
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
            
        }

        /// <summary>
        /// Data is cast outside the try, so a non-array, non-Null value throws InvalidCastException
        /// directly instead of a COMException.
        /// </summary>
        public Object AS_DataRequest(String ProviderName, Object Data)
        {

            object[] ArrData;
            // A COM Null is sent as the one-element array {""}.
            if ((Data is System.DBNull) == false)
                ArrData = (object[])(Data);
            else
            {
                ArrData = new object[1];
                ArrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ArrData);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // Only communication failures reconnect and retry here; timeouts are reported with
                // Message and are not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ArrData);
               
            }
            catch (System.TimeoutException excepcion)
            {
                // The type name and Message are joined with no separator.
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        /// <summary>
        /// Same error mapping as AS_DataRequest: a fault is rethrown with its message, a
        /// communication failure gets one retry after reconnecting, and a timeout gets the
        /// inactivity text.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                return com.AS_GetProviderNames();
               
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
            
        }

        /// <summary>
        /// OwnerData travels by ref, so whatever the service returns in it reaches the COM caller.
        /// </summary>
        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
               
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as-is, with no DBNull or array conversion, unlike AS_GetRecords and
        /// AS_DataRequest.
        /// </summary>
        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType,
                                    ref Object OwnerData)
        {
             try
             {
                 return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
             }
             catch (System.ServiceModel.FaultException excepcion)
             {
                 throw new System.Runtime.InteropServices.COMException(excepcion.Message);
             }
             catch (System.ServiceModel.CommunicationException )
             {
                 InicializaServer();
                 return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            
             }
             catch (System.TimeoutException excepcion)
             {
                 throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
             }
             catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        /// <summary>
        /// Never reconnects: both communication failures and timeouts become COMExceptions.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            // A COM Null becomes "" but is not wrapped in an array, because the contract takes
            // Params as a plain object.
            if (Params is System.DBNull)
                Params = "";
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }

       }

 //---------------------------Funciones de Negocio Asignadas-------

        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError) {

            // Communication failures and timeouts are reported through the return value, not by
            // reconnecting. InicializaServer itself calls this method, so reconnecting from here
            // would recurse.
            try
            {
                // Stored before the call, so even a failed login leaves the input for a later
                // InicializaServer.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input ends in the general catch as a
                // COMException carrying only the message.
                Object[] arrDatain = (object[])p_data_in;
                object[] arrDataOut;
                Int32 resultado = com.ProgramLogin(arrDatain, out arrDataOut, out p_txtError);
                p_data_out = arrDataOut;
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                // InicializaServer treats a return of 1 as failure; p_data_out becomes the number
                // 0, not an array.
                p_data_out = 0;
                p_txtError = excepcion.Message;
                return 1;
            }
            catch(System.TimeoutException excepcion)
            {
                p_data_out = 0;
                p_txtError = excepcion.Message;
                return 1;
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
        }

        /// <summary>
        /// The cast and the DBNull wrapping are outside the try, so a non-array input throws
        /// InvalidCastException uncaught. Communication failures and timeouts are never retried
        /// here.
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] ArrData;
            // A COM Null is sent as {""}, the same as in AS_DataRequest.
            if ((pDataIN is System.DBNull) == true) { 
                ArrData = new object[1];
                ArrData[0] = "";
            }    
            else 
                ArrData = (object[])pDataIN;
            
            try
            {
                object[] arrDataOut;
                Int32 resultado = com.Generic(ArrData, out arrDataOut);
                pDataOUT = arrDataOut;
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + excepcion.Message);
            }

        }

        /// <summary>
        /// Errors here put two spaces between the type name and the text, for example
        /// "System.TimeoutException  " followed by Message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// Same error mapping as BuscarFechaServidor, with no retry.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }
        
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // prefixed with System.InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrDataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOut);
                pDataOUT = arrDataOut;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned unchanged; none of its values are checked here.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] arrDatain = (object[])pDataIN;
                return com.GenerarRMT(arrDatain);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// Same conversion and error mapping as GenerarRMT, with nothing returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] arrDatain = (object[])pDataIN;
                com.AsignaEmpresa(arrDatain);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + this.Message);
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// One of the business methods that reconnect and retry once on both a communication
        /// failure and a timeout, like AS_ApplyUpdates. A second failure inside the catch block
        /// escapes as the raw exception.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {

            try
            {
                Object[] arrDatain = (object[])pDataIN;
                Object[] arrDataOut;
                Int32 result = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // pDataIN is cast again after reconnecting, because the variables from the try
                // block are out of scope here.
                InicializaServer();
                Object[] arrDatain = (object[])pDataIN;
                Object[] arrDataOut;
                Int32 result = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return result;
            }
            catch (System.TimeoutException )
            {
                InicializaServer();
                Object[] arrDatain = (object[])pDataIN;
                Object[] arrDataOut;
                Int32 result = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return result;
            }
            catch (Exception excepcion)
            {
                throw new System.Runtime.InteropServices.COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }
    }
}
