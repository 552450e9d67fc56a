// Stand-in for the Kactus application server (the host program that implements IKNmCtcovWCF),
// which can't be had here. Each answer is computed from what the call sent and from its session.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmCtcovBD.ServiceReference;

namespace KNmCtcovServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCtcovServicio : IKNmCtcovWCF
    {
        private static string[] g_proveedores = new string[0];
        private string g_usuario = null;
        private object g_empresa = null;

        // Abre el servidor en net.tcp://localhost:pPuerto/KNmCtcovWCF con los proveedores DataSnap dados
        public static ServiceHost Abrir(int pPuerto, string[] pProveedores)
        {
            g_proveedores = pProveedores;
            ServiceHost l_host = new ServiceHost(typeof(KNmCtcovServicio));
            SerializadorConTiposConocidos.Aplicar(l_host.AddServiceEndpoint(typeof(IKNmCtcovWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/KNmCtcovWCF").Contract);
            l_host.Open();
            return l_host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Servidor KNmCtcovWCF en net.tcp://localhost:" + args[0] + "/KNmCtcovWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Registrar(string pOperacion, object[] pValores)
        {
            Console.WriteLine(pOperacion + " usuario=" + g_usuario + " valores=" + string.Join(",", pValores ?? new object[0]));
            if (g_usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        private int Responder(string pOperacion, object[] pValores, out object[] pDataOUT)
        {
            Registrar(pOperacion, pValores);
            pDataOUT = new object[] { pOperacion, g_usuario, g_empresa }.Concat(pValores).ToArray();
            return pValores.Length;
        }

        private object[] Proveedor(string pOperacion, string pProveedor, params object[] pValores)
        {
            object[] l_valores = new object[] { pProveedor }.Concat(pValores ?? new object[0]).ToArray();
            Registrar(pOperacion, l_valores);
            if (!g_proveedores.Contains(pProveedor))
                throw new FaultException("Proveedor no registrado: " + pProveedor);
            return l_valores;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin valores=" + string.Join(",", pDataIN ?? new object[0]));
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            g_usuario = (string)pDataIN[0];
            pDataOUT = new object[] { g_usuario, OperationContext.Current.SessionId };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Responder("Generic", pDataIN, out pDataOUT);
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", new object[] { pStCodProg });
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Código de programa vacío");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Responder("BuscarPathProgramaArreglo", pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray(), out pDataOUT);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            g_empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Responder("EjecutarSQL", pDataIN, out pDataOUT);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Responder("Procesar", pDataIn, out pDataOut);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Responder("Progreso", pDataIn, out pDataOut);
        }

        public int ProcesarWeb(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Responder("ProcesarWeb", pDataIn, out pDataOut);
        }

        // Proveedores DataSnap (IAppServer)

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", null);
            return string.Join(",", g_proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Proveedor("AS_GetRecords", ProviderName, new object[] { CommandText }.Concat(Params).ToArray());
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Proveedor("AS_DataRequest", ProviderName, Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor("AS_RowRequest", ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Proveedor("AS_Execute", ProviderName, CommandText);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }
    }
}
