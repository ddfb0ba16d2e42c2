// Stand-in: un servidor de aplicaciones Kactus mínimo, sin base de datos ni reglas de negocio.
// Atiende el contrato IKGnTexprWCF por net.tcp y contesta desde la petición y su propia memoria.
// Uso: mono KGnTexprServer.exe puerto
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KGnTexprBD.ServiceReference;

namespace KGnTexprServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class KGnTexprWCF : IKGnTexprWCF
    {
        #region Declaración de variables
        private readonly Dictionary<string, object> g_paquetes = new Dictionary<string, object>();
        private readonly Dictionary<string, string> g_comandos = new Dictionary<string, string>();
        private readonly List<string> g_salidas = new List<string>();
        private object[] g_empresa;
        #endregion
        #region Funciones del Appserver
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Console.WriteLine("AS_ApplyUpdates " + ProviderName);
            lock (g_paquetes) g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Console.WriteLine("AS_GetRecords " + ProviderName);
            object value;
            lock (g_paquetes) g_paquetes.TryGetValue(ProviderName, out value);
            RecsOut = value == null ? 0 : 1;
            OwnerData = string.Join(";", Params);
            return value;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Console.WriteLine("AS_DataRequest " + ProviderName);
            return ProviderName + ":" + string.Join(";", Data);
        }

        public object AS_GetProviderNames()
        {
            Console.WriteLine("AS_GetProviderNames");
            lock (g_paquetes) return string.Join(";", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Console.WriteLine("AS_GetParams " + ProviderName);
            string value;
            lock (g_comandos) g_comandos.TryGetValue(ProviderName, out value);
            return value;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Console.WriteLine("AS_RowRequest " + ProviderName + " " + RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Console.WriteLine("AS_Execute " + ProviderName);
            lock (g_comandos) g_comandos[ProviderName] = CommandText;
        }
        #endregion
        #region Funciones de Kactus
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Console.WriteLine("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
            lock (g_salidas) g_salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Console.WriteLine("BuscarPathProgramaArreglo " + pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = "/kactus/" + pStTipUsua + "/" + pArrPrograma[i] + ".exe";
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Console.WriteLine("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Console.WriteLine("AsignaEmpresa " + pDataIN[0]);
            g_empresa = pDataIN;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("EjecutarSQL " + pDataIN[0]);
            string lSql = pDataIN[0] as string;
            if (string.IsNullOrEmpty(lSql))
                throw new FaultException("El texto SQL está vacío");
            pDataOUT = new object[] { lSql };
            pStError = "";
            return 0;
        }
        #endregion
    }

    public static class Program
    {
        #region Abrir(int puerto)
        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(new KGnTexprWCF());
            host.AddServiceEndpoint(typeof(IKGnTexprWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/IKGnTexprWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }
        #endregion

        public static void Main(string[] args)
        {
            var host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
