// Stand-in for the application server behind IKNmDcadoWCF: answers computed from what it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmDcadoBD.ServiceReference;
namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmDcadoWCF, IDisposable
    {
        private static readonly List<string> g_proveedores = new List<string>();
        private string g_usuario;

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor en net.tcp://localhost:" + args[0] + "/KNmDcadoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the host at net.tcp://localhost:{pPuerto}/KNmDcadoWCF, one instance per session.
        /// </summary>
        public static ServiceHost Iniciar(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            SerializadorTiposConocidos.Aplicar(host.AddServiceEndpoint(typeof(IKNmDcadoWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/KNmDcadoWCF"));
            host.Open();
            return host;
        }

        /// <summary>
        /// Called when the session's channel closes or is aborted.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("Fin de sesión");
        }

        /// <summary>
        /// Prints the call and refuses it while the session is not logged in.
        /// </summary>
        private void Recibir(string pStOperacion, params object[] pArgumentos)
        {
            Console.WriteLine(pStOperacion + " " + Texto(pArgumentos));
            if (g_usuario == null)
            {
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
            }
        }

        private static string Texto(object pValor)
        {
            object[] lArreglo = pValor as object[];
            return lArreglo == null ? Convert.ToString(pValor) : "{" + string.Join(", ", lArreglo.Select(Texto)) + "}";
        }

        private void Proveedor(string pStOperacion, string ProviderName, params object[] pArgumentos)
        {
            Recibir(pStOperacion, new object[] { ProviderName }.Concat(pArgumentos).ToArray());
            lock (g_proveedores)
            {
                if (!g_proveedores.Contains(ProviderName))
                {
                    g_proveedores.Add(ProviderName);
                }
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText }.Concat(Params).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (g_proveedores)
            {
                return g_proveedores.ToArray<object>();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
