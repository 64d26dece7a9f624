using DalmeTro.ExternalConnector.SQLDatabase;
using MFiles.Extensibility.Authentication;
using MFiles.Extensibility.Framework.ExternalRepositories;
using MFiles.Extensibility.Framework.Terminologies;
using Xunit;

namespace SQLDatabaseConnector.Tests
{
    public class ConnectorTests
    {
        /// <summary>
        /// Declaration stays null here, unlike Configure in DatabaseTests, so only calls that never
        /// read the display name can use these parameters.
        /// </summary>
        private static RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>> Parameters(Configuration configuration)
        {
            return new RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>>(
                new RepositoryConnectorConfiguration<Configuration> { CustomConfiguration = configuration });
        }

        [Fact]
        public void StartedApplicationRefusesConnectionWithoutLicense()
        {
            var application = new Application();
            // In the stub, Start hands this null straight to CreateServices, so the application
            // must not dereference the operation context there.
            application.Start(null);
            var connector = Assert.IsType<SQLRepositoryConnector>(Assert.Single(application.Services));

            // The stub licence always reads expired and not a trial, so a started application is
            // expected to refuse every connection.
            var refusal = Assert.Throws<InvalidOperationException>(() => connector.CreateConnection(Parameters(new Configuration())));
            Assert.Contains("license", refusal.Message);
        }

        [Fact]
        public void ConnectionDescribesItself()
        {
            var connection = new SQLRepositoryConnection(Parameters(new Configuration()));

            var icon = connection.GetConnectionIcon();
            var info = connection.GetConnectionInfo();
            Assert.Equal("SQLDatabaseConnector", icon.Id);
            Assert.NotEmpty(icon.Icon);
            // "r" is the root folder id that DatabaseTests builds every folder path on.
            Assert.Equal(("r", icon.Id, true), (info.RootFolderId, info.IconId, info.IndexingCapabilities.SupportsIndexingInfo));
            var authentication = Assert.Single(connection.GetSupportedAuthentications(default(AuthenticationReason)));
            Assert.Equal("MFiles.AuthenticationProviders.Basic", authentication.AuthenticationProvider);
            Assert.IsType<TerminologyRaw>(connection.GetTerminology(new AuthenticationData()));
        }

        [Fact]
        public void ConnectionStringFollowsDatabaseAndAuthenticationType()
        {
            var configuration = new Configuration();
            configuration.DataBaseConnection.SQLServer = "dbhost";
            // The defaults are the IML_Test catalogue and SQL Server login. The {username} and
            // {password} placeholders remain in the returned string.
            Assert.Equal("Data Source=dbhost;Initial Catalog=IML_Test;User ID={username};Password={password}", configuration.GetConnectionString());

            configuration.DataBaseConnection.SqlserverAuthenticationType = "Windows";
            Assert.Equal("Data Source=dbhost;Initial Catalog=IML_Test;Trusted_Connection=Yes", configuration.GetConnectionString());

            // The authentication type is still Windows from above, so the Oracle string carries
            // both the credential placeholders and Trusted_Connection=Yes.
            configuration.DataBaseConnection.DatabaseType = "Oracle";
            Assert.Equal("Driver={Oracle in XE};Server=dbhost;Uid={username};Pwd={password};Trusted_Connection=Yes;Database=IML_Test;", configuration.GetConnectionString());
        }
    }
}
