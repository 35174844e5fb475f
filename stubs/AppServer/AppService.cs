// Stands in for the application server that KNmRconc calls: each answer is computed from its input, over one in-memory SQLite database.
namespace AppServer
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using Mono.Data.Sqlite;
    using KNmRconcBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmRconcWCF
    {
        static SqliteConnection db;
        static readonly object dbLock = new object();
        string user;
        object company;

        public static void OpenDatabase()
        {
            lock (dbLock)
            {
                if (db != null) return;
                db = new SqliteConnection("Data Source=:memory:");
                db.Open();
                Execute("CREATE TABLE salidas(programa, usuario, fecha)");
            }
        }

        static SqliteCommand Command(string sql, object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, db);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + (i + 1), values[i]);
            return cmd;
        }

        static int Execute(string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(sql, values))
                return cmd.ExecuteNonQuery();
        }

        static DataTable Query(string name, string sql, params object[] values)
        {
            DataTable table = new DataTable(name);
            using (SqliteCommand cmd = Command(sql, values))
            using (SqliteDataReader reader = cmd.ExecuteReader())
                table.Load(reader);
            return table;
        }

        static string Packet(DataTable table)
        {
            StringWriter writer = new StringWriter();
            table.WriteXml(writer, XmlWriteMode.WriteSchema);
            return writer.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "A user is required to log in";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, DateTime.Now };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            lock (dbLock)
            {
                try
                {
                    using (SqliteCommand cmd = Command((string)pDataIN[0], pDataIN.Skip(1).ToArray()))
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                        {
                            DataTable table = new DataTable("EjecutarSQL");
                            table.Load(reader);
                            pDataOUT = new object[] { Packet(table) };
                        }
                        else
                            pDataOUT = new object[] { reader.RecordsAffected };
                    }
                    pStError = "";
                    return 0;
                }
                catch (SqliteException ex)
                {
                    pDataOUT = new object[0];
                    pStError = ex.Message;
                    return 1;
                }
            }
        }

        public object AS_GetProviderNames()
        {
            lock (dbLock)
                return string.Join(",", Query("names", "SELECT name FROM sqlite_master WHERE type = 'table'")
                    .Rows.Cast<DataRow>().Select(r => r[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            DataTable table;
            lock (dbLock)
                table = Query(ProviderName, string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + ProviderName : CommandText, Params);
            while (Count >= 0 && table.Rows.Count > Count)
                table.Rows.RemoveAt(Count);
            RecsOut = table.Rows.Count;
            return Packet(table);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            DataColumn[] columns = delta.Columns.Cast<DataColumn>().ToArray();
            string sql = "INSERT INTO " + ProviderName + " (" + string.Join(", ", columns.Select(c => c.ColumnName))
                + ") VALUES (" + string.Join(", ", columns.Select(c => "@p" + (c.Ordinal + 1))) + ")";
            string errors = null;
            ErrorCount = 0;
            lock (dbLock)
                foreach (DataRow row in delta.Rows)
                {
                    try
                    {
                        Execute(sql, row.ItemArray);
                    }
                    catch (SqliteException ex)
                    {
                        ErrorCount++;
                        errors = errors == null ? ex.Message : errors + "\n" + ex.Message;
                    }
                }
            return errors;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (dbLock)
                Params = Execute(CommandText, Params);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (dbLock)
                return Packet(Query(ProviderName, "SELECT * FROM " + ProviderName + " LIMIT 0"));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (dbLock)
                return Packet(Query(ProviderName, "SELECT * FROM " + ProviderName + " WHERE rowid = @p1", Row));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderName + ":" + string.Join(",", Data);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (dbLock)
                Execute("INSERT INTO salidas(programa, usuario, fecha) VALUES (@p1, @p2, @p3)", pStCodProg, user, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }
    }
}
