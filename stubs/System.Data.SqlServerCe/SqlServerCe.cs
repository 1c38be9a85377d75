// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no registry serves and whose engine is
// native Windows code. Only the members that FormMain calls; the work is handed to SQLite (Mono.Data.Sqlite):
// the .sdf file is a SQLite database.
using System.Data.Common;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }
    }

    public class SqlCeConnection
    {
        internal SqliteConnection Connection;

        // connString: data source='<path>'; mode=Exclusive;
        public SqlCeConnection(string connString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connString;
            // SQLite's native open does not go through MONO_IOMAP: the device path gets this machine's separator.
            string path = ((string)builder["data source"]).Replace('\\', Path.DirectorySeparatorChar);
            this.Connection = new SqliteConnection("Data Source=" + path + ";FailIfMissing=True");
        }

        public void Open()
        {
            try
            {
                this.Connection.Open();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message);
            }
        }
    }

    public class SqlCeParameter
    {
        internal SqliteParameter Parameter;

        public SqlCeParameter(string name, object value)
        {
            this.Parameter = new SqliteParameter(name, value);
        }
    }

    public class SqlCeParameterCollection
    {
        private SqliteParameterCollection parameters;

        internal SqlCeParameterCollection(SqliteParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public SqlCeParameter Add(SqlCeParameter value)
        {
            this.parameters.Add(value.Parameter);
            return value;
        }
    }

    public class SqlCeCommand
    {
        internal SqliteCommand Command;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.Command = new SqliteCommand(Concatenation(commandText), connection.Connection);
            this.Parameters = new SqlCeParameterCollection(this.Command.Parameters);
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        // SQL Server Compact joins strings with '+', SQLite with '||'; quoted literals stay as they are.
        private static string Concatenation(string sql)
        {
            StringBuilder result = new StringBuilder();
            bool quoted = false;
            foreach (char c in sql)
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                result.Append(((c == '+') && !quoted) ? "||" : c.ToString());
            }
            return result.ToString();
        }
    }

    public class SqlCeDataAdapter
    {
        public SqlCeCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            try
            {
                return new SqliteDataAdapter(this.SelectCommand.Command).Fill(dataSet);
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message);
            }
        }
    }
}
