// Stand-in for the Jet OLE DB provider, which Mono lacks: only the members that src/Access.cs
// calls, handing the SQL on to SQLite (Mono.Data.Sqlite). Built into the program off Windows alone.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            // The file is the connection string's Data Source, a Windows path as Jet takes it.
            string file = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value;
            sqlite = new SqliteConnection("Data Source=" + file.Replace('\\', '/') + ";FailIfMissing=True");
        }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }
    }

    public class OleDbParameter
    {
        public object Value;

        public OleDbParameter(string name, object value)
        {
            Value = value;
        }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public CommandType CommandType { get; set; }
        public string CommandText { get; set; }
        public List<OleDbParameter> Parameters { get; } = new List<OleDbParameter>();

        public int ExecuteNonQuery()
        {
            // As in OLE DB, parameters bind by position: the n-th placeholder takes the n-th one.
            int n = 0;
            SqliteCommand cmd = new SqliteCommand(Regex.Replace(CommandText, @"[@?]\w*", m => "@p" + n++), Connection.sqlite);
            for (int i = 0; i < Parameters.Count; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, Parameters[i].Value);
            }
            return cmd.ExecuteNonQuery();
        }
    }

    public class OleDbDataAdapter
    {
        private SqliteDataAdapter adapter;

        public OleDbDataAdapter(string sql, OleDbConnection connection)
        {
            adapter = new SqliteDataAdapter(sql, connection.sqlite);
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return adapter.Fill(dataSet, srcTable);
        }
    }
}
