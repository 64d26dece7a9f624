/*
 * Holds the connector's serializable settings with built-in defaults, and turns the connection
 * section into a provider connection string. GetConnectionString picks a format from DatabaseType,
 * and for SQL Server also from SqlserverAuthenticationType, comparing both case-insensitively
 * through ToUpper. The {username} and {password} tokens are left as literal text in the result.
 * The column mappings in OtherColumns are matched against reader column names when rows are built.
 */
using MFiles.VAF.AdminConfigurations;
using MFiles.VAF.Configuration;
using MFiles.VAF.Core;
using MFiles.VAF.Extensions;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
	/// <summary>
	/// Root settings object; every field is a DataMember, and the defaults below describe a SQL
	/// Server source using SQL Server authentication, with an ODBC driver name prefilled for
	/// Oracle.
	/// </summary>
	[DataContract]
	public class Configuration
	{
        //----------------------------------------------------------------------------------------
		[DataMember]
        public DataBaseConnection DataBaseConnection = new DataBaseConnection()
        {
            SQLServer = "DBSERVER01",
            Catalogue = "IML_Test",
            TableName = "Account",
            schema = "dbo",
            SqlserverAuthenticationType = "SqlServer",
            DatabaseType = "SqlServer",
            OdbcDriver = "Oracle in XE"
        };

        //----------------------------------------------------------------------------------------
		[DataMember]
		public FileDataTable FileDataTable = new FileDataTable()
        {
            FileContentColumn = "BinaryContent",
            IdColumn = "ID",
            NameColumn = "Name"
        };

        //----------------------------------------------------------------------------------------
		[DataMember]
        public List<Hierarchy> HierarchyFolderMapping = new List<Hierarchy>();

        //----------------------------------------------------------------------------------------
		[DataMember]
        public List<PropertyMapping> OtherColumns = new List<PropertyMapping>();

        //----------------------------------------------------------------------------------------
		public string GetConnectionString()
        {
            // DatabaseType must be non-null, and so must SqlserverAuthenticationType when the type
            // is SQL Server, because ToUpper is called on them; value stays empty for any other
            // DatabaseType.
            string value = string.Empty;

            // Sql Server
            if (this.DataBaseConnection.DatabaseType.ToUpper() == "SQLSERVER")
            {
                switch (this.DataBaseConnection.SqlserverAuthenticationType.ToUpper())
                {
                    case "SQLSERVER":
                        // With the defaults this yields Data Source=DBSERVER01;Initial
                        // Catalog=IML_Test;User ID={username};Password={password}.
                        value = "Data Source=" + this.DataBaseConnection.SQLServer + ";Initial Catalog=" + this.DataBaseConnection.Catalogue + ";User ID={username};Password={password}";
                        break;
                    case "WINDOWS":
                        // Windows authentication carries no credential tokens, so this string has
                        // nothing to substitute.
                        value = "Data Source=" + this.DataBaseConnection.SQLServer + ";Initial Catalog=" + this.DataBaseConnection.Catalogue + ";Trusted_Connection=Yes";
                        break;
                    // An unrecognised authentication type returns an empty string instead of
                    // throwing.
                    default:
                        value = string.Empty;
                        break;
                }
            }
            //Oracle
            if (this.DataBaseConnection.DatabaseType.ToUpper() == "ORACLE")
            {
                // Oracle uses ODBC keyword syntax with the driver name in braces, and the
                // authentication type setting is ignored here. With the defaults and DatabaseType
                // Oracle this gives Driver={Oracle in
                // XE};Server=DBSERVER01;Uid={username};Pwd={password};Trusted_Connection=Yes;Database=IML_Test;
                value = "Driver={" + this.DataBaseConnection.OdbcDriver + "}" + ";Server=" + this.DataBaseConnection.SQLServer + ";Uid={username};Pwd={password};Trusted_Connection=Yes;Database=" + this.DataBaseConnection.Catalogue + ";";
            }

            return value;
        }
    }

    //----------------------------------------------------------------------------------------
	[DataContract]
	public class Hierarchy
	{
		/// <summary>
		/// TextEditor gives the label and help text shown for the field in the admin configuration
		/// editor.
		/// </summary>
		[DataMember]
		[TextEditor(Label = "Column Name",HelpText ="Column Name")]
        public string ColumnName { get; set; }

        [DataMember]
        [TextEditor(Label = "External Name",HelpText = "External Name")]
        public string ExternalName { get; set; }

        [DataMember]
        [TextEditor(Label = "Null Replacement Name", HelpText = "Null Replacement Name")]
        public string DefaultNull { get; set; }
    }

    //----------------------------------------------------------------------------------------
	[DataContract]
	public class PropertyMapping
	{
		/// <summary>
		/// Row builders compare ColumnName with each result column name and store the value under
		/// ExternalName. The comparison is case-sensitive for SQL Server rows and ignores case for
		/// Oracle rows. If several mappings name one column, the last one wins.
		/// </summary>
		[DataMember]
        [TextEditor(Label = "Column Name", HelpText = "Column Name")]
        public string ColumnName { get; set; }

        [DataMember]
        [TextEditor(Label = "External Name", HelpText = "External Name")]
        public string ExternalName { get; set; }
    }


	[DataContract]
	public class DataBaseConnection
	{
		/// <summary>
		/// SQLServer becomes Data Source in SQL Server strings and Server in Oracle strings;
		/// Catalogue likewise becomes Initial Catalog or Database.
		/// </summary>
		[DataMember]
		[TextEditor(Label = "SQL Server Name", HelpText = "SQL Server Name")]
        public string SQLServer { get; set; }

        [DataMember]
		[TextEditor(Label = "Database Name", HelpText = "DataBase Name")]
        public string Catalogue { get; set; }

        [DataMember]
		[TextEditor(Label = "Connection Table/View", HelpText = "Connection Table/View")]
        public string TableName { get; set; }

        [DataMember]
        [TextEditor(Label = "Schema", HelpText = "Schema")]
        public string schema { get; set; }

        /// <summary>
        /// Matched case-insensitively against SqlServer or Windows; any other value yields an empty
        /// connection string.
        /// </summary>
        [DataMember]
        [TextEditor(Label = "SQL Server Authentication Type", HelpText = "SQL Server Authentication Type")]
        public string SqlserverAuthenticationType { get; set; }

        /// <summary>
        /// Matched case-insensitively against SqlServer or Oracle.
        /// </summary>
        [DataMember]
        [TextEditor(Label = "Database Type", HelpText = "Database Type")]
        public string DatabaseType { get; set; }

        /// <summary>
        /// Read only when DatabaseType is Oracle, where it is wrapped in braces as the ODBC Driver
        /// keyword.
        /// </summary>
        [DataMember]
        [TextEditor(Label = "Odbc Driver", HelpText = "ODBC driver for accessing Oracle database")]
        public string OdbcDriver { get; set; }
    }

    //----------------------------------------------------------------------------------------
	[DataContract]
	public class FileDataTable
	{
        //----------------------------------------------------------------------------------------
        [DataMember]
        [TextEditor(Label = "Unique Reference Column", HelpText = "Unique Reference Column")]
        public string IdColumn { get; set; }


        //----------------------------------------------------------------------------------------
        [DataMember]
        [TextEditor(Label = "File Name Column", HelpText = "File Name Column")]
        public string NameColumn { get; set; }


        //----------------------------------------------------------------------------------------
        [DataMember]
        [TextEditor(Label = "File Data Column", HelpText = "The column containing the actual binary file content.")]
        public string FileContentColumn { get; set; }

        /// <summary>
        /// No default is set for this table name, so it stays null unless configured.
        /// </summary>
        [DataMember]
        [TextEditor(Label = "File Data Table Name", HelpText = "File Data Table Name")]
        public string FileDataTableName { get; set; }
        //----------------------------------------------------------------------------------------
        public FileDataTable()
        {
            // These are the same defaults as the initializer in Configuration, so an instance
            // built anywhere starts with them. The row builders read the id, name and file bytes
            // from reader positions 0, 1 and 2.
            IdColumn = "ID";
            NameColumn = "Name";
            FileContentColumn = "BinaryContent";
        }
    }
}
