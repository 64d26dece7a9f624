using DalmeTro.ExternalConnector.SQLDatabase.ExtensionMethods;
using MFiles.Extensibility.ExternalRepositories;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Diagnostics;
using System.Linq;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// A column of ORA table
    /// </summary>
    public class OraColumn
    {
        //--------------------------------------------------------------------------
        /// <summary>
        /// The name of the column.
        /// </summary>
        string Name { get; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates a new column with the given name.
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        public OraColumn(string columnName)
        {
            // The name is stored unchecked. Only the implicit conversion from string rejects null
            // or blank names, and a null name makes GetEncodedName throw NullReferenceException.
            this.Name = columnName;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the column name encoded.
        /// </summary>
        /// <returns>The column name encoded.</returns>
        public string GetEncodedName()
        {
            char escapeStart = '[';
            char escapeEnd = ']';

            // Wraps the name in brackets and doubles every closing bracket inside it, so "a]b"
            // becomes "[a]]b]" and no bracket in the name can end the identifier early.
            return escapeStart + Name.Replace(escapeEnd.ToString(), escapeEnd.ToString() + escapeEnd) + escapeEnd;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the column name, using the raw name.
        /// </summary>
        /// <returns>The column name.</returns>
        public string GetRawName()
        {
            return this.Name;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Converts a raw string to an ORA column.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        public static implicit operator OraColumn(string columnName)
        {
            // Null, empty or whitespace-only names throw here, so a string converted implicitly
            // always yields a name that can be encoded.
            if (string.IsNullOrWhiteSpace(columnName))
                throw new ArgumentException("columnName");

            return new OraColumn(columnName);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the encoded column name.
        /// </summary>
        /// <returns>The encoded column name.</returns>
        public override string ToString()
        {
            // Returns the bracketed form, so interpolating a column into query text gives the
            // escaped name rather than the raw one.
            return GetEncodedName();
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// A table to be queried.
    /// </summary>
    public class OraTable
    {
        //--------------------------------------------------------------------------
        /// <summary>
        /// The name of the table.
        /// </summary>
        string Name { get; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates a new OraTable object with the given name.
        /// </summary>
        /// <param name="tableName">The name.</param>
        public OraTable(string tableName)
        {
            // Stored unchecked, as in OraColumn; a null name makes GetEncodedName throw
            // NullReferenceException.
            this.Name = tableName;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the ORA query syntax compatible name.
        /// </summary>
        /// <returns>The name of the table.</returns>
        public string GetEncodedName()
        {
            char escapeStart = '[';
            char escapeEnd = ']';

            // Same escaping as for columns: each ']' is doubled, so "x]" becomes "[x]]]".
            return escapeStart + Name.Replace(escapeEnd.ToString(), escapeEnd.ToString() + escapeEnd) + escapeEnd;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the raw ORA table name.
        /// </summary>
        /// <returns>The raw name of the table.</returns>
        public string GetRawName()
        {
            return Name;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Converts a string to a <see cref="OraTable"/>.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public static implicit operator OraTable(string tableName)
        {
            // Blank or null names throw, so an implicitly converted table always has a name to
            // encode.
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("tableName");

            return new OraTable(tableName);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Returns the encoded table name.
        /// </summary>
        /// <returns>The encoded table name.</returns>
        public override string ToString()
        {
            return GetEncodedName();
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// An ORA grouping.
    /// </summary>
    public class OraGrouping
    {


        //--------------------------------------------------------------------------
        /// <summary>
        /// Folder data.
        /// </summary>
        public FolderData FolderData;

        //--------------------------------------------------------------------------
        /// <summary>
        /// Returns the sub-folders of this folder.
        /// </summary>
        public List<OraGrouping> SubFolders = new List<OraGrouping>();

        //--------------------------------------------------------------------------
        /// <summary>
        /// Returns the sub-objects of this folder.
        /// </summary>
        public List<OraRow> SubObjects = new List<OraRow>();

        //--------------------------------------------------------------------------
        /// <summary>
        /// The folder info.
        /// </summary>
        public FolderInfo Info;

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates an ORA grouping from an ODBC reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="parentFolderIdentity">The parent folder identity.</param>
        /// <returns>The new grouping</returns>
        internal static OraGrouping CreateFromReader
        (
            OdbcDataReader reader,
            FolderIdentity parentFolderIdentity,
            string DefaultNullValue
        )
        {
            // Column 0 of the current row holds the folder name. A DB null there becomes
            // DefaultNullValue, or "Null" when that is null or empty, so all null-valued groups
            // share one folder name.
            if (null == reader)
                throw new ArgumentNullException("reader");

            // Get the folder name
            string folderName = reader.IsDBNull(0) ? (!string.IsNullOrEmpty(DefaultNullValue) ? DefaultNullValue : "Null") : reader.GetString(0);

            // Create a folder info
            var info = FolderInfo.CreatePlainFolder
            (
                RepositoryPath.ToFolder(folderName, parentFolderIdentity.GetFolderIdentities(folderName)),
                folderName
            );

            // Create a folder data
            var grouping = new OraGrouping { Info = info };
            // Info must be assigned first, since FolderData wraps grouping.Info as it stands at
            // this point.
            grouping.FolderData = new FolderData(grouping.Info);

            // Debug calls run only in builds that define DEBUG. Each Indent is matched by an
            // Unindent because the indent level is shared by all later Debug output.
            Debug.WriteLine($"Folder: {info.Name}");
            Debug.Indent();
            Debug.WriteLine($"ID: {info.Identity.Id}");
            Debug.Indent();
            foreach (var folder in info.Path.Folders)
            {
                Debug.WriteLine($"Folder Path: {folder.Id}");
            }
            Debug.Unindent();
            Debug.Unindent();

            // return
            return grouping;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// An ORA row.
    /// </summary>
    public class OraRow
    {
        //--------------------------------------------------------------------------
        /// <summary>
        /// Object version data
        /// </summary>
        public ObjectVersionData ObjectVersionData { get; set; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// The object name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ObjectId, ParentFolder and fileContents are filled by CreateFromReader before
        /// CreateObjectVersionData reads them.
        /// </summary>
        public string ObjectId { get; set; }
        public FolderInfo ParentFolder { get; set; }
        public byte[] fileContents { get; set; }

        //--------------------------------------------------------------------------
        /// <summary>
        /// The properties.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        //--------------------------------------------------------------------------
        /// <summary>
        /// A private construtor.
        /// </summary>
        OraRow() { }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Creates a <see cref="OraRow"/> instance from the given <see cref="OdbcDataReader"/> object.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The instance.</returns>
        internal static OraRow CreateFromReader(OdbcDataReader reader, FolderInfo parentFolder, List<PropertyMapping> LstProp)
        {
            if (null == reader)
                throw new ArgumentNullException("reader");

            // Fixed column layout: 0 is the id, of any type; 1 is the name, which must be a
            // non-null string; 2 is the file content, which must be binary. A DB null in 1 or 2
            // throws, since GetString and the byte[] cast do not accept DBNull.
            var row = new OraRow
            {
                ObjectId = reader[0].ToString(),
                Name = reader.GetString(1),
                fileContents = (byte[])reader[2]
            };

            row.ParentFolder = parentFolder;
            // Every column from index 3 on becomes one text property. A DB null value is stored as
            // an empty string, since DBNull.ToString returns one.
            for (int i = 3; i < reader.FieldCount; i++)
            {
                var fColName = reader.GetName(i);
                // Stays empty when no mapping names the column, so an unmapped column is stored
                // under the empty key. Dictionary.Add throws ArgumentException on a repeated key,
                // so two unmapped columns, or two columns mapped to one external name, make the
                // whole row fail.
                string extColName = string.Empty;
                if (string.IsNullOrWhiteSpace(fColName))
                {
                    // Empty names cannot be mapped to properties.
                    continue;
                }
                foreach (PropertyMapping proMap in LstProp)
                {
                    // Matched ignoring case. The loop does not stop at a hit, so when several
                    // mappings name the same column the last one wins.
                    if (string.Equals(proMap.ColumnName, fColName, StringComparison.OrdinalIgnoreCase))
                        extColName = proMap.ExternalName;
                }

                // save column
                row.Properties.Add(extColName, reader[i].ToString());
            }
            // Runs last because it reads ParentFolder, fileContents and the filled Properties.
            row.CreateObjectVersionData();
            // Return the created row.
            return row;
        }

        /// <summary>
        /// Builds the server's view of the row: one version of one document object with a single
        /// file and fixed creation and modification data.
        /// </summary>
        private void CreateObjectVersionData()
        {
            // Create an object version identity
            var identity = new ObjectVersionIdentity("Document", this.ObjectId, "1", 1);
            // One fixed timestamp for every created and modified value, of both the version and
            // its file.
            var date = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Create a version
            string strName = Name;
            // The title drops only the last extension: "report.v2.pdf" gives "report.v2", a name
            // without a dot is kept, and ".profile" gives an empty title. The file below keeps the
            // full name.
            if (strName.Contains("."))
                strName = strName.Substring(0, strName.LastIndexOf("."));
            // ParentFolder must be set; a null parent throws NullReferenceException here.
            var version = new ObjectVersionInfo(identity, strName, this.ParentFolder.Identity)
            {
                // Set the display id.
                DisplayId = identity.Id,

                // We can also apply some other properties
                CreatedAt = date,
                CreatedBy = new UserSubject("sampleuser", "Sample User"),
                ModifiedAt = date,
                ModifiedBy = new UserSubject("sampleuser", "Sample User"),
                HasRelationships = false,
                FileContainerType = default(FileContainerType),
                ParentFolderId = this.ParentFolder.Identity,
                Files = new ObjectFileInfoCollection
                {
                    new ObjectFileInfo
                    {
                        // File ids derive from the object id: object "42" gives file id "42_File"
                        // and version id "42_File_1".
                        Identity = new FileVersionIdentity(this.ObjectId + "_File", this.ObjectId + "_File_1", 1),
                        CreatedAt = date,
                        ModifiedAt = date,
                        Name = Name,
                        Size = fileContents.Length
                    }
                },
                IsFolder = false,
                ObjectCapabilities = new ObjectCapabilities()
            };
            // Create an object version
            var propertyValues = new PropertyValueCollection();
            // All properties are passed as text, whatever the column's database type.
            foreach (var kvp in this.Properties)
            {
                propertyValues.Add(new TextPropertyValue(kvp.Key, kvp.Value));
            }
            var permissions = new ObjectPermissionsCollection();
            // The location reuses the parent folder's path, so the object is listed under the
            // folder that holds it.
            this.ObjectVersionData = new ObjectVersionData(version.Identity)
            {
                ObjectVersionInfo = version,
                Properties = propertyValues,
                Location = new Location(ParentFolder.Path, ParentFolder.Name),
                Permissions = permissions
            };
            // Same Indent and Unindent pairing as in OraGrouping, and likewise only in DEBUG
            // builds.
            Debug.WriteLine("Object:");
            Debug.Indent();
            Debug.WriteLine($"ID: {this.ObjectId}");
            Debug.WriteLine($"FolderId: {this.ParentFolder.Identity.Id}");
            Debug.WriteLine($"Location: {ObjectVersionData.Location.Path.DisplayName}");
            Debug.Indent();
            foreach (var folder in ObjectVersionData.Location.Path.Folders)
            {
                Debug.WriteLine($"Folder Path: {folder.Id}");
            }
            Debug.Unindent();
            Debug.Unindent();
        }
    }
}
