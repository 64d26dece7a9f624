/*
 * Reads documents and a virtual folder tree out of one database table, using SqlClient for SQL
 * Server and ODBC for Oracle. The constructor resolves the table, columns, schema and a connection
 * string with credentials filled in from the connector configuration. Each query method then opens
 * its own connection, runs one statement and closes it. A folder id is a backslash-joined string:
 * the root id followed by one value per configured hierarchy column. GetFolderIdColumn builds that
 * id in SQL, and GetFile, GetOraFile and GetFolderContents split it again to form display paths
 * and WHERE clauses.
 */
using DalmeTro.ExternalConnector.SQLDatabase.ExtensionMethods;
using MFiles.Extensibility;
using MFiles.Extensibility.ExternalRepositories;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    /// <summary>
    /// Holds only configuration between calls; no connection or reader outlives a single method
    /// call.
    /// </summary>
    public class SqlRepository
    {
        /// <summary>
        /// Id of the root folder and the first segment of every folder id. GetFolderIdColumn embeds
        /// it as a SQL literal, and the path builders replace it with the repository display name.
        /// </summary>
        public const string RootId = "r";

        /// <summary>
        /// Root folder info to be returned from <see cref="GetRootFolder"/> method.
        /// </summary>
        public static readonly SqlGrouping RootFolder = new SqlGrouping
        {
            Info = FolderInfo.CreateRootFolder(new FolderIdentity(RootId), "Root"),
        };

        /// <summary>
        /// Connection string after the {username} and {password} placeholders are replaced in the
        /// constructor; every query method connects with it.
        /// </summary>
        private String ConnectionString { get; set; }
        private SqlTable TableName { get; }
        private SqlColumn IdColumn { get; }
        private SqlColumn FileContentColumn { get; }
        private SqlColumn NameColumn { get; }
        private SqlColumn[] OtherColumns { get; }
        /// <summary>
        /// Bracketed schema prefix with a trailing dot, such as "[dbo]."; only the SQL Server
        /// statements put it before the table name.
        /// </summary>
        private String Schema { get; set; }
        /// <summary>
        /// Compared upper-cased against "SQLSERVER" and "ORACLE" to choose between SqlClient and
        /// ODBC.
        /// </summary>
        private String DataBaseType { get; set; }
        private MFiles.Extensibility.Framework.ExternalRepositories.RepositoryConnectorConfiguration<Configuration> RepositoryConfiguration { get; set; }

        private String UserName { get; set; }
        private String Password { get; set; }

        public SqlRepository(MFiles.Extensibility.Framework.ExternalRepositories.RepositoryConnectorConfiguration<Configuration> repositoryConfiguration, String UserName, String Password)
        {
            this.RepositoryConfiguration = repositoryConfiguration;
            this.UserName = UserName;
            this.Password = Password;
            // An empty or null schema falls back to dbo; a schema "sales" becomes "[sales].".
            this.Schema = !String.IsNullOrEmpty(repositoryConfiguration.CustomConfiguration.DataBaseConnection.schema) ? "[" + repositoryConfiguration.CustomConfiguration.DataBaseConnection.schema + "]." : "[dbo].";
            this.TableName = repositoryConfiguration.CustomConfiguration.DataBaseConnection.TableName;
            this.DataBaseType = repositoryConfiguration.CustomConfiguration.DataBaseConnection.DatabaseType;
            // Oracle connection strings are parsed with ODBC rules and all others with the
            // standard rules, so values are quoted the way the matching driver expects.
            this.ConnectionString = ApplyCredentials(repositoryConfiguration.CustomConfiguration.GetConnectionString(), this.UserName, this.Password, this.DataBaseType.ToUpper() == "ORACLE");
            this.FileContentColumn = repositoryConfiguration.CustomConfiguration.FileDataTable.FileContentColumn;
            this.IdColumn = repositoryConfiguration.CustomConfiguration.FileDataTable.IdColumn;
            this.NameColumn = repositoryConfiguration.CustomConfiguration.FileDataTable.NameColumn;
            // A null OtherColumns list becomes an empty array, so GetSelectColumns then yields
            // only the three fixed columns.
            this.OtherColumns = (repositoryConfiguration.CustomConfiguration.OtherColumns ?? new List<PropertyMapping>()).Select(c => new SqlColumn(c.ColumnName)).ToArray();
        }
        /// <summary>
        /// Parses the template into key/value pairs, replaces the {username} and {password}
        /// placeholders in every string value that contains them, and serialises the result, so the
        /// builder handles quoting of values with separators. For example,
        /// "Uid={username};Pwd={password}" with user u1 and password p1 yields Uid set to u1 and
        /// Pwd set to p1; values without a placeholder stay as written.
        /// </summary>
        private static String ApplyCredentials(String template, String userName, String password, bool useOdbcRules)
        {
            var builder = new DbConnectionStringBuilder(useOdbcRules) { ConnectionString = template };
            // The keys are copied first because assigning through the indexer while enumerating
            // builder.Keys would break the enumeration.
            var keys = new String[builder.Keys.Count];
            builder.Keys.CopyTo(keys, 0);
            foreach (var key in keys)
            {
                var value = builder[key] as String;
                if (value != null && (value.Contains("{username}") || value.Contains("{password}")))
                    builder[key] = value.Replace("{username}", userName).Replace("{password}", password);
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Appends the new folder's identity to the parent's folder chain and names the resulting
        /// path; Concat leaves the parent's chain as it is.
        /// </summary>
        public static RepositoryPath CreateRepositoryPathForFolder(RepositoryPath parent, String name, String id)
        {
            var folderChain = parent.Folders.Concat(new[]
            {
                new FolderIdentity(id)
            });
            return RepositoryPath.ToFolder(name, folderChain);
        }

        /// <summary>
        /// Order is id, name, file content, then the mapped extra columns in configuration order.
        /// GetFile appends the folder id expression after these, which is why it reads the folder
        /// id at FieldCount - 1.
        /// </summary>
        protected virtual IEnumerable<SqlColumn> GetSelectColumns()
        {
            yield return IdColumn;
            yield return NameColumn;
            yield return FileContentColumn;
            foreach (var otherColumn in OtherColumns)
                yield return otherColumn;
        }

        /// <summary>
        /// Builds a SQL expression that yields a row's folder id: the root id literal, then for
        /// each hierarchy mapping a backslash and the column value, with NULL turned into an empty
        /// string. With mappings on columns A and B, a row with A = 'X' and B NULL gives "r\X\".
        /// The + concatenation is rewritten to || for Oracle in GetOraFile.
        /// </summary>
        protected virtual String GetFolderIdColumn()
        {
            // Single quotes in the root id are doubled so that the literal stays valid SQL.
            String folderIdColumn = "'" + RootId.Replace("'", "''") + "'";
            foreach (var hierarchy in RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping)
            {
                folderIdColumn += String.Format(" + '\\' + COALESCE({0}, '')", new SqlColumn(hierarchy.ColumnName));
            }

            return folderIdColumn;
        }

        /// <summary>
        /// Get a file by object ID.
        /// </summary>
        public SqlRow GetFile(String objectId)
        {
            SqlRow file = null;
            if (DataBaseType.ToUpper() == "SQLSERVER")
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    // The folder id expression is selected after the regular columns, so it is the
                    // last field of the row.
                    String SqlStatement = String.Format("SELECT {0}, {1} FROM  {2}{3} WHERE {4}=@id", String.Join(",", GetSelectColumns()), this.GetFolderIdColumn(), this.Schema, this.TableName, IdColumn);

                    using (SqlCommand sqlcommand = connection.CreateCommand())
                    {
                        sqlcommand.CommandText = SqlStatement;
                        sqlcommand.Parameters.AddWithValue("@id", objectId);
                        SqlDataReader sqlReader = sqlcommand.ExecuteReader();
                        // Only the first matching row is used; when no row matches, a
                        // NotFoundException is thrown.
                        if (sqlReader.HasRows)
                        {
                            sqlReader.Read();
                            var folderChainInfo = new FolderIdentity(sqlReader.GetString(sqlReader.FieldCount - 1));
                            string folderPath = String.Empty;
                            // A folder id that is only the root id maps to the repository's
                            // display name.
                            if (folderChainInfo.Id == RootId)
                            {
                                folderPath = this.RepositoryConfiguration.Declaration.DisplayName;
                            }
                            else
                            {
                                // Segment 0 is the root id, and segment i (i ≥ 1) belongs to
                                // hierarchy mapping i - 1. An empty segment, which comes from a
                                // NULL column, is therefore shown with that mapping's DefaultNull.
                                // Example: "r\\B" with display name "Docs" and DefaultNull
                                // "(none)" on the first mapping gives "Docs\(none)\B".
                                var folderNames = folderChainInfo.Id.Split("\\".ToCharArray());
                                for (int i = 0; i < folderNames.Length; i++)
                                {
                                    var folderName = folderNames[i];
                                    if (String.IsNullOrEmpty(folderName))
                                        folderName = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].DefaultNull;
                                    if (folderName == RootId)
                                        folderName = this.RepositoryConfiguration.Declaration.DisplayName;
                                    folderPath += folderName + "\\";
                                }
                                // Drops the backslash that was appended after the last segment.
                                folderPath = folderPath.Remove(folderPath.Length - 1);
                            }

                            var folderChain = folderChainInfo.GetFolderIdentities();
                            // The folder carries the display path and the chain from
                            // GetFolderIdentities. It is handed, together with the OtherColumns
                            // mappings, to the row factory.
                            var folder = FolderInfo.CreatePlainFolder(RepositoryPath.ToFolder(folderPath, folderChain), folderPath, null);

                            file = SqlRow.CreateFromReader(sqlReader, folder, this.RepositoryConfiguration.CustomConfiguration.OtherColumns);
                        }
                        else
                        {
                            throw new MFiles.Extensibility.ExternalRepositories.Exceptions.NotFoundException("The file with ID " + objectId + " was not found.");
                        }
                    }
                    connection.Close();
                }
            }
            return file;
        }

        /// <summary>
        /// Oracle counterpart of GetFile over ODBC. It does not check DataBaseType and puts no
        /// schema prefix on the table.
        /// </summary>
        public OraRow GetOraFile(String objectId)
        {
            OraRow file = null;
            using (OdbcConnection connection = new OdbcConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                // ODBC binds parameters by position, so the single ? receives the one parameter
                // added below; the name "@id" does not affect binding.
                String SqlStatement = String.Format("SELECT {0}, {1} FROM  {2} WHERE {3}=?", String.Join(",", GetSelectColumns()), this.GetFolderIdColumn(), this.TableName, IdColumn);
                // Square brackets are stripped, and the + concatenation from GetFolderIdColumn
                // becomes Oracle's ||.
                SqlStatement = SqlStatement.Replace("[", "").Replace("]", "").Replace("+", "||");
                using (OdbcCommand sqlcommand = connection.CreateCommand())
                {
                    sqlcommand.CommandText = SqlStatement;
                    sqlcommand.Parameters.AddWithValue("@id", objectId);
                    OdbcDataReader odbcReader = sqlcommand.ExecuteReader();

                    if (odbcReader.HasRows)
                    {
                        odbcReader.Read();
                        // The folder path below follows the same segment rules as GetFile: root to
                        // display name, and empty segments to the DefaultNull of mapping i - 1.
                        var folderChainInfo = new FolderIdentity(odbcReader.GetString(odbcReader.FieldCount - 1));
                        string folderPath = String.Empty;
                        if (folderChainInfo.Id == RootId)
                        {
                            folderPath = this.RepositoryConfiguration.Declaration.DisplayName;
                        }
                        else
                        {
                            var folderNames = folderChainInfo.Id.Split("\\".ToCharArray());
                            for (int i = 0; i < folderNames.Length; i++)
                            {
                                var folderName = folderNames[i];
                                if (String.IsNullOrEmpty(folderName))
                                    folderName = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].DefaultNull;
                                if (folderName == RootId)
                                    folderName = this.RepositoryConfiguration.Declaration.DisplayName;
                                folderPath += folderName + "\\";
                            }
                            folderPath = folderPath.Remove(folderPath.Length - 1);
                        }

                        var folderChain = folderChainInfo.GetFolderIdentities();
                        var folder = FolderInfo.CreatePlainFolder(RepositoryPath.ToFolder(folderPath, folderChain), folderPath, null);

                        file = OraRow.CreateFromReader(odbcReader, folder, this.RepositoryConfiguration.CustomConfiguration.OtherColumns);
                    }
                    else
                    {
                        throw new MFiles.Extensibility.ExternalRepositories.Exceptions.NotFoundException("The file with ID " + objectId + " was not found.");
                    }
                }
                connection.Close();
            }

            return file;
        }

        /// <summary>
        /// Downloads file content.
        /// </summary>
        public Stream DownloadFile(String objectId)
        {
            // The whole content column is copied into memory, and the stream is rewound so the
            // caller reads from the start. For a database type other than SQL Server or Oracle,
            // the stream comes back empty.
            MemoryStream destination = new MemoryStream();

            if (DataBaseType.ToUpper() == "SQLSERVER")
            {
                using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                {
                    connection.Open();
                    String SqlStatement = String.Format("SELECT {0} FROM {1}{2} WHERE {3}=@id", FileContentColumn, this.Schema, this.TableName, IdColumn);
                    using (SqlCommand sqlcommand = connection.CreateCommand())
                    {
                        sqlcommand.CommandText = SqlStatement;
                        sqlcommand.Parameters.AddWithValue("@id", objectId);
                        SqlDataReader sqlreader = sqlcommand.ExecuteReader();
                        // Only the first row is read; column 0 is the content column because it is
                        // the only column selected.
                        sqlreader.Read();
                        sqlreader.GetStream(0).CopyTo(destination);
                        destination.Seek(0, SeekOrigin.Begin);
                    }
                    connection.Close();
                }
            }
            else if (DataBaseType.ToUpper() == "ORACLE")
            {
                using (OdbcConnection connection = new OdbcConnection())
                {
                    connection.ConnectionString = ConnectionString;
                    connection.Open();
                    String SqlStatement = String.Format("SELECT {0} FROM {1} WHERE {2}=?", this.FileContentColumn, this.TableName, this.IdColumn);
                    // Brackets are removed for Oracle; the statement has no + concatenation, so no
                    // || rewrite is needed.
                    SqlStatement = SqlStatement.Replace("[", "").Replace("]", "");
                    using (OdbcCommand sqlcommand = connection.CreateCommand())
                    {
                        sqlcommand.CommandText = SqlStatement;
                        sqlcommand.Parameters.AddWithValue("@id", objectId);
                        OdbcDataReader sqlreader = sqlcommand.ExecuteReader();
                        sqlreader.Read();
                        sqlreader.GetStream(0).CopyTo(destination);
                        destination.Seek(0, SeekOrigin.Begin);
                    }
                    connection.Close();
                }
            }
            return destination;
        }

        /// <summary>
        /// Returns the root folder info.
        /// </summary>
        public FolderInfo GetRootFolder()
        {
            // Returns the shared static root info rather than building a new one.
            return RootFolder.Info;
        }


        /// <summary>
        /// A null id stands for the root. The folder name is the text after the last backslash of
        /// the last identity in the chain from GetFolderIdentities, so an id ending in "\X" gets
        /// the name "X". Empty segments are not mapped to DefaultNull names here.
        /// </summary>
        public FolderInfo GetFolderInfo(FolderIdentity folderId = null)
        {
            if (null == folderId)
                return GetFolderInfo(new FolderIdentity(RootId));

            var folderChain = folderId.GetFolderIdentities();
            string folderPath = folderChain.Last().Id.Split("\\".ToCharArray()).Last();
            var folder = FolderInfo.CreatePlainFolder(RepositoryPath.ToFolder(folderPath, folderChain), folderPath, null);

            return folder;
        }

        /// <summary>
        /// Returns the subfolders or the files of a folder.
        /// </summary>
        /// <returns>Folder contents.</returns>
        public FolderContents GetFolderContents(FolderIdentity folderId = null, FolderContentsRequest folderContentsRequest = null, ObjectVersionDataRequest objectVersionRequest = null, FolderDataRequest folderRequest = null)
        {
            // A null id is treated as the root folder.
            if (null == folderId)
                return GetFolderContents(new FolderIdentity(RootId), folderContentsRequest, objectVersionRequest, folderRequest);
            var folderContents = new FolderContents();
            var folderNames = folderId.Id.Split("\\".ToCharArray());
            if (folderNames.Length > this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping.Count)
            {
                string defaultNull = string.Empty;
                var parameterValues = new List<string>();
                // Only the select columns are read; the folder info is rebuilt from folderId
                // rather than selected per row.
                var query = DataBaseType.ToUpper() == "SQLSERVER" ? String.Format("SELECT {0} FROM {1}{2}", string.Join(",", GetSelectColumns().Select(c => c.GetEncodedName())), this.Schema, TableName) :
                    String.Format("SELECT {0} FROM {1}", string.Join(",", GetSelectColumns().Select(c => c.GetEncodedName())), this.TableName);

                // Segment i filters hierarchy column i - 1. The first condition opens with WHERE
                // and each later one with AND.
                for (var i = 1; i < folderNames.Length; i++)
                {
                    var sqlColumn = new SqlColumn(this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].ColumnName);
                    defaultNull = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].DefaultNull;
                    query += (i == 1 ? " WHERE " : " AND ");
                    // A segment equal to the mapping's DefaultNull, compared after doubling its
                    // single quotes, selects rows where the column IS NULL and binds no value; any
                    // other segment is bound as a parameter. Example: segments r, (none), B with
                    // DefaultNull "(none)" on mapping 0 give "WHERE <column 0> IS NULL AND <column
                    // 1> = @p0" with @p0 = "B".
                    if (defaultNull == folderNames[i].Replace("'", "''"))
                        query += String.Format("{0} IS NULL", sqlColumn);
                    else
                    {
                        // SQL Server uses named @p0, @p1 and so on, while ODBC uses positional ?.
                        // Both depend on parameterValues keeping the same order as the conditions.
                        query += String.Format("{0} = {1}", sqlColumn, DataBaseType.ToUpper() == "SQLSERVER" ? "@p" + parameterValues.Count : "?");
                        parameterValues.Add(folderNames[i]);
                    }
                }
                // Oracle statements drop the brackets that SQL Server needs.
                query = DataBaseType.ToUpper() == "SQLSERVER" ? query : query.Replace("[", "").Replace("]", "");
                string folderPath = String.Empty;
                // The display path follows the same rules as in GetFile.
                if (folderId.Id == RootId)
                {
                    folderPath = this.RepositoryConfiguration.Declaration.DisplayName;
                }
                else
                {
                    for (int i = 0; i < folderNames.Length; i++)
                    {
                        var folderName = folderNames[i];
                        if (String.IsNullOrEmpty(folderName))
                            folderName = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].DefaultNull;
                        if (folderName == RootId)
                            folderName = this.RepositoryConfiguration.Declaration.DisplayName;
                        folderPath += folderName + "\\";
                    }
                    folderPath = folderPath.Remove(folderPath.Length - 1);
                }
                // One folder info is shared by every row returned from this query.
                var folder = FolderInfo.CreatePlainFolder(RepositoryPath.ToFolder(folderPath, folderId.GetFolderIdentities()), folderPath, null);
                if (DataBaseType.ToUpper() == "SQLSERVER")
                {
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        connection.Open();
                        using (SqlCommand sqlcommand = connection.CreateCommand())
                        {
                            sqlcommand.CommandText = query;
                            for (var p = 0; p < parameterValues.Count; p++)
                                sqlcommand.Parameters.AddWithValue("@p" + p, parameterValues[p]);
                            SqlDataReader sqlreader = sqlcommand.ExecuteReader();
                            if (sqlreader.HasRows)
                            {
                                while (sqlreader.Read())
                                {
                                    // Each row becomes a file entry in Objects.
                                    folderContents.Objects.Add(SqlRow.CreateFromReader(sqlreader, folder, this.RepositoryConfiguration.CustomConfiguration.OtherColumns).ObjectVersionData);
                                }
                            }
                        }
                        connection.Close();
                    }
                }
                else if (DataBaseType.ToUpper() == "ORACLE")
                {
                    using (OdbcConnection connection = new OdbcConnection())
                    {
                        connection.ConnectionString = ConnectionString;
                        connection.Open();
                        using (OdbcCommand sqlcommand = connection.CreateCommand())
                        {
                            sqlcommand.CommandText = query;
                            // Named parameters are added for ODBC as well, but only their order
                            // matters for the ? placeholders.
                            for (var p = 0; p < parameterValues.Count; p++)
                                sqlcommand.Parameters.AddWithValue("@p" + p, parameterValues[p]);
                            OdbcDataReader sqlreader = sqlcommand.ExecuteReader();
                            if (sqlreader.HasRows)
                            {
                                while (sqlreader.Read())
                                {
                                    folderContents.Objects.Add(OraRow.CreateFromReader(sqlreader, folder, this.RepositoryConfiguration.CustomConfiguration.OtherColumns).ObjectVersionData);
                                }
                            }
                        }
                        connection.Close();
                    }
                }
            }
            else
            {
                // The column listed is the one at the current depth, folderNames.Length - 1:
                // mapping 0 for the root and mapping 1 for "r\X".
                var sqlColumn = new SqlColumn(this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[folderNames.Length - 1].ColumnName);
                var defaultNullName = string.Empty;
                var parameterValues = new List<string>();
                // DISTINCT returns one row per value of that column among rows matching the parent
                // segments, with NULL counted as one value.
                var query = DataBaseType.ToUpper() == "SQLSERVER" ? String.Format("SELECT DISTINCT({0}) FROM {1}{2}", sqlColumn, this.Schema, TableName) :
                   String.Format("SELECT DISTINCT({0}) FROM {1}", sqlColumn, this.TableName);

                // Both branches pick the mapping at folderNames.Length - 1, the column being
                // listed, whose DefaultNull is passed to the grouping factory.
                if (folderNames.Length == 1)
                    defaultNullName = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[0].DefaultNull;
                else
                    defaultNullName = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[folderNames.Length - 1].DefaultNull;
                // Parent segments filter the rows exactly as in the file listing above.
                for (var i = 1; i < folderNames.Length; i++)
                {
                    var column = new SqlColumn(this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].ColumnName);
                    var defaultNull = this.RepositoryConfiguration.CustomConfiguration.HierarchyFolderMapping[i - 1].DefaultNull;
                    query += (i == 1 ? " WHERE " : " AND ");
                    if (defaultNull == folderNames[i].Replace("'", "''"))
                        query += String.Format("{0} IS NULL", column);
                    else
                    {
                        query += String.Format("{0} = {1}", column, DataBaseType.ToUpper() == "SQLSERVER" ? "@p" + parameterValues.Count : "?");
                        parameterValues.Add(folderNames[i]);
                    }
                }
                query = DataBaseType.ToUpper() == "SQLSERVER" ? query : query.Replace("[", "").Replace("]", "");
                if (DataBaseType.ToUpper() == "SQLSERVER")
                {
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        connection.Open();
                        using (SqlCommand sqlcommand = connection.CreateCommand())
                        {
                            sqlcommand.CommandText = query;
                            for (var p = 0; p < parameterValues.Count; p++)
                                sqlcommand.Parameters.AddWithValue("@p" + p, parameterValues[p]);
                            SqlDataReader sqlreader = sqlcommand.ExecuteReader();
                            if (sqlreader.HasRows)
                            {
                                while (sqlreader.Read())
                                {
                                    // Each distinct value becomes a subfolder entry under
                                    // folderId.
                                    folderContents.Folders.Add(SqlGrouping.CreateFromReader(sqlreader, folderId, defaultNullName).FolderData);
                                }
                                sqlreader.Close();
                            }
                        }
                        connection.Close();
                    }
                }
                else if (DataBaseType.ToUpper() == "ORACLE")
                {
                    using (OdbcConnection connection = new OdbcConnection())
                    {
                        connection.ConnectionString = ConnectionString;
                        connection.Open();
                        using (OdbcCommand sqlcommand = connection.CreateCommand())
                        {
                            sqlcommand.CommandText = query;
                            for (var p = 0; p < parameterValues.Count; p++)
                                sqlcommand.Parameters.AddWithValue("@p" + p, parameterValues[p]);
                            OdbcDataReader sqlreader = sqlcommand.ExecuteReader();
                            if (sqlreader.HasRows)
                            {
                                while (sqlreader.Read())
                                {
                                    folderContents.Folders.Add(OraGrouping.CreateFromReader(sqlreader, folderId, defaultNullName).FolderData);
                                }
                                sqlreader.Close();
                            }
                        }
                        connection.Close();
                    }
                }
            }
            // When no rows match, the contents are returned empty.
            return folderContents;
        }
    }
}
