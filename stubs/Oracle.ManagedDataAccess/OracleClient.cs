// Stand-in for Oracle.ManagedDataAccess (Oracle's client can't be had here): only the members the code calls.
// A stored-procedure command "PKG.NAME" runs CALL pkg.name(inputs..., refcursor) on PostgreSQL through Npgsql;
// inputs bind by position, empty strings go as NULL (as Oracle does), the RefCursor is fetched into a DataTable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType { Clob, NVarchar2, RefCursor, Varchar2 }

    public class OracleException : Exception
    {
        public OracleException(string message, Exception inner) : base(message, inner) { }
    }

    public class OracleParameter
    {
        public OracleParameter(string name, OracleDbType type) : this(name, type, ParameterDirection.Input) { }
        public OracleParameter(string name, OracleDbType type, ParameterDirection direction)
        {
            ParameterName = name; OracleDbType = type; Direction = direction;
        }
        public string ParameterName { get; set; }
        public OracleDbType OracleDbType { get; set; }
        public ParameterDirection Direction { get; set; }
        public object Value { get; set; }
        public int Size { get; set; }
    }

    public class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        private readonly List<OracleParameter> list = new List<OracleParameter>();
        public OracleParameter Add(OracleParameter p) { list.Add(p); return p; }
        public IEnumerator<OracleParameter> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class OracleConnection
    {
        internal NpgsqlConnection conn;
        public OracleConnection(string connectionString) { conn = new NpgsqlConnection(connectionString); }
        public void Open()
        {
            try { conn.Open(); }
            catch (Exception e) { throw new OracleException(e.Message, e); }
        }
        public void Close() { conn.Close(); }
        public OracleTransaction BeginTransaction(IsolationLevel level) { return new OracleTransaction(conn.BeginTransaction(level)); }
        public OracleCommand CreateCommand() { return new OracleCommand { Connection = this }; }
    }

    public class OracleTransaction
    {
        internal NpgsqlTransaction tx;
        internal OracleTransaction(NpgsqlTransaction tx) { this.tx = tx; }
        public void Commit() { tx.Commit(); }
    }

    // Runs the command's procedure and fills the DataSet with the rows of its cursor (an empty table when it has none).
    public class OracleDataAdapter
    {
        private readonly OracleCommand command;
        public OracleDataAdapter(OracleCommand command) { this.command = command; }
        /// <summary>
        /// Unlike Oracle's adapter, which opens a closed connection itself and closes it again,
        /// this Fill needs the connection to be open already.
        /// </summary>
        public int Fill(DataSet ds)
        {
            DataTable table = command.run(p => p.Value);
            ds.Tables.Add(table);
            return table.Rows.Count;
        }
    }

    public class OracleCommand : IDisposable
    {
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public int ArrayBindCount { get; set; }
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public int ExecuteNonQuery()
        {
            // array values with no rows to bind: nothing to run
            int rows = ArrayBindCount > 0 ? ArrayBindCount : Parameters.Any(p => p.Value is Array) ? 0 : 1;
            // Oracle sends all ArrayBindCount rows in one execution, but this stub calls the
            // procedure once per row. When no transaction is set, each row runs in its own, so
            // earlier rows stay committed if a later one fails.
            for (int r = 0; r < rows; r++)
                run(p => ArrayBindCount > 0 && p.Value is Array a ? a.GetValue(r) : p.Value);
            return rows;
        }

        internal DataTable run(Func<OracleParameter, object> valueOf)
        {
            var inputs = Parameters.Where(p => p.OracleDbType != OracleDbType.RefCursor).ToList();
            bool cursor = Parameters.Any(p => p.OracleDbType == OracleDbType.RefCursor);
            var args = inputs.Select((p, i) => "@p" + i).ToList();
            if (cursor) args.Add("NULL");
            var table = new DataTable();
            bool own = Transaction == null;
            var tx = own ? Connection.conn.BeginTransaction() : Transaction.tx;
            try
            {
                // as in an Oracle package body, the package's own tables come first
                string proc = CommandText.Trim().ToLower();
                string pkg = proc.Contains('.') ? proc.Substring(0, proc.IndexOf('.')) : "public";
                using (var path = new NpgsqlCommand("SET LOCAL search_path TO \"" + pkg.Replace("\"", "") + "\", public", Connection.conn, tx))
                    path.ExecuteNonQuery();
                using (var cmd = new NpgsqlCommand("CALL " + proc + "(" + string.Join(",", args) + ")", Connection.conn, tx))
                {
                    for (int i = 0; i < inputs.Count; i++)
                    {
                        object v = valueOf(inputs[i]);
                        string s = v == null || v is DBNull ? null : Convert.ToString(v);
                        cmd.Parameters.Add(new NpgsqlParameter("p" + i, NpgsqlTypes.NpgsqlDbType.Text) { Value = string.IsNullOrEmpty(s) ? DBNull.Value : s });
                    }
                    string name = null;
                    using (var rd = cmd.ExecuteReader())
                        if (cursor && rd.Read()) name = rd.IsDBNull(0) ? null : rd.GetString(0);
                    if (name != null)
                        using (var fetch = new NpgsqlCommand("FETCH ALL FROM \"" + name.Replace("\"", "\"\"") + "\"", Connection.conn, tx))
                        using (var rd = fetch.ExecuteReader())
                            table.Load(rd);
                }
                if (own) tx.Commit();
            }
            catch (Exception e)
            {
                if (own) tx.Rollback();
                throw new OracleException(e.Message, e);
            }
            return table;
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas Oracle's command releases its resources here.
        /// </summary>
        public void Dispose() { }
    }
}

// The code imports these namespaces without naming a type from them.
namespace Oracle.ManagedDataAccess.Types { internal class TypesNamespace { } }
namespace Oracle.ManagedDataAccess { internal class ClientNamespace { } }
