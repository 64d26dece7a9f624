// Stand-in for the M-Files Extensibility SDK (MFiles.Extensibility), which no registry serves.
// It holds only the types and members that the connector calls, and plays no part of M-Files Server itself.
using System.Collections.Generic;

namespace MFiles.Extensibility
{
}

namespace MFiles.Extensibility.Applications
{
    /// <summary>
    /// A service that a vault application offers to the server.
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// The context of the server's call.
    /// </summary>
    public interface IOperationContext
    {
    }
}

namespace MFiles.Extensibility.Framework.Applications
{
}

namespace MFiles.Extensibility.Authentication
{
    /// <summary>
    /// Why the server asks for the supported authentications.
    /// </summary>
    public enum AuthenticationReason
    {
    }

    /// <summary>
    /// One way to authenticate to a repository.
    /// </summary>
    public class AuthenticationInfo
    {
        public AuthenticationInfo(string authenticationProvider, string id)
        {
            this.AuthenticationProvider = authenticationProvider;
        }

        public string AuthenticationProvider { get; }
    }

    /// <summary>
    /// The supported ways to authenticate.
    /// </summary>
    public class AuthenticationInfoCollection : List<AuthenticationInfo>
    {
    }

    /// <summary>
    /// What the user entered to authenticate, by name ("username", "password").
    /// </summary>
    public class AuthenticationData
    {
        public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();
    }
}

namespace MFiles.Extensibility.Terminologies
{
    /// <summary>
    /// Terms that the repository uses in place of M-Files' own.
    /// </summary>
    public interface ITerminology
    {
    }
}

namespace MFiles.Extensibility.Framework.Terminologies
{
    /// <summary>
    /// A terminology given as raw terms; null keeps M-Files' own.
    /// </summary>
    public class TerminologyRaw : MFiles.Extensibility.Terminologies.ITerminology
    {
        public TerminologyRaw(IDictionary<string, string> terms)
        {
        }
    }
}
