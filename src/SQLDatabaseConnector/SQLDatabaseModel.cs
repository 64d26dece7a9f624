using MFiles.Extensibility.ExternalRepositories;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DalmeTro.ExternalConnector.SQLDatabase.ExtensionMethods;


namespace DalmeTro.ExternalConnector.SQLDatabase
{
	//--------------------------------------------------------------------------
	/// <summary>
	/// A column of DB table
	/// </summary>
	public class SqlColumn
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
		public SqlColumn(string columnName)
	    {
			// Stored unchecked. Only the implicit conversion rejects null or blank names, and a
			// null name makes GetEncodedName throw NullReferenceException.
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
            
			// Brackets the name and doubles each ']' inside it, so "a]b" becomes "[a]]b]".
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
		/// Converts a raw string to a SQL column.
		/// </summary>
		/// <param name="columnName">The column name.</param>
		public static implicit operator SqlColumn(string columnName)
		{
			// Null, empty or whitespace-only names throw, so implicit conversion always yields an
			// encodable name.
			if(string.IsNullOrWhiteSpace(columnName))
				throw new ArgumentException("columnName");

			return new SqlColumn(columnName);
		}

        //--------------------------------------------------------------------------
		/// <summary>
		/// Gets the encoded column name.
		/// </summary>
		/// <returns>The encoded column name.</returns>
		public override string ToString()
		{
			// Interpolating a column into query text gives the bracketed, escaped name.
			return GetEncodedName();
		}
    }
    
	//--------------------------------------------------------------------------
	/// <summary>
	/// A table to be queried.
	/// </summary>
	public class SqlTable
	{
		//--------------------------------------------------------------------------
		/// <summary>
		/// The name of the table.
		/// </summary>
		string Name { get; }

		//--------------------------------------------------------------------------
		/// <summary>
		/// Creates a new SqlTable object with the given name.
		/// </summary>
		/// <param name="tableName">The name.</param>
		public SqlTable(string tableName)
		{
			this.Name = tableName;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Gets the SQL query syntax compatible name.
		/// </summary>
		/// <returns>The name of the table.</returns>
		public string GetEncodedName()
		{
			char escapeStart = '[';
			char escapeEnd = ']';

			// Same escaping as for columns: "x]" becomes "[x]]]".
			return escapeStart + Name.Replace(escapeEnd.ToString(), escapeEnd.ToString() + escapeEnd) + escapeEnd;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Gets the raw SQL table name.
		/// </summary>
		/// <returns>The raw name of the table.</returns>
		public string GetRawName()
		{
			return Name;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Converts a string to a <see cref="SqlTable"/>.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		public static implicit operator SqlTable(string tableName)
		{
			if (string.IsNullOrWhiteSpace(tableName))
				throw new ArgumentException("tableName");

			return new SqlTable(tableName);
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
	/// A SQL grouping.
	/// </summary>
	public class SqlGrouping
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
		public List<SqlGrouping> SubFolders = new List<SqlGrouping>();

        //--------------------------------------------------------------------------
        /// <summary>
        /// Returns the sub-objects of this folder.
        /// </summary>
        public List<SqlRow> SubObjects = new List<SqlRow>();

        //--------------------------------------------------------------------------
		/// <summary>
		/// The folder info.
		/// </summary>
		public FolderInfo Info;

        //--------------------------------------------------------------------------
		/// <summary>
		/// Creates a SQL grouping from a SQL data reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="parentFolderIdentity">The parent folder identity.</param>
		/// <returns>The new grouping</returns>
		internal static SqlGrouping CreateFromReader
		(
			SqlDataReader reader,
			FolderIdentity parentFolderIdentity,
            string DefaultNullValue
		)
		{
			// Column 0 holds the folder name. A DB null becomes DefaultNullValue, or "Null" when
			// that is null or empty, so all null-valued groups share one folder.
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
            var grouping = new SqlGrouping { Info = info };
			// Info must be set first, since FolderData wraps grouping.Info as it stands here.
			grouping.FolderData = new FolderData(grouping.Info);
            
            // Runs only in DEBUG builds. Each Indent needs its Unindent, as the indent level is
            // shared by all later Debug output.
            System.Diagnostics.Debug.WriteLine($"Folder: {info.Name}");
            System.Diagnostics.Debug.Indent();
				System.Diagnostics.Debug.WriteLine($"ID: {info.Identity.Id}");
				System.Diagnostics.Debug.Indent();
				foreach (var folder in info.Path.Folders) 
				{
					System.Diagnostics.Debug.WriteLine($"Folder Path: {folder.Id}");
				}
				System.Diagnostics.Debug.Unindent();
            System.Diagnostics.Debug.Unindent();
            
			// return
			return grouping;
		}
	}

	//--------------------------------------------------------------------------
	/// <summary>
	/// A SQL row.
	/// </summary>
	public class SqlRow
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
		SqlRow() { }

		//--------------------------------------------------------------------------
		/// <summary>
		/// Creates a <see cref="SqlRow"/> instance from the given <see cref="SqlDataReader"/> object.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>The instance.</returns>
		internal static SqlRow CreateFromReader(SqlDataReader reader, FolderInfo parentFolder, List<PropertyMapping> LstProp)
		{
			if (null == reader)
				throw new ArgumentNullException("reader");

			// Column 0 is the id, of any type; 1 is a non-null string name; 2 is binary file
			// content. A DB null in 1 or 2 throws.
			var row = new SqlRow
			{
				ObjectId = reader[0].ToString(),
				Name = reader.GetString(1),
				fileContents = (byte[])reader[2]
			};

			row.ParentFolder = parentFolder;
			// Each column from index 3 on becomes one text property; a DB null is stored as an
			// empty string.
			for (int i = 3; i < reader.FieldCount; i++)
			{
				var fColName = reader.GetName(i);
				// Empty when no mapping names the column. Add throws on a repeated key, so two
				// unmapped columns, or two mapped to one external name, make the row fail.
				string extColName = string.Empty;
				if (string.IsNullOrWhiteSpace(fColName))
				{
					// Empty names cannot be mapped to properties.
					continue;
				}
				foreach (PropertyMapping proMap in LstProp)
				{
					// Exact, case-sensitive match. The loop does not stop at a hit, so the last
					// matching mapping wins.
					if (proMap.ColumnName == fColName)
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

		private void CreateObjectVersionData()
		{
			// Create an object version identity
			var identity = new ObjectVersionIdentity("Document", this.ObjectId, "1", 1);
			// One fixed timestamp for every created and modified value.
			var date = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);

			// Create a version
			string strName = Name;
			// Only the last extension is dropped from the title: "a.b.pdf" gives "a.b", and
			// ".profile" gives an empty title. The file keeps its full name.
			if (strName.Contains("."))
				strName = strName.Substring(0, strName.LastIndexOf("."));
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
						// Object "42" gives file id "42_File" and version id "42_File_1".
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
			// Every property is passed as text, whatever its column type.
			foreach (var kvp in this.Properties)
			{
				propertyValues.Add(new TextPropertyValue(kvp.Key, kvp.Value));
			}
			var permissions = new ObjectPermissionsCollection();
			// ParentFolder must be non-null; its path becomes the object's location.
			this.ObjectVersionData = new ObjectVersionData(version.Identity)
			{
				ObjectVersionInfo = version,
				Properties = propertyValues,
				Location = new Location(ParentFolder.Path, ParentFolder.Name),
				Permissions = permissions
			};
		}
	}
}
