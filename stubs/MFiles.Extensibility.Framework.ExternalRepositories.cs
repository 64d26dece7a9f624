// Stand-in for the M-Files Extensibility SDK's repository connection framework, which no registry serves.
// It holds only the types and members that the connector calls.
using MFiles.Extensibility.Authentication;
using MFiles.Extensibility.ExternalRepositories;
using MFiles.Extensibility.Terminologies;

namespace MFiles.Extensibility.Framework.ExternalRepositories
{
    /// <summary>
    /// The configuration of one repository connection: the connector's own part and the server's declaration.
    /// </summary>
    public class RepositoryConnectorConfiguration<TCustomConfiguration>
    {
        public TCustomConfiguration CustomConfiguration { get; set; }

        public ConnectionDeclaration Declaration { get; set; }
    }

    /// <summary>
    /// How the connection is declared in the vault.
    /// </summary>
    public class ConnectionDeclaration
    {
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// What the server hands a new connection.
    /// </summary>
    public class RepositoryConnectionParameters<TConfiguration>
    {
        public RepositoryConnectionParameters(TConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public TConfiguration Configuration { get; }
    }

    /// <summary>
    /// A connection to a repository, which the server asks to describe itself and to open sessions.
    /// </summary>
    public abstract class RepositoryConnection<TConfiguration>
    {
        protected RepositoryConnection(RepositoryConnectionParameters<TConfiguration> parameters)
        {
            this.Configuration = parameters.Configuration;
        }

        public TConfiguration Configuration { get; }

        public abstract RepositoryIcon GetConnectionIcon();

        public abstract ConnectionInfo GetConnectionInfo();

        public abstract AuthenticationInfoCollection GetSupportedAuthentications(AuthenticationReason reason);

        public abstract ITerminology GetTerminology(AuthenticationData authenticationData);

        public abstract IRepositorySession Open(RepositorySessionInformation sessionInformation);
    }
}
