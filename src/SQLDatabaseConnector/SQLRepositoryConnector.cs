using System;
using MFiles.Extensibility.Applications;
using MFiles.Extensibility.Framework.ExternalRepositories;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// The service that the server asks for a connection to a repository configuration, behind the licence.
    /// </summary>
    public class SQLRepositoryConnector : IService
    {
        private DateTime LicenseExpireDate { get; }
        private bool IsTrial { get; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates the connector of the application with its licence's expiry date and trial flag.
        /// </summary>
        public SQLRepositoryConnector(IOperationContext operationContext, Application application, DateTime licenseExpireDate, bool isTrial)
        {
            // The expiry date is compared with UTC time, so it should be given in UTC.
            this.LicenseExpireDate = licenseExpireDate;
            this.IsTrial = isTrial;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Returns a connection for the configuration; refuses once the licence has expired.
        /// </summary>
        public RepositoryConnection<RepositoryConnectorConfiguration<Configuration>> CreateConnection(RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>> parameters)
        {
            // DateTime comparison ignores Kind, so the expiry date is read as UTC. Connections are
            // still allowed up to the exact expiry instant.
            if (DateTime.UtcNow > LicenseExpireDate)
                throw new InvalidOperationException(String.Format("The {0}license of the SQL database connector expired on {1:yyyy-MM-dd}.", IsTrial ? "trial " : "", LicenseExpireDate));
            return new SQLRepositoryConnection(parameters);
        }
    }
}
