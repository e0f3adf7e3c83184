// Stand-in for the KNmCudisWCF application server, the Kactus back end that KNmCudis calls over WCF.
// It answers each call of the contract IKNmCudisWCF from the request and the session, with no database.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmCudisBD.ServiceReference;

namespace KNmCudisWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCudisWCF : IKNmCudisWCF
    {
        string g_usuario;
        object g_empresa = "";
        Dictionary<string, object> g_paquetes = new Dictionary<string, object>();
        Dictionary<string, object> g_parametros = new Dictionary<string, object>();

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmCudisWCF));
            host.AddServiceEndpoint(typeof(IKNmCudisWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/KNmCudisWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("KNmCudisWCF en net.tcp://localhost:" + args[0] + "/KNmCudisWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        void Sesion()
        {
            if (g_usuario == null)
            {
                throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
            }
        }

        object[] Datos(object[] pDataIN)
        {
            List<object> datos = new List<object> { g_usuario, g_empresa };
            datos.AddRange(pDataIN);
            return datos.ToArray();
        }

        string Primero(object[] pDataIN)
        {
            return pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
        }

        object Paquete(Dictionary<string, object> pTabla, string pStNombre)
        {
            object paquete;
            pTabla.TryGetValue(pStNombre, out paquete);
            return paquete;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (Primero(pDataIN) == "")
            {
                pStError = "Usuario no valido";
                return 1;
            }
            g_usuario = Primero(pDataIN);
            pDataOUT = new object[] { "Bienvenido " + g_usuario, pDataIN.Length };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object paquete = Paquete(g_paquetes, ProviderName);
            RecsOut = paquete == null ? 0 : 1;
            OwnerData = CommandText.Trim() + "|" + string.Join(",", Params);
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Paquete(g_parametros, ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            OwnerData = Row;
            return Paquete(g_paquetes, ProviderName);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            g_parametros[ProviderName] = Params;
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = Datos(pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Codigo de programa vacio");
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = Array.ConvertAll(pArrPrograma, p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            g_empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = "";
            if (Primero(pDataIN) == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = Datos(pDataIN);
            return 0;
        }
    }
}
