/*
 * Exercises the KNmProye bridge in three ways: rules that hold with no server at all, calls
 * through one AppServer process shared by a class fixture, and recovery after that process is
 * killed and restarted. The shared-server tests log in through AppServerProcess.Connect, make one
 * call and check the reply, which the server builds from the request and from its session's state,
 * or look for the line the server printed. Server faults, and casts that fail inside a call, reach
 * the caller as COMException; a non-array where AS_DataRequest or Generic expects an array throws
 * InvalidCastException directly. Each reconnect test starts its own process so that it can restart
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmProyeBD;
using Xunit;

public class RulesWithoutServerTests
{
    [Fact]
    public void CallBeforeSetAppserverReachesClientAsCOMException()
    {
        KNmProye bridge = new KNmProye();
        object dataOut;
        string error;
        // With no address set, the test expects a login, a plain call and a provider call alike to
        // fail as COMException.
        Assert.Throws<COMException>(() => bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
    }

    [Fact]
    public void DisposeBeforeSetAppserverDoesNothing()
    {
        // Passes only if Dispose throws nothing when Set_Appserver was never called.
        new KNmProye().Dispose();
    }

    [Fact]
    public void NonArrayToDataRequestOrGenericIsInvalidCastException()
    {
        KNmProye bridge = new KNmProye();
        object dataOut;
        // This fails with no server set, and the exception is not wrapped as COMException, so the
        // cast of the object argument to an array happens before any server is contacted.
        Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("EMPLEADOS", "fila"));
        Assert.Throws<InvalidCastException>(() => bridge.Generic("dato", out dataOut));
    }
}

/// <summary>
/// IClassFixture shares one AppServerProcess across this class's tests. The server keeps login and
/// company per session, and each test uses its own bridge, so the tests don't depend on one
/// another's calls.
/// </summary>
public class CallsThroughServerTests : IClassFixture<AppServerProcess>
{
    private readonly AppServerProcess server;

    public CallsThroughServerTests(AppServerProcess server)
    {
        this.server = server;
    }

    [Fact]
    public void ProgramLoginAcceptsUserAndRefusesEmptyPassword()
    {
        // Uses a fresh bridge instead of Connect, because Connect itself asserts a successful
        // login.
        using (KNmProye bridge = new KNmProye())
        {
            bridge.Set_Appserver("localhost", server.Port);
            object dataOut;
            string error;
            // The server refuses an empty password with code 1 and its error text. The same bridge
            // then logs in on the second try, so a refused login doesn't block a later one.
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("User and password are required", error);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }
    }

    [Fact]
    public void GenericSendsDBNullAsOneEmptyString()
    {
        using (KNmProye bridge = server.Connect())
        {
            object dataOut;
            // DBNull in place of the array reaches the server as { "" }; Generic echoes what it
            // receives and returns its length, so the answer is 1.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }
    }

    [Fact]
    public void BuscarFechaServidorAnswersServerClock()
    {
        // The server answers with its own DateTime.Now; the two-minute window allows for the delay
        // of the call.
        using (KNmProye bridge = server.Connect())
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasReachesServer()
    {
        using (KNmProye bridge = server.Connect())
            bridge.ActualizarSalidas("NM777");
        // ActualizarSalidas returns nothing, so the test looks for the line the server printed.
        // Printed polls for up to five seconds because another thread reads the output.
        Assert.True(server.Printed("ActualizarSalidas(NM777)"));
    }

    [Fact]
    public void BuscarPathProgramaArregloAnswersPathsAndReportsNonArray()
    {
        using (KNmProye bridge = server.Connect())
        {
            object dataOut;
            bridge.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "U", "ana", out dataOut);
            // For each entry the server builds "/programas/" + name + "?" + params, giving one
            // path per program.
            Assert.Equal(new object[] { "/programas/NM001?p=1", "/programas/NM002?p=1" }, dataOut);
            // A string where the array belongs fails inside the call. That failure reaches the
            // caller as a COMException whose message names InvalidCastException, unlike the
            // uncaught cast at the top of the file.
            COMException ex = Assert.Throws<COMException>(() => bridge.BuscarPathProgramaArreglo("NM001", "p=1", "U", "ana", out dataOut));
            Assert.Contains("InvalidCastException", ex.Message);
        }
    }

    [Fact]
    public void GenerarRMTAnswersItemCount()
    {
        using (KNmProye bridge = server.Connect())
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "NM001", 2026 }));
    }

    [Fact]
    public void AsignaEmpresaIsSeenByEjecutarSQL()
    {
        using (KNmProye bridge = server.Connect())
        {
            object dataOut;
            string error;
            // The company is kept in the server's session, so EjecutarSQL on the same bridge
            // echoes "EMP01" ahead of the statement. An empty statement gives 1 and an error
            // instead.
            bridge.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EMP01", "UPDATE T SET A = 1" }, dataOut);
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("The statement is empty", error);
        }
    }

    [Fact]
    public void AS_GetRecordsWrapsSingleParamAndHandsBackEmptyString()
    {
        using (KNmProye bridge = server.Connect())
        {
            int recsOut;
            object ownerData = null;
            // The single value 5 reaches the server as a one-element array. The reply is therefore
            // "EMPLEADOS|SELECT|5", and RecsOut, the array's length, is 1. The ref parameters
            // comes back as "".
            object parameters = 5;
            object records = bridge.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("EMPLEADOS|SELECT|5", Encoding.UTF8.GetString((byte[])records));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // DBNull becomes one empty element, and the null CommandText joins as empty:
            // "EMPLEADOS" + "|" + "" + "|" + "" gives "EMPLEADOS||", with RecsOut 1.
            records = bridge.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("EMPLEADOS||", Encoding.UTF8.GetString((byte[])records));
            Assert.Equal(1, recsOut);
        }
    }

    [Fact]
    public void AS_ApplyUpdatesHandsNullOnAsDBNull()
    {
        using (KNmProye bridge = server.Connect())
        {
            int errorCount;
            object ownerData = null;
            // The server returns null, and the bridge hands it back as DBNull.Value.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("delta"), 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }
    }

    [Fact]
    public void AS_GetProviderNamesAnswersServedProviders()
    {
        using (KNmProye bridge = server.Connect())
            Assert.Equal("EMPLEADOS,NOMINA", bridge.AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParamsAnswersOwnerData()
    {
        using (KNmProye bridge = server.Connect())
        {
            // The server returns the OwnerData it received; the non-ASCII text checks that the
            // value comes back unchanged.
            object ownerData = "dueño";
            Assert.Equal("dueño", bridge.AS_GetParams("NOMINA", ref ownerData));
        }
    }

    [Fact]
    public void AS_RowRequestAnswersRow()
    {
        using (KNmProye bridge = server.Connect())
        {
            object ownerData = null;
            Assert.Equal("fila", bridge.AS_RowRequest("EMPLEADOS", "fila", 1, ref ownerData));
        }
    }

    [Fact]
    public void AS_DataRequestSendsArrayAndDBNull()
    {
        using (KNmProye bridge = server.Connect())
        {
            // The server answers Data[0]; DBNull is sent as { "" }, so the second call answers "".
            Assert.Equal("primero", bridge.AS_DataRequest("EMPLEADOS", new object[] { "primero", "segundo" }));
            Assert.Equal("", bridge.AS_DataRequest("EMPLEADOS", DBNull.Value));
        }
    }

    [Fact]
    public void AS_ExecuteReachesServer()
    {
        using (KNmProye bridge = server.Connect())
        {
            object parameters = 3, ownerData = null;
            bridge.AS_Execute("NOMINA", "DELETE FROM T", ref parameters, ref ownerData);
        }
        // The server prints Params 3 as "3" and the null OwnerData as empty, which gives the
        // trailing ", )".
        Assert.True(server.Printed("AS_Execute(NOMINA, DELETE FROM T, 3, )"));
    }

    [Fact]
    public void ServiceFaultReachesClientAsCOMExceptionWithItsText()
    {
        using (KNmProye bridge = server.Connect())
        {
            object ownerData = null;
            // NADA isn't a served provider, so the server faults with "Unknown provider: NADA",
            // and the COMException carries exactly that text.
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetParams("NADA", ref ownerData));
            Assert.Equal("Unknown provider: NADA", ex.Message);
        }
    }
}

/// <summary>
/// Each test starts its own AppServerProcess because it kills and restarts it, which would break
/// tests sharing a fixture.
/// </summary>
public class ReconnectTests
{
    [Fact]
    public void AS_GetRecordsReconnectsAndLogsInAgainAfterServerRestart()
    {
        using (AppServerProcess server = new AppServerProcess())
        using (KNmProye bridge = server.Connect())
        {
            // Dispose kills the process and Start relaunches it on the same port, so the bridge's
            // old session is gone.
            server.Dispose();
            server.Start();
            int recsOut;
            object parameters = new object[] { 1, 2 }, ownerData = null;
            // The read succeeds after the restart: the bridge is expected to reconnect and log in
            // again with the saved user and password, which the server prints as ProgramLogin({
            // ana, secreto }).
            object records = bridge.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("EMPLEADOS|SELECT|1,2", Encoding.UTF8.GetString((byte[])records));
            Assert.True(server.Printed("ProgramLogin({ ana, secreto })"));
        }
    }

    [Fact]
    public void WritesAreNotSubmittedAgainAfterTimeout()
    {
        using (AppServerProcess server = new AppServerProcess())
        using (KNmProye updates = server.Connect())
        using (KNmProye statements = server.Connect())
        {
            server.Dispose();
            server.Start();
            int errorCount;
            object ownerData = null, dataOut;
            string error;
            // After the restart, writes must fail rather than be sent again. The assertions pin
            // each exact timeout text, and the two members' texts differ in spacing.
            COMException ex = Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("delta"), 0, out errorCount, ref ownerData));
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            ex = Assert.Throws<COMException>(() => statements.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out dataOut, out error));
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            // Printed waits up to five seconds for each name, so this check takes about ten
            // seconds when it passes.
            Assert.False(server.Printed("AS_ApplyUpdates") || server.Printed("EjecutarSQL"));
        }
    }
}
