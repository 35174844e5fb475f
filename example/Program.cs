// Calls KNmRconc as a MIDAS client does: points it at the server, logs in, runs SQL and reads the records back.
using System;
using KNmRconcBD;

class Program
{
    static int Main(string[] args)
    {
        // Each argument is optional and is read by position: host, then port, then user.
        string host = args.Length > 0 ? args[0] : "localhost";
        string port = args.Length > 1 ? args[1] : "8523";
        string user = args.Length > 2 ? args[2] : "demo";

        KNmRconc server = new KNmRconc();
        server.Set_Appserver(host, port);
        object dataOut;
        string error;
        // A result of 1 means the login was refused, and error then holds the server's text.
        if (server.ProgramLogin(new object[] { user, "" }, out dataOut, out error) == 1)
        {
            Console.WriteLine("Login refused: " + error);
            return 1;
        }

        // Items after the statement text are its values, bound to @p1, @p2 in order; these results
        // are not checked.
        server.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS ciudades(codigo, nombre)" }, out dataOut, out error);
        server.EjecutarSQL(new object[] { "INSERT INTO ciudades VALUES (@p1, @p2)", 1, "Bogota" }, out dataOut, out error);
        server.EjecutarSQL(new object[] { "INSERT INTO ciudades VALUES (@p1, @p2)", 2, "Cali" }, out dataOut, out error);

        int recsOut;
        // DBNull.Value is passed when there are no parameters; ownerData is only handed through by
        // ref.
        object parameters = DBNull.Value, ownerData = null;
        // Count -1 asks for every record, and a null command text reads the whole table named by
        // the provider.
        object records = server.AS_GetRecords("ciudades", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("Records: " + recsOut);
        Console.WriteLine(records);
        Console.WriteLine("Server date: " + server.BuscarFechaServidor());
        // After Dispose, calls on this instance fail instead of logging in again.
        server.Dispose();
        return 0;
    }
}
