// Plays M-Files Server's part, and no more: starts the vault application, takes the connector from its
// services, asks it for a connection to a repository configuration and prints what comes back.
using DalmeTro.ExternalConnector.SQLDatabase;
using MFiles.Extensibility.Framework.ExternalRepositories;

var application = new Application();
application.Start(null);
var connector = application.Services.OfType<SQLRepositoryConnector>().Single();
try
{
    var connection = connector.CreateConnection(new RepositoryConnectionParameters<RepositoryConnectorConfiguration<Configuration>>(
        new RepositoryConnectorConfiguration<Configuration> { CustomConfiguration = new Configuration() }));
    Console.WriteLine("Connection with root folder " + connection.GetConnectionInfo().RootFolderId);
    return 0;
}
catch (Exception error)
{
    Console.Error.WriteLine("Refused: " + error.Message);
    return 1;
}
