// Plain stand-in for the back-end service of IKNmSuspeWCF (not the real back end): it hosts the
// contract of src/ServiceReference at net.tcp://localhost:PORT/IKNmSuspeWCF and computes each
// answer from what it receives, with one in-memory store of packets for all sessions.
// Start: mono KNmSuspeServer.exe PORT; it runs until its input closes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmSuspeBD.ServiceReference;

namespace KNmSuspeServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servidor : IKNmSuspeWCF
    {
        private static readonly Dictionary<string, List<byte[]>> paquetes = new Dictionary<string, List<byte[]>>();
        private string usuario;
        private string salidas;
        private object[] empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKNmSuspeWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKNmSuspeWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("KNmSuspeServer escuchando en net.tcp://localhost:" + args[0] + "/IKNmSuspeWCF");
            Console.In.ReadToEnd();
            host.Close();
        }

        private void Sesion()
        {
            if (usuario == null)
                throw new FaultException("No hay sesión: llame primero a ProgramLogin");
        }

        private static List<byte[]> Lista(string ProviderName)
        {
            List<byte[]> lista;
            if (!paquetes.TryGetValue(ProviderName, out lista))
                paquetes[ProviderName] = lista = new List<byte[]>();
            return lista;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no válido";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
                Lista(ProviderName).Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
            {
                List<byte[]> lista = Lista(ProviderName);
                byte[][] leidos = lista.Take(Count < 0 ? lista.Count : Count).ToArray();
                RecsOut = leidos.Length;
                return leidos.SelectMany(p => p).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (paquetes)
                return string.Join(",", paquetes.Where(p => p.Value.Count > 0).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
                return Lista(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salidas = pStCodProg;
            Console.WriteLine("ActualizarSalidas: " + salidas);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN;
            Console.WriteLine("AsignaEmpresa: " + string.Join(",", empresa));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
