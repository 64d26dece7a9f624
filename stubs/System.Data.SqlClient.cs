// Stand-in for System.Data.SqlClient: no SQL Server runs here. It holds only the members that the connector
// calls and hands each on to Npgsql against PostgreSQL, translating the connection string and T-SQL's
// [bracketed] names and + string concatenation on the way.
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A connection, opened on PostgreSQL.
    /// </summary>
    public sealed class SqlConnection : IDisposable
    {
        private readonly NpgsqlConnection connection;

        public SqlConnection(string connectionString)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var target = new NpgsqlConnectionStringBuilder();
            foreach (var (sqlServerKey, npgsqlKey) in new[] { ("Data Source", "Host"), ("Initial Catalog", "Database"), ("User ID", "Username"), ("Password", "Password") })
            {
                if (source.TryGetValue(sqlServerKey, out var value))
                    target[npgsqlKey] = value;
            }
            this.connection = new NpgsqlConnection(target.ConnectionString);
        }

        public void Open() => this.connection.Open();

        public void Close() => this.connection.Close();

        public SqlCommand CreateCommand() => new SqlCommand(this.connection.CreateCommand());

        public void Dispose() => this.connection.Dispose();
    }

    /// <summary>
    /// A command, its T-SQL turned into PostgreSQL's.
    /// </summary>
    public sealed class SqlCommand : IDisposable
    {
        // A string literal (left as it is), a [bracketed] name, or a + between strings.
        private static readonly Regex TSqlToken = new Regex(@"'(?:[^']|'')*'|\[(?:[^\]]|\]\])*\]|\+");

        private readonly NpgsqlCommand command;

        internal SqlCommand(NpgsqlCommand command)
        {
            this.command = command;
            this.Parameters = new SqlParameterCollection(command.Parameters);
        }

        public string CommandText
        {
            get => this.command.CommandText;
            set => this.command.CommandText = TSqlToken.Replace(value, token =>
                token.Value[0] == '[' ? "\"" + token.Value[1..^1].Replace("]]", "]").Replace("\"", "\"\"") + "\""
                : token.Value == "+" ? "||"
                : token.Value);
        }

        public SqlParameterCollection Parameters { get; }

        public SqlDataReader ExecuteReader() => new SqlDataReader(this.command.ExecuteReader());

        public void Dispose() => this.command.Dispose();
    }

    /// <summary>
    /// The parameters of a command; PostgreSQL infers each one's type, as SQL Server converts '1' against an int column.
    /// </summary>
    public sealed class SqlParameterCollection
    {
        private readonly NpgsqlParameterCollection parameters;

        internal SqlParameterCollection(NpgsqlParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public void AddWithValue(string parameterName, object value)
        {
            this.parameters.Add(new NpgsqlParameter(parameterName, NpgsqlDbType.Unknown) { Value = value });
        }
    }

    /// <summary>
    /// The rows that a command reads.
    /// </summary>
    public sealed class SqlDataReader
    {
        private readonly NpgsqlDataReader reader;

        internal SqlDataReader(NpgsqlDataReader reader)
        {
            this.reader = reader;
        }

        public bool HasRows => this.reader.HasRows;

        public int FieldCount => this.reader.FieldCount;

        public object this[int ordinal] => this.reader[ordinal];

        public bool Read() => this.reader.Read();

        public bool IsDBNull(int ordinal) => this.reader.IsDBNull(ordinal);

        public string GetString(int ordinal) => this.reader.GetString(ordinal);

        public Stream GetStream(int ordinal) => this.reader.GetStream(ordinal);

        // SQL Server gives a column without a name the empty name; PostgreSQL calls it ?column?.
        public string GetName(int ordinal) => this.reader.GetName(ordinal) == "?column?" ? string.Empty : this.reader.GetName(ordinal);

        public void Close() => this.reader.Close();
    }
}
