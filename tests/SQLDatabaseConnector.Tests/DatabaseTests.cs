using DalmeTro.ExternalConnector.SQLDatabase;
using MFiles.Extensibility.Authentication;
using MFiles.Extensibility.ExternalRepositories;
using MFiles.Extensibility.ExternalRepositories.Exceptions;
using MFiles.Extensibility.Framework.ExternalRepositories;
using Npgsql;
using Xunit;

namespace SQLDatabaseConnector.Tests
{
    /// <summary>
    /// Makes the tests' tables on this machine's PostgreSQL (set up by tests/run.sh): dbo."Account" with quoted
    /// names as SQL Server keeps them, and account with the unquoted names that the Oracle queries write.
    /// </summary>
    public class DatabaseFixture
    {
        /// <summary>
        /// These must name a role and database that already exist on the local PostgreSQL; the
        /// fixture creates only the schema and tables.
        /// </summary>
        public const string User = "connector", Password = "connector", Database = "connector_test";
        public const string ConnectionString = $"Host=localhost;Database={Database};Username={User};Password={Password}";

        /// <summary>
        /// Keyed by row ID. Sizes 4 and 1 are the file sizes asserted for report and memo. The 0
        /// and 255 bytes show that content passes unchanged.
        /// </summary>
        public static readonly Dictionary<int, byte[]> Files = new Dictionary<int, byte[]>
        {
            [1] = new byte[] { 0, 1, 2, 255 }, [2] = new byte[] { 42 }, [3] = new byte[] { 7, 0, 7 },
        };

        public DatabaseFixture()
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            // PostgreSQL keeps quoted names in their case and folds unquoted ones to lower case,
            // so each table matches one query style.
            foreach (var (table, id, name, content, region, city, owner) in new[]
            {
                ("dbo.\"Account\"", "\"ID\"", "\"Name\"", "\"BinaryContent\"", "\"Region\"", "\"City\"", "\"Owner\""),
                ("account", "id", "name", "binarycontent", "region", "city", "owner"),
            })
            {
                // Drops and recreates each table so every run starts with the same three rows. Row
                // 3's NULL region exercises DefaultNull.
                using var command = new NpgsqlCommand(
                    $"CREATE SCHEMA IF NOT EXISTS dbo; DROP TABLE IF EXISTS {table}; " +
                    $"CREATE TABLE {table} ({id} int PRIMARY KEY, {name} text, {content} bytea, {region} text, {city} text, {owner} text); " +
                    $"INSERT INTO {table} VALUES (1, 'report.pdf', @f1, 'North', 'Oslo', 'Ann'), (2, 'memo.txt', @f2, 'North', 'Oslo', 'Bob'), (3, 'plan.doc', @f3, NULL, 'Rome', 'Cid')",
                    connection);
                // The parameter names f1 to f3 must match the @f placeholders, one per row ID.
                foreach (var file in Files)
                    command.Parameters.AddWithValue("f" + file.Key, file.Value);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Jobs 4 to 8 as the server runs them, behind the licence, for each database type.
    /// </summary>
    public class DatabaseTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Both types take the same names: for Oracle they stay unquoted, and PostgreSQL, like Oracle, answers them in another case.
        /// </summary>
        private static RepositoryConnectorConfiguration<Configuration> Configure(string databaseType)
        {
            var configuration = new Configuration();
            configuration.DataBaseConnection.DatabaseType = databaseType;
            // The Oracle type connects by ODBC driver, so it is pointed at PostgreSQL's driver to
            // reach this database.
            configuration.DataBaseConnection.OdbcDriver = "PostgreSQL Unicode";
            configuration.DataBaseConnection.SQLServer = "localhost";
            configuration.DataBaseConnection.Catalogue = DatabaseFixture.Database;
            configuration.DataBaseConnection.TableName = "Account";
            configuration.FileDataTable = new FileDataTable { IdColumn = "ID", NameColumn = "Name", FileContentColumn = "BinaryContent" };
            // The order of the hierarchy entries gives the folder depth: regions under "r", cities
            // under each region. "(No region)" names the folder for rows whose region is NULL.
            configuration.HierarchyFolderMapping.Add(new Hierarchy { ColumnName = "Region", DefaultNull = "(No region)" });
            configuration.HierarchyFolderMapping.Add(new Hierarchy { ColumnName = "City" });
            // ExternalName, not the column name, is the property name that the document tests look
            // up.
            configuration.OtherColumns.Add(new PropertyMapping { ColumnName = "Owner", ExternalName = "Account owner" });
            return new RepositoryConnectorConfiguration<Configuration>
            {
                CustomConfiguration = configuration,
                Declaration = new ConnectionDeclaration { DisplayName = "Accounts" },
            };
        }

        private static IRepositorySession Open(string databaseType, string password = DatabaseFixture.Password)
        {
            var connection = new SQLRepositoryConnection(new RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>>(Configure(databaseType)));
            var information = new RepositorySessionInformation { AuthenticationData = new AuthenticationData() };
            information.AuthenticationData.Data["username"] = DatabaseFixture.User;
            information.AuthenticationData.Data["password"] = password;
            return connection.Open(information);
        }

        /// <summary>
        /// Opened once and reused. Backends leaves this connection's own backend out of the count
        /// by its pid.
        /// </summary>
        private static readonly NpgsqlConnection Monitor = new NpgsqlConnection(DatabaseFixture.ConnectionString + ";Pooling=false");

        private static long Backends()
        {
            if (Monitor.State != System.Data.ConnectionState.Open)
                Monitor.Open();
            // Gives a connection that was just closed time to leave pg_stat_activity before
            // counting.
            Thread.Sleep(100);
            // Counts every session of the test user, so callers compare against an earlier count
            // rather than zero.
            using var command = new NpgsqlCommand("SELECT count(*) FROM pg_stat_activity WHERE usename = current_user AND pid <> pg_backend_pid()", Monitor);
            return (long)command.ExecuteScalar();
        }

        /// <summary>
        /// Ordinal order puts "(No region)" before "North", because '(' sorts below 'N'.
        /// </summary>
        private static string[] Names(IEnumerable<string> names) => names.OrderBy(n => n, StringComparer.Ordinal).ToArray();

        [Theory, InlineData("SqlServer"), InlineData("Oracle")]
        public void OpenTriesTheDatabaseWithTheUsersPassword(string databaseType)
        {
            Assert.IsType<SQLRepositorySession>(Open(databaseType));
            var before = Backends();
            Open(databaseType);
            // A second Open must not raise the count, which shows its trial connection was closed.
            // Backends can take a moment to exit, hence the five-second wait.
            Assert.True(SpinWait.SpinUntil(() => Backends() <= before, TimeSpan.FromSeconds(5)), "Open left its test connection open");
            var error = Assert.ThrowsAny<Exception>(() => Open(databaseType, "wrong"));
            // The database's own error text is expected to reach the caller.
            Assert.Contains("password authentication failed", error.Message);
        }

        [Theory, InlineData("SqlServer"), InlineData("Oracle")]
        public void FoldersAreTheDistinctValuesOfEachHierarchyColumn(string databaseType)
        {
            var session = Open(databaseType);
            Assert.Equal("r", session.GetRootFolder().Identity.Id);
            // A child folder id is its parent id and the folder name joined by a backslash.
            Assert.Equal("North", session.GetFolderInfo(new FolderIdentity("r\\North")).Name);

            var root = session.GetFolderContents(new FolderIdentity("r"));
            Assert.Equal(new[] { "(No region)", "North" }, Names(root.Folders.Select(f => f.Info.Name)));
            Assert.Equal(new[] { "r\\(No region)", "r\\North" }, Names(root.Folders.Select(f => f.Info.Identity.Id)));
            // The NULL region surfaces under its DefaultNull name, in both the folder name and its
            // id.
            Assert.Equal(new[] { "Rome" }, Names(session.GetFolderContents(new FolderIdentity("r\\(No region)")).Folders.Select(f => f.Info.Name)));
            Assert.Equal(new[] { "Oslo" }, Names(session.GetFolderContents(new FolderIdentity("r\\North")).Folders.Select(f => f.Info.Name)));
        }

        [Theory, InlineData("SqlServer"), InlineData("Oracle")]
        public void LeafFolderListsItsRowsAsDocuments(string databaseType)
        {
            var session = Open(databaseType);

            var documents = session.GetFolderContents(new FolderIdentity("r\\North\\Oslo")).Objects.OrderBy(d => d.ObjectVersionInfo.Name).ToArray();
            // The document name is the file name without its extension, while the file keeps the
            // full name.
            Assert.Equal(new[] { "memo", "report" }, documents.Select(d => d.ObjectVersionInfo.Name));
            Assert.Equal(new[] { "memo.txt", "report.pdf" }, documents.Select(d => Assert.Single(d.ObjectVersionInfo.Files).Name));
            // Sizes follow the fixture bytes: memo.txt has 1 byte and report.pdf has 4.
            Assert.Equal(new long[] { 1, 4 }, documents.Select(d => d.ObjectVersionInfo.Files[0].Size));
            // The order follows the sort by name, so memo gives Bob and report gives Ann.
            Assert.Equal(new[] { "Bob", "Ann" }, documents.Select(d => Assert.Single(d.Properties, p => p.Name == "Account owner").Value));
            Assert.Equal("Accounts\\North\\Oslo", documents[0].Location.Path.DisplayName);

            var underNull = Assert.Single(session.GetFolderContents(new FolderIdentity("r\\(No region)\\Rome")).Objects);
            Assert.Equal("plan", underNull.ObjectVersionInfo.Name);
        }

        [Theory, InlineData("SqlServer"), InlineData("Oracle")]
        public void DocumentIsFetchedByIdWithItsFolderPath(string databaseType)
        {
            var session = Open(databaseType);

            // "3" is the value in the ID column of the row fetched here.
            var document = session.GetObjectVersionData(new ObjectVersionIdentity("Document", "3", "1", 1));
            Assert.Equal("plan", document.ObjectVersionInfo.Name);
            Assert.Equal("Accounts\\(No region)\\Rome", document.Location.Path.DisplayName);
            Assert.Equal("Cid", Assert.Single(document.Properties, p => p.Name == "Account owner").Value);

            // An ID with no row throws NotFoundException rather than returning null.
            Assert.Throws<NotFoundException>(() => session.GetObjectVersionData(new ObjectVersionIdentity("Document", "99", "1", 1)));
        }

        [Theory, InlineData("SqlServer"), InlineData("Oracle")]
        public void DownloadGivesTheFileContent(string databaseType)
        {
            var content = new MemoryStream();
            Open(databaseType).DownloadFile(new ObjectVersionIdentity("Document", "1", "1", 1)).CopyTo(content);
            // The bytes must match exactly, including the 0 and 255 values.
            Assert.Equal(DatabaseFixture.Files[1], content.ToArray());
        }
    }
}
