/*
 * Acts as a COM-facing proxy that forwards each call to a session-based WCF service channel held
 * in the com field. It converts COM variant arguments into the object arrays the contract expects
 * and turns service errors into COMException. Set_Appserver must run first, because every method
 * calls through com and the constructor leaves it null. ProgramLogin remembers its input, so that
 * on a CommunicationException or TimeoutException several methods can rebuild the channel, replay
 * that login through InicializaServer and retry the call once. Dispose closes the channel when it
 * is healthy and aborts it when it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;


namespace KNmCudisBD
{
    /// <summary>
    /// COM contract for the non-Midas operations; KNmCudis implements it together with
    /// Midas.IAppServer.
    /// </summary>
    [ComVisible(true)]
    [Guid("EB2CD8A1-6F68-48B8-97D3-CD76108798DD")]
    public interface IKNmCudis
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel that every other
        /// call uses.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStServicio);

        /// <summary>
        /// A return of 1 means the login failed, and InicializaServer turns that into a
        /// COMException; a return of 0 can also come from a communication or timeout failure, with
        /// the reason in p_txtError.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class's own members to late- and early-bound COM clients as well as
    /// through its interfaces.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmCudisBD.KNmCudis")]
    [Guid("81567E85-682A-4690-8620-6DD242D273C1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmCudis : IKNmCudis, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text reported on timeouts, and on communication errors in the non-retrying methods, with
        /// the exception type name in front of it.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        // Exposed BO Server                
        KNmCudisBD.ServiceReference.IKNmCudisWCF com;
        /// <summary>
        /// Last login input, replayed by InicializaServer after a dropped connection; g_data_out
        /// and g_Txterror only receive that replay's results.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// g_Servidor and g_Servicio keep the endpoint names so that a reconnect can rebuild the
        /// same channel.
        /// </summary>
        String g_Servidor;
        String g_Servicio;

        /// <summary>
        /// Leaves com null. A call made before Set_Appserver fails inside its try block, and the
        /// general handler wraps that failure in a COMException.
        /// </summary>
        public KNmCudis()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored input. Only a login result of 1
        /// throws here; a login that fails by communication error returns 0, so the caller's retry
        /// runs on the new channel anyway.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            // The replayed login also overwrites g_data_in with the same value.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;
            // Replaces the channel reference. The next call goes through the new channel, and any
            // caller that kept the old reference is left with it.
            com = new KactusDiscovery.ServiceWrapper<KNmCudisBD.ServiceReference.IKNmCudisWCF>(pStServidor, pStServicio).Channel;  
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns DBNull.Value instead of null, so the COM caller always receives a non-empty
        /// variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object a;
            try
            {                             
                a= com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);                
                if (a == null)
                { 
                    return System.DBNull.Value; 
                }
                return a;
            }
            catch (System.ServiceModel.FaultException err)
            {
                // FaultException derives from CommunicationException, so this handler must come
                // before the general one. Service faults are passed on with their message and are
                // never retried.
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries exactly once. An exception thrown by the retry is not
                // caught by the sibling handlers and reaches the caller unwrapped.
                InicializaServer();
                a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                { 
                    return System.DBNull.Value; 
                }
                return a;
            }
            catch (System.TimeoutException)
            {
                // Timeouts are retried in the same way as communication errors in this method.
                InicializaServer();
                a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                { 
                    return System.DBNull.Value; 
                }
                return a;
            }
            catch (Exception err)
            {
                // Other errors carry the full type name run directly into the message, for example
                // "System.InvalidCastException" followed by the text with no separator.
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments to the contract's types before the call: a null CommandText
        /// becomes empty, and Params always becomes an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // DBNull becomes an empty string, which is then wrapped below. DBNull Params therefore
            // ends up as P = [""], while an object array such as {1, 2} is passed through as is.
            if (Params is System.DBNull) { Params = ""; }

            object[] P;
            if (Params is object[] && !(Params is System.DBNull))
            {
                P = (object[])Params;
            }
            else
            {
                P = new object[1];
                P[0] = Params;
            }

            try
            {
                Object f=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
                // Params is reset to an empty string after the call, so anything the service
                // writes back into P is not returned to the COM caller.
                Params = "";
                return f;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Communication errors and timeouts both reconnect and retry once, reusing the
                // same P array.
                Object f = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
                Params = "";
                return f;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                Object f = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
                Params = "";
                return f;
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// DBNull Data becomes the one-element array [""]. Any other Data is cast to object array
        /// outside the try block, so a value of another type raises an InvalidCastException that is
        /// not wrapped in a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] P;
            if (!(Data is System.DBNull))
            {
                P = (object[])Data;
            }
            else
            {
                P = new object[1];
                P[0] = "";
            }
 
            try
            {
                return com.AS_DataRequest(ProviderName, P);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Only communication errors are retried here. A timeout is reported with the
                // inactivity message, for example "System.TimeoutException" immediately followed
                // by Message.
                return com.AS_DataRequest(ProviderName, P);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication error and reports timeouts with the inactivity
        /// message, the same policy that AS_GetParams and AS_RowRequest follow.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference straight through, so any value the service sets
                // is returned to the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Does not retry at all. Communication errors are passed on with their own message rather
        /// than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Stores the input before calling the service, so that later reconnects replay this login
        /// even when this call fails.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // The input must be an object array; any other value fails this cast and is
                // rethrown as a COMException.
                Object[] P = (Object[])p_data_in;
                Object[] P2;
                int f=com.ProgramLogin(P, out P2, out p_txtError);
                p_data_out = P2;
                return f;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                // Communication errors and timeouts do not throw here. They return 0, with out
                // data 0 and the error text, and InicializaServer does not treat that result as a
                // failure.
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (System.TimeoutException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (Exception err)
            {
                throw new COMException(err.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""]; any other input must be an object array, and this cast
        /// runs outside the try block.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] P;
            if (pDataIN is System.DBNull)
            {
                P = new Object[1];
                P[0] = "";
            }
            else
            {
                 P = (Object[])pDataIN;
            }  
            try
            { 
                Object[] P2;
                int f=com.Generic(P, out P2);
                pDataOUT = P2;
                return f;           
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                // Does not retry. Both communication errors and timeouts report the inactivity
                // message prefixed with the type name.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Does not retry. From here on, messages put two spaces between the type name and the
        /// text, for example "System.TimeoutException  " followed by Message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Forwards the program code unchanged and returns nothing, so failures can only
                // surface as COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The program argument must be an object array; the result array from the service
                // is handed back through pDataOUT.
                Object[] P = (Object[])pArrPrograma;
                Object[] P2;
                com.BuscarPathProgramaArreglo(P, pStParams, pStTipUsua, pStCodUsua, out P2);
                pDataOUT = P2;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast sits inside the try block, so a wrong argument type surfaces as a
                // COMException carrying the type name.
                Object[] P = (Object[])pDataIN;                
                return com.GenerarRMT(P);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] P = (Object[])pDataIN;
                // Sends the object array as is and has no result. Errors follow the same
                // non-retrying policy used by the methods above.
                com.AsignaEmpresa(P);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Retries once after either a communication error or a timeout, and hands back both the
        /// result array and the service's error text.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                Object[] P = (Object[])pDataIN;
                Object[] P2;
                int f=com.EjecutarSQL(P, out P2, out pStError);
                pDataOUT = P2;
                return f;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The array is cast again because the one from the try block is out of scope in
                // this handler.
                Object[] P = (Object[])pDataIN;
                Object[] P2;
                int f = com.EjecutarSQL(P, out P2, out pStError);
                pDataOUT = P2;
                return f;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                Object[] P = (Object[])pDataIN;
                Object[] P2;
                int f = com.EjecutarSQL(P, out P2, out pStError);
                pDataOUT = P2;
                return f;
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. If
        /// Set_Appserver was never called, com is null and nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
        }

    }
}
