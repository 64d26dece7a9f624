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
			grouping.FolderData = new FolderData(grouping.Info);
            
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

	
}
