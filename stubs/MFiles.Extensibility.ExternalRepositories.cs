// Stand-in for the M-Files Extensibility SDK's external repository types (MFiles.Extensibility.ExternalRepositories),
// which no registry serves. It holds only the types and members that the connector calls: plain data that
// the connector fills and the server reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MFiles.Extensibility.ExternalRepositories
{
    /// <summary>
    /// What the server calls on an open session.
    /// </summary>
    public interface IRepositorySession
    {
        FolderInfo GetRootFolder();

        FolderInfo GetFolderInfo(FolderIdentity folderId);

        FolderContents GetFolderContents(FolderIdentity folderId);

        ObjectVersionData GetObjectVersionData(ObjectVersionIdentity objectVersionId);

        Stream DownloadFile(ObjectVersionIdentity objectVersionId);
    }

    /// <summary>
    /// What the server hands a connection to open a session.
    /// </summary>
    public class RepositorySessionInformation
    {
        public Authentication.AuthenticationData AuthenticationData { get; set; }
    }

    /// <summary>
    /// The connection's icon.
    /// </summary>
    public class RepositoryIcon
    {
        public RepositoryIcon(string id, byte[] icon)
        {
            this.Id = id;
            this.Icon = icon;
        }

        public string Id { get; }

        public byte[] Icon { get; }
    }

    /// <summary>
    /// What the connection tells the server of itself.
    /// </summary>
    public class ConnectionInfo
    {
        public ConnectionInfo(string rootFolderId, string iconId)
        {
            this.RootFolderId = rootFolderId;
            this.IconId = iconId;
        }

        public string RootFolderId { get; }

        public string IconId { get; }

        public IndexingCapabilities IndexingCapabilities { get; } = new IndexingCapabilities();
    }

    /// <summary>
    /// What the connection offers for indexing.
    /// </summary>
    public class IndexingCapabilities
    {
        public bool SupportsIndexingInfo { get; set; }
    }

    /// <summary>
    /// The identity of a folder: its path of ids.
    /// </summary>
    public class FolderIdentity
    {
        public FolderIdentity(string id)
        {
            this.Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// A path in the repository: its display name and the chain of folders to it.
    /// </summary>
    public class RepositoryPath
    {
        public string DisplayName { get; private set; }

        public IEnumerable<FolderIdentity> Folders { get; private set; }

        public static RepositoryPath ToFolder(string displayName, IEnumerable<FolderIdentity> folders)
        {
            return new RepositoryPath { DisplayName = displayName, Folders = folders.ToArray() };
        }
    }

    /// <summary>
    /// A folder: the last identity of its path.
    /// </summary>
    public class FolderInfo
    {
        public RepositoryPath Path { get; private set; }

        public string Name { get; private set; }

        public FolderIdentity Identity => this.Path.Folders.Last();

        public static FolderInfo CreateRootFolder(FolderIdentity identity, string name)
        {
            return CreatePlainFolder(RepositoryPath.ToFolder(name, new[] { identity }), name);
        }

        public static FolderInfo CreatePlainFolder(RepositoryPath path, string name, string description = null)
        {
            return new FolderInfo { Path = path, Name = name };
        }
    }

    /// <summary>
    /// A folder as the server lists it.
    /// </summary>
    public class FolderData
    {
        public FolderData(FolderInfo info)
        {
            this.Info = info;
        }

        public FolderInfo Info { get; }
    }

    /// <summary>
    /// The subfolders and the objects of a folder.
    /// </summary>
    public class FolderContents
    {
        public List<FolderData> Folders { get; } = new List<FolderData>();

        public List<ObjectVersionData> Objects { get; } = new List<ObjectVersionData>();
    }

    /// <summary>
    /// What the server asks of a folder's contents.
    /// </summary>
    public class FolderContentsRequest
    {
    }

    /// <summary>
    /// What the server asks of the objects listed.
    /// </summary>
    public class ObjectVersionDataRequest
    {
    }

    /// <summary>
    /// What the server asks of the folders listed.
    /// </summary>
    public class FolderDataRequest
    {
    }

    /// <summary>
    /// The identity of one version of an object.
    /// </summary>
    public class ObjectVersionIdentity
    {
        public ObjectVersionIdentity(string objectType, string id, string versionId, int version)
        {
            this.Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// The identity of one version of a file.
    /// </summary>
    public class FileVersionIdentity
    {
        public FileVersionIdentity(string fileId, string versionId, int version)
        {
        }
    }

    /// <summary>
    /// A user that created or modified an object.
    /// </summary>
    public class UserSubject
    {
        public UserSubject(string id, string name)
        {
        }
    }

    /// <summary>
    /// How an object holds its files.
    /// </summary>
    public enum FileContainerType
    {
    }

    /// <summary>
    /// What may be done with an object.
    /// </summary>
    public class ObjectCapabilities
    {
    }

    /// <summary>
    /// Who may do what with an object.
    /// </summary>
    public class ObjectPermissionsCollection
    {
    }

    /// <summary>
    /// One file of an object version.
    /// </summary>
    public class ObjectFileInfo
    {
        public FileVersionIdentity Identity { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string Name { get; set; }

        public long Size { get; set; }
    }

    /// <summary>
    /// The files of an object version.
    /// </summary>
    public class ObjectFileInfoCollection : List<ObjectFileInfo>
    {
    }

    /// <summary>
    /// One version of an object.
    /// </summary>
    public class ObjectVersionInfo
    {
        public ObjectVersionInfo(ObjectVersionIdentity identity, string name, FolderIdentity parentFolderId)
        {
            this.Identity = identity;
            this.Name = name;
            this.ParentFolderId = parentFolderId;
        }

        public ObjectVersionIdentity Identity { get; }

        public string Name { get; }

        public string DisplayId { get; set; }

        public DateTime CreatedAt { get; set; }

        public UserSubject CreatedBy { get; set; }

        public DateTime ModifiedAt { get; set; }

        public UserSubject ModifiedBy { get; set; }

        public bool HasRelationships { get; set; }

        public FileContainerType FileContainerType { get; set; }

        public FolderIdentity ParentFolderId { get; set; }

        public ObjectFileInfoCollection Files { get; set; }

        public bool IsFolder { get; set; }

        public ObjectCapabilities ObjectCapabilities { get; set; }
    }

    /// <summary>
    /// A text property of an object, by name.
    /// </summary>
    public class TextPropertyValue
    {
        public TextPropertyValue(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>
    /// The properties of an object version.
    /// </summary>
    public class PropertyValueCollection : List<TextPropertyValue>
    {
    }

    /// <summary>
    /// Where an object lives.
    /// </summary>
    public class Location
    {
        public Location(RepositoryPath path, string name)
        {
            this.Path = path;
        }

        public RepositoryPath Path { get; }
    }

    /// <summary>
    /// An object version as the server shows it.
    /// </summary>
    public class ObjectVersionData
    {
        public ObjectVersionData(ObjectVersionIdentity identity)
        {
        }

        public ObjectVersionInfo ObjectVersionInfo { get; set; }

        public PropertyValueCollection Properties { get; set; }

        public Location Location { get; set; }

        public ObjectPermissionsCollection Permissions { get; set; }
    }
}

namespace MFiles.Extensibility.ExternalRepositories.Exceptions
{
    /// <summary>
    /// The repository holds no such object.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message)
            : base(message)
        {
        }
    }
}
