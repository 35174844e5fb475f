/*
 * Runs KNmRconc against AppServer's host on loopback and checks each reply against what AppService
 * computes. xUnit makes a new instance per test, so each test gets its own port, host and
 * KNmRconc. AppService keeps one static in-memory SQLite database for the whole run, so tables
 * outlive tests and restarts, and each test uses its own table name. Login, Sql, Out and Table
 * share the dataOut and error fields, so Out reads the reply of the last call. Every test logs in
 * first, because AppService keeps the user and company per session.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRconcBD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test opens the stand-in server on a free loopback port and drives KNmRconc as its caller does.
public class KNmRconcTests : IDisposable
{
    /// <summary>
    /// Chosen once per test and reused by RestartServer, so KNmRconc keeps reaching the same
    /// address.
    /// </summary>
    readonly int port;
    ServiceHost host;
    readonly KNmRconc server = new KNmRconc();
    /// <summary>
    /// Reply of the last Login or Sql call, read by Out.
    /// </summary>
    object dataOut;
    string error;
    /// <summary>
    /// Passed by ref to the AS_ calls and never read by the tests.
    /// </summary>
    object ownerData;
    int recsOut;

    public KNmRconcTests()
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once so the host can
        // bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServer.Program.Open(port);
        server.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort drops the host without waiting for open sessions; the static database stays for
        // the next test.
        host.Abort();
    }

    int Login(string user)
    {
        // AppService reads only the first item, the user, and refuses an empty one with 1.
        return server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    int Sql(string sql, params object[] values)
    {
        // Sql("...@p1, @p2", 7, "x") sends { sql, 7, "x" }, and AppService binds 7 to @p1 and "x"
        // to @p2.
        object[] dataIn = new object[values.Length + 1];
        dataIn[0] = sql;
        values.CopyTo(dataIn, 1);
        return server.EjecutarSQL(dataIn, out dataOut, out error);
    }

    object Out(int index)
    {
        // Throws InvalidCastException if the last call left dataOut as something other than an
        // object array.
        return ((object[])dataOut)[index];
    }

    static DataTable Table(object packet)
    {
        DataTable table = new DataTable();
        // Packets carry their schema, so column types come back too; SQLite integers come back as
        // long, hence the 2L in the asserts.
        table.ReadXml(new StringReader((string)packet));
        return table;
    }

    void RestartServer()
    {
        // The new host starts a new session with no user, while the static database keeps its
        // tables.
        host.Close();
        host = AppServer.Program.Open(port);
    }

    // The next reply comes too late for the caller, while the server still runs the call
    void ReplyTimeout()
    {
        // Reads KNmRconc's private field com by reflection; if that field is renamed, GetField
        // returns null and this line throws NullReferenceException.
        object channel = typeof(KNmRconc).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(100);
    }

    [Fact]
    public void ProgramLogin_AcceptsAUserAndReturnsTheServerTextWhenRefused()
    {
        Assert.Equal(0, Login("ana"));
        // AppService replies with the user first, then its clock.
        Assert.Equal("ana", Out(0));
        Assert.Equal(1, Login(""));
        Assert.Equal("A user is required to log in", error);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServerDate()
    {
        Login("ana");
        // Client and host share one machine clock, so a minute either way leaves room for the
        // call.
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQL_RunsStatementsWithValuesAndReturnsSqlErrors()
    {
        Login("ana");
        Assert.Equal(0, Sql("CREATE TABLE t3(a, b)"));
        Assert.Equal(0, Sql("INSERT INTO t3 VALUES (@p1, @p2)", 7, "x"));
        // A statement with no result columns answers with its affected-row count, here 1.
        Assert.Equal(1, Out(0));
        Assert.Equal(0, Sql("SELECT b FROM t3 WHERE a = @p1", 7));
        Assert.Equal("x", Table(Out(0)).Rows[0]["b"]);
        // EjecutarSQL catches the SQLite error and answers 1 with its message instead of a fault.
        Assert.Equal(1, Sql("SELEC b FROM t3"));
        Assert.Contains("syntax error", error);
    }

    [Fact]
    public void AS_GetRecords_RunsCommandTextOrReadsTheWholeTable()
    {
        Login("ana");
        Sql("CREATE TABLE t4(a)");
        Sql("INSERT INTO t4 VALUES (1), (2), (3)");
        object parameters = new object[] { 1 };
        // With @p1 = 1, rows 2 and 3 remain, so there are two records and the first is 2.
        object packet = server.AS_GetRecords("t4", -1, out recsOut, 0, "SELECT a FROM t4 WHERE a > @p1", ref parameters, ref ownerData);
        Assert.Equal(2, recsOut);
        Assert.Equal(2L, Table(packet).Rows[0]["a"]);
        // The test expects KNmRconc to hand Params back as an empty string.
        Assert.Equal("", parameters);
        parameters = DBNull.Value;
        // A null command text reads all of t4, and Count 1 trims three rows to the first by
        // removing index 1 twice.
        packet = server.AS_GetRecords("t4", 1, out recsOut, 0, null, ref parameters, ref ownerData);
        Assert.Equal(1, recsOut);
        Assert.Equal(1L, Table(packet).Rows[0]["a"]);
    }

    [Fact]
    public void AS_ApplyUpdates_InsertsTheDeltaAndAnswersDBNull()
    {
        Login("ana");
        Sql("CREATE TABLE t5(a, b)");
        Sql("INSERT INTO t5 VALUES (1, 'x')");
        object parameters = DBNull.Value;
        object delta = server.AS_GetRecords("t5", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        int errorCount;
        // AppService answers null when no row failed; the caller should see DBNull.Value for it.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("t5", delta, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        Sql("SELECT count(*) AS n FROM t5 WHERE b = @p1", "x");
        // The delta's one row was inserted again, so b = 'x' now counts 2.
        Assert.Equal(2L, Table(Out(0)).Rows[0]["n"]);
    }

    [Fact]
    public void AS_Execute_RunsTheCommandWithItsParameter()
    {
        Login("ana");
        Sql("CREATE TABLE t6(a)");
        object parameters = 5;
        // AppService binds the single value 5 as @p1 and writes the affected-row count, 1, back
        // into Params.
        server.AS_Execute("t6", "INSERT INTO t6 VALUES (@p1)", ref parameters, ref ownerData);
        Assert.Equal(1, parameters);
        Sql("SELECT a FROM t6");
        Assert.Equal(5L, Table(Out(0)).Rows[0]["a"]);
    }

    [Fact]
    public void AS_GetProviderNames_ListsTheTables()
    {
        Login("ana");
        Sql("CREATE TABLE t7(a)");
        // The list holds every table of the shared database, including salidas.
        Assert.Contains("t7", ((string)server.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void AS_GetParams_ReturnsTheProviderColumns()
    {
        Login("ana");
        Sql("CREATE TABLE t8(a, b)");
        Sql("INSERT INTO t8 VALUES (1, 2)");
        DataTable table = Table(server.AS_GetParams("t8", ref ownerData));
        Assert.Equal(new[] { "a", "b" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
        Assert.Empty(table.Rows);
    }

    [Fact]
    public void AS_RowRequest_ReturnsTheRequestedRow()
    {
        Login("ana");
        Sql("CREATE TABLE t9(a)");
        Sql("INSERT INTO t9 VALUES ('uno'), ('dos')");
        // Row 2 is matched against rowid, which SQLite gave to 'dos', the second row inserted into
        // this new table.
        DataTable table = Table(server.AS_RowRequest("t9", 2, 0, ref ownerData));
        Assert.Equal(1, table.Rows.Count);
        Assert.Equal("dos", table.Rows[0]["a"]);
    }

    [Fact]
    public void AS_DataRequest_SendsTheDataOrAnEmptyItemForDBNull()
    {
        Login("ana");
        Assert.Equal("P:a,b", server.AS_DataRequest("P", new object[] { "a", "b" }));
        Assert.Equal("P:", server.AS_DataRequest("P", DBNull.Value));
    }

    [Fact]
    public void Generic_SendsTheItemsOrAnEmptyItemForDBNull_AfterAsignaEmpresa()
    {
        Login("ana");
        server.AsignaEmpresa(new object[] { "E01" });
        Assert.Equal(2, server.Generic(new object[] { "x", 3 }, out dataOut));
        // AppService puts the session's user and company ahead of the items and returns the item
        // count, 2.
        Assert.Equal(new object[] { "ana", "E01", "x", 3 }, (object[])dataOut);
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        // DBNull.Value arrives as one empty string, so the count is 1.
        Assert.Equal(new object[] { "ana", "E01", "" }, (object[])dataOut);
    }

    [Fact]
    public void ActualizarSalidas_RecordsTheProgramExit()
    {
        Login("ana");
        server.ActualizarSalidas("NM013");
        Sql("SELECT usuario FROM salidas WHERE programa = @p1", "NM013");
        Assert.Equal("ana", Table(Out(0)).Rows[0]["usuario"]);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsAPathForEachProgram()
    {
        Login("ana");
        server.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "/e", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "NM01.exe /e", "NM02.exe /e" }, (object[])dataOut);
    }

    [Fact]
    public void GenerarRMT_SendsTheItems()
    {
        Login("ana");
        Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void LostConnection_LogsInAgainAndRetries_OrThrowsTheRefusedLogin()
    {
        Login("ana");
        Sql("CREATE TABLE t16(a)");
        // The old session is gone, so the next call must log in again on the new host.
        RestartServer();
        object parameters = DBNull.Value;
        server.AS_GetRecords("t16", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        // t16 survived the restart in the static database and is still empty.
        Assert.Equal(0, recsOut);
        server.Generic(new object[0], out dataOut);
        // The new session's user is ana, which only a fresh login by KNmRconc could have set.
        Assert.Equal("ana", Out(0));

        Login("");
        RestartServer();
        COMException refused = Assert.Throws<COMException>(() => Sql("SELECT 1"));
        // Only an empty user draws this text, so the retry used the last, refused user and
        // surfaced the refusal as the exception message.
        Assert.Equal("A user is required to log in", refused.Message);
    }

    [Fact]
    public void TimedOutReply_IsNotSentAgain()
    {
        Login("ana");
        Sql("CREATE TABLE n(x)");
        // Fills n with 1 to 3000, so the trigger sums 9,000,000 pairs for each row inserted into
        // slow; the test expects that to take longer than the 100 ms timeout.
        Sql("WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 3000) INSERT INTO n SELECT x FROM c");
        Sql("CREATE TABLE slow(a)");
        Sql("CREATE TRIGGER slow_insert AFTER INSERT ON slow BEGIN SELECT sum(n.x + m.x) FROM n, n AS m; END");
        object parameters = DBNull.Value;
        // Count 1 keeps a single row, a = 1, as the delta.
        object delta = server.AS_GetRecords("n", 1, out recsOut, 0, "SELECT x AS a FROM n", ref parameters, ref ownerData);
        int errorCount;
        ReplyTimeout();
        Assert.Throws<COMException>(() => server.AS_ApplyUpdates("slow", delta, 0, out errorCount, ref ownerData));
        // Set again on whatever channel the field holds after the failed call.
        ReplyTimeout();
        Assert.Throws<COMException>(() => Sql("INSERT INTO slow VALUES (2)"));
        // AppService holds dbLock for each insert, so this select waits for both and sees exactly
        // 2 rows; a resent call would leave 3 or more.
        Sql("SELECT a FROM slow");
        Assert.Equal(2, Table(Out(0)).Rows.Count);
    }

    [Fact]
    public void ServerFault_ReachesTheCallerAsCOMException()
    {
        Login("ana");
        object parameters = 1;
        // AS_Execute does not catch the SQLite error, so it leaves the host as a fault, and the
        // caller should get its text as a COMException.
        COMException fault = Assert.Throws<COMException>(() => server.AS_Execute("x", "DELETE FROM missing", ref parameters, ref ownerData));
        Assert.Contains("no such table: missing", fault.Message);
        parameters = DBNull.Value;
        // An empty command text selects from the provider name, so a missing table faults the same
        // way.
        fault = Assert.Throws<COMException>(() => server.AS_GetRecords("missing", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Contains("no such table: missing", fault.Message);
    }

    [Fact]
    public void Dispose_ReleasesTheConnection()
    {
        Login("ana");
        server.Dispose();
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }
}
