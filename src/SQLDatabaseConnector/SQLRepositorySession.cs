using System;
using System.IO;
using MFiles.Extensibility.ExternalRepositories;
using MFiles.Extensibility.Framework.ExternalRepositories;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// A user's session on the database: hands each of the server's calls to a <see cref="SqlRepository"/>.
    /// </summary>
    internal class SQLRepositorySession : IRepositorySession
    {
        private SqlRepository Repository { get; }
        private String DataBaseType { get; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates a session on the configured database with the user's credentials.
        /// </summary>
        public SQLRepositorySession(RepositoryConnectorConfiguration<Configuration> configuration, RepositorySessionInformation sessionInformation, String username, String password)
        {
            this.Repository = new SqlRepository(configuration, username, password);
            this.DataBaseType = configuration.CustomConfiguration.DataBaseConnection.DatabaseType;
        }

        public FolderInfo GetRootFolder()
        {
            return Repository.GetRootFolder();
        }

        public FolderInfo GetFolderInfo(FolderIdentity folderId)
        {
            return Repository.GetFolderInfo(folderId);
        }

        public FolderContents GetFolderContents(FolderIdentity folderId)
        {
            return Repository.GetFolderContents(folderId);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets one document by its ID, with the folder it lives in.
        /// </summary>
        public ObjectVersionData GetObjectVersionData(ObjectVersionIdentity objectVersionId)
        {
            if (DataBaseType.ToUpper() == "ORACLE")
                return Repository.GetOraFile(objectVersionId.Id).ObjectVersionData;
            return Repository.GetFile(objectVersionId.Id).ObjectVersionData;
        }

        public Stream DownloadFile(ObjectVersionIdentity objectVersionId)
        {
            return Repository.DownloadFile(objectVersionId.Id);
        }
    }
}
