/*
 * Presents the SQL table connector to the external repository framework. It reports the root id,
 * icon and indexing support, and offers basic authentication. On Open, it fills the user's
 * credentials into the configured connection string and makes a test connection before creating a
 * session. SQL Server and Oracle are handled separately, with Oracle strings parsed by ODBC rules.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using DalmeTro.ExternalConnector.SQLDatabase.SqlHelpers;
using MFiles.Extensibility;
using MFiles.Extensibility.Authentication;
using MFiles.Extensibility.ExternalRepositories;
using MFiles.Extensibility.Framework.ExternalRepositories;
using MFiles.Extensibility.Framework.Terminologies;
using MFiles.Extensibility.Terminologies;
using DalmeTro.ExternalConnector.SQLDatabase.OracleHelper;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    /// <summary>
    /// Framework-facing entry point; data access itself happens through the session it returns from
    /// Open.
    /// </summary>
    internal class SQLRepositoryConnection : RepositoryConnection<RepositoryConnectorConfiguration<Configuration>>
    {
        private const string ConnectorIconId = "SQLDatabaseConnector";
        private bool hasConfigurationErrors = false;
        public SQLRepositoryConnection(RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>> parameters)
            : base(parameters)
        {

        }


        public override RepositoryIcon GetConnectionIcon()
        {
            return new RepositoryIcon(ConnectorIconId, Properties.Resources.DummyIcon);
        }

        public override ConnectionInfo GetConnectionInfo()
        {
            // Uses SqlRepository.RootId, so the framework's root folder id is the same "r" that
            // starts every folder id.
            return new ConnectionInfo(SqlRepository.RootId, ConnectorIconId)
            {
                IndexingCapabilities =
                {
                    SupportsIndexingInfo = true
                }
            };
        }

        public override AuthenticationInfoCollection GetSupportedAuthentications(
            AuthenticationReason reason)
        {
            // Only the basic provider is offered, so Open reads "username" and "password" entries
            // from the authentication data.
            return new AuthenticationInfoCollection
            {
                new AuthenticationInfo("MFiles.AuthenticationProviders.Basic", "BasicFakeConnectorAuthentication"),
            };
        }

        public override ITerminology GetTerminology(AuthenticationData authenticationData)
        {
            return new TerminologyRaw(null);
        }

        public override IRepositorySession Open(RepositorySessionInformation sessionInformation)
        {
            var username = sessionInformation.AuthenticationData.Data["username"];
            var password = sessionInformation.AuthenticationData.Data["password"];

            string connectionString = "";
            // The type is compared upper-cased. A type other than SQLSERVER or ORACLE leaves the
            // connection string empty and skips the test connection below.
            string DatabaseType = Configuration.CustomConfiguration.DataBaseConnection.DatabaseType.ToUpper();
            switch (DatabaseType)
            {
                case "SQLSERVER":
                    // For SQL Server, the credentials are filled in only when the authentication
                    // type is SQLSERVER; any other type uses the configured string unchanged,
                    // without the user's credentials.
                    connectionString = Configuration.CustomConfiguration.DataBaseConnection.SqlserverAuthenticationType.ToUpper() == "SQLSERVER" ? ApplyCredentials(Configuration.CustomConfiguration.GetConnectionString(), username, password, false) : Configuration.CustomConfiguration.GetConnectionString();
                    break;
                case "ORACLE":
                    connectionString = ApplyCredentials(Configuration.CustomConfiguration.GetConnectionString(), username, password, true);
                    break;
            }
            // Connecting first makes Open fail before any session exists. A caught exception is
            // rethrown as a plain Exception that carries only its message.
            try
            {
                if (Configuration.CustomConfiguration.DataBaseConnection.DatabaseType.ToUpper() == "SQLSERVER")
                {

                    SqlConnect sqlConnect = new SqlConnect();
                    sqlConnect.Connect(connectionString);
                }
                else if (Configuration.CustomConfiguration.DataBaseConnection.DatabaseType.ToUpper() == "ORACLE")
                {
                    OraConnect oraConnect = new OraConnect();
                    oraConnect.Connect(connectionString);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // The session receives the raw username and password, not the connection string built
            // here.
            return new SQLRepositorySession(Configuration, sessionInformation, username, password);
        }

        /// <summary>
        /// Same substitution as SqlRepository.ApplyCredentials: string values containing {username}
        /// or {password} have them replaced, keys are copied before editing, and ODBC rules apply
        /// when useOdbcRules is true.
        /// </summary>
        private static string ApplyCredentials(string template, string userName, string password, bool useOdbcRules)
        {
            var builder = new DbConnectionStringBuilder(useOdbcRules) { ConnectionString = template };
            var keys = new string[builder.Keys.Count];
            builder.Keys.CopyTo(keys, 0);
            foreach (var key in keys)
            {
                var value = builder[key] as string;
                if (value != null && (value.Contains("{username}") || value.Contains("{password}")))
                    builder[key] = value.Replace("{username}", userName).Replace("{password}", password);
            }
            return builder.ConnectionString;
        }
    }
}
