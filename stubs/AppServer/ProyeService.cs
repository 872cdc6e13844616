// Stand-in for the application server: answers each call from the request and from the
// session's state (login, company). No database stands behind it.
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmProyeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ProyeService : IProyeWcfService
    {
        public static string[] Providers = new string[0];

        private bool loggedIn;
        private object company = "";

        static string Show(object value)
        {
            if (value is object[])
                return "{ " + string.Join(", ", ((object[])value).Select(Show)) + " }";
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);
            return Convert.ToString(value);
        }

        static void Print(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        /// <summary>Prints the call, then refuses it in a session that has not logged in.</summary>
        void Receive(string operation, params object[] args)
        {
            Print(operation, args);
            if (!loggedIn)
                throw new FaultException(operation + ": the session has not logged in");
        }

        void ReceiveFor(string ProviderName, string operation, params object[] args)
        {
            Receive(operation, new object[] { ProviderName }.Concat(args).ToArray());
            if (!Providers.Contains(ProviderName))
                throw new FaultException("Unknown provider: " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("ProgramLogin", (object)pDataIN);
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (user == "" || password == "")
            {
                pDataOUT = null;
                pStError = "User and password are required";
                return 1;
            }
            loggedIn = true;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Receive("AsignaEmpresa", (object)pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Receive("EjecutarSQL", (object)pDataIN);
            string statement = Convert.ToString(pDataIN[0]);
            if (statement == "")
            {
                pDataOUT = null;
                pStError = "The statement is empty";
                return 1;
            }
            pDataOUT = new object[] { company, statement };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Receive("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Receive("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Receive("ActualizarSalidas", pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Receive("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Receive("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)("/programas/" + program + "?" + pStParams)).ToArray();
        }

        public object AS_GetProviderNames()
        {
            Receive("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ReceiveFor(ProviderName, "AS_GetRecords", Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + string.Join(",", Params));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ReceiveFor(ProviderName, "AS_ApplyUpdates", Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ReceiveFor(ProviderName, "AS_DataRequest", Data);
            return Data[0];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ReceiveFor(ProviderName, "AS_RowRequest", Row, RequestType, OwnerData);
            return Row;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ReceiveFor(ProviderName, "AS_GetParams", OwnerData);
            return OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ReceiveFor(ProviderName, "AS_Execute", CommandText, Params, OwnerData);
        }
    }
}
