// Plays the COM client's part: creates the bridge by its ProgId, as the client's CreateObject
// does, and makes its calls in the order a client would.
// Run: Example.exe HOST PORT USER PASSWORD COMPANY PROVIDER
using System;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using Midas;
using KNmProyeBD;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Renders a value that came back through COM so it can be printed. Object arrays are shown
        /// recursively as "{ a, b }", byte arrays are decoded as UTF-8 text, and DBNull and null
        /// are shown by name. For example, new object[] { 1, "A" } prints as "{ 1, A }".
        /// </summary>
        static string Show(object value)
        {
            if (value is object[])
                return "{ " + string.Join(", ", ((object[])value).Select(Show)) + " }";
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);
            if (value is DBNull)
                return "DBNull";
            return value == null ? "null" : value.ToString();
        }

        static int Main(string[] args)
        {
            // CreateObject resolves the ProgId through COM registration, so the bridge must be
            // registered before this runs. The one object it returns is cast below to both
            // interfaces, so provider calls go to the same instance that logs in.
            object bridge = Interaction.CreateObject("KNmProyeBD.KNmProye");
            IKNmProye server = (IKNmProye)bridge;
            IAppServer provider = (IAppServer)bridge;
            // Reading args[5] needs all six arguments; with fewer, this line throws
            // IndexOutOfRangeException.
            string providerName = args[5];
            object dataOut, ownerData = null;
            string error;

            // Set_Appserver has to come before any other call; the tests expect a call made before
            // it to fail with COMException.
            server.Set_Appserver(args[0], args[1]);
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut));
            // 1 means the login was refused, and error holds the server's reason; 0 means
            // accepted.
            if (login == 1)
            {
                Console.WriteLine("Login refused: " + error);
                return 1;
            }
            // The company is set after login; EjecutarSQL's reply later carries this company ahead
            // of the statement.
            server.AsignaEmpresa(new object[] { args[4] });
            Console.WriteLine("AsignaEmpresa: " + args[4]);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            int generic = server.Generic(new object[] { "consulta", 1 }, out dataOut);
            Console.WriteLine("Generic: " + generic + " " + Show(dataOut));
            Console.WriteLine("AS_GetProviderNames: " + Show(provider.AS_GetProviderNames()));

            int recsOut, errorCount;
            // parameters is passed by ref as a plain object, so the bridge may replace it; the
            // tests show a single value coming back as "".
            object parameters = new object[] { 1, "A" };
            object records = provider.AS_GetRecords(providerName, -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + Show(records));
            // The delta goes to the server as a byte array.
            object applied = provider.AS_ApplyUpdates(providerName, Encoding.UTF8.GetBytes("delta"), 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errorCount + " " + Show(applied));

            int sql = server.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Show(dataOut) + " " + error);
            server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "param", "U", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "NM001", 2026 }));
            server.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");
            ((IDisposable)bridge).Dispose();
            return 0;
        }
    }
}
