/*
 * Runs single SQL statements against either SQL Server or MySQL, and builds the tool's version
 * reads and writes on top of them. Every caller fills a SqlCommandArgs with both dialects of one
 * statement. ExecuteScalar or ExecuteNonQuery then picks the text and parameter prefix by engine,
 * opens a fresh connection, runs the command and disposes everything. GetMigrationId,
 * GetVersionModel and UpdateVersion share nothing but that path. The Type codes 1, 2 and 3 tie the
 * shell, auto-update and resource rows of PublishedClientVersion together across reads and writes.
 */
using System;

namespace ServerSettingsTool
{
    internal class Database
    {
        /// <summary>
        /// Reads the highest MigrationId in the migrations history table, sorted as text in
        /// descending order, and returns the part after its first underscore, or an empty string
        /// when the table has no rows.
        /// </summary>
        public static string GetMigrationId(EnumDatabaseEngine databaseEngine, string connectionString)
        {

            object result = ExecuteScalar(new SqlCommandArgs
            {
                DatabaseEngine = databaseEngine,
                ConnectionString = connectionString,
                SQLServerCommandText = "SELECT TOP(1) [MigrationId] FROM [__EFMigrationsHistory] ORDER BY [MigrationId] DESC",
                MySqlCommandText = "SELECT `MigrationId` FROM `__EFMigrationsHistory` ORDER BY `MigrationId` DESC limit 0,1"
            });

            string migrationId = string.Empty;
            if (result != null)
            {
                migrationId = result.ToString();
                // Keeps all after the first underscore: 'X_AddUsers' gives 'AddUsers', and
                // 'X_Add_Users' gives 'Add_Users'.
                migrationId = migrationId.Split(new[] { '_' }, 2)[1];
            }

            return migrationId;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows; the
        /// connection is opened and closed inside this call, so callers hold no connection state.
        /// </summary>
        public static object ExecuteScalar(SqlCommandArgs args)
        {
            System.Data.Common.DbConnection conn = null;
            System.Data.Common.DbCommand comd = null;

            // Only SQLServer and MySql get a connection; any other engine value leaves conn null
            // and reaches the exception below.
            if (args.DatabaseEngine == EnumDatabaseEngine.SQLServer)
            {
                conn = new System.Data.SqlClient.SqlConnection(args.ConnectionString);
                comd = new System.Data.SqlClient.SqlCommand(args.SQLServerCommandText, (System.Data.SqlClient.SqlConnection)conn);

            }
            else if (args.DatabaseEngine == EnumDatabaseEngine.MySql)
            {
                conn = new MySqlConnector.MySqlConnection(args.ConnectionString);
                comd = new MySqlConnector.MySqlCommand(args.MySqlCommandText, (MySqlConnector.MySqlConnection)conn);
            }

            if (conn == null)
            {
                throw new Exception("无法创建正确的数据库连接，请检查所指定的数据库引擎。");
            }

            object result = null;
            try
            {
                conn.Open();
                result = comd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether Open or ExecuteScalar threw, so a failed query still releases the
                // command and connection; the exception reaches the caller after this.
                comd.Dispose();
                conn.Close();
                conn.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Same engine dispatch and cleanup as ExecuteScalar, but binds every entry of
        /// SqlParameterList to the command first and discards any result.
        /// </summary>
        public static void ExecuteNonQuery(SqlCommandArgs args)
        {
            System.Data.Common.DbConnection conn = null;
            System.Data.Common.DbCommand comd = null;

            if (args.DatabaseEngine == EnumDatabaseEngine.SQLServer)
            {
                conn = new System.Data.SqlClient.SqlConnection(args.ConnectionString);
                comd = new System.Data.SqlClient.SqlCommand(args.SQLServerCommandText, (System.Data.SqlClient.SqlConnection)conn);

                if (args.SqlParameterList != null && args.SqlParameterList.Count > 0)
                {
                    foreach (SqlParameterArgs item in args.SqlParameterList)
                    {
                        // Parameter names are stored bare; '@' is added here to match placeholders
                        // such as @version in SQLServerCommandText.
                        comd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@" + item.Name, item.Value));
                    }
                }

            }
            else if (args.DatabaseEngine == EnumDatabaseEngine.MySql)
            {
                conn = new MySqlConnector.MySqlConnection(args.ConnectionString);
                comd = new MySqlConnector.MySqlCommand(args.MySqlCommandText, (MySqlConnector.MySqlConnection)conn);

                if (args.SqlParameterList != null && args.SqlParameterList.Count > 0)
                {
                    foreach (SqlParameterArgs item in args.SqlParameterList)
                    {
                        // MySQL placeholders use '?', so the name 'url' binds to ?url in
                        // MySqlCommandText.
                        comd.Parameters.Add(new MySqlConnector.MySqlParameter("?" + item.Name, item.Value));
                    }
                }
            }

            if (conn == null)
            {
                throw new Exception("无法创建正确的数据库连接，请检查所指定的数据库引擎。");
            }

            try
            {
                conn.Open();
                comd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                comd.Dispose();
                conn.Close();
                conn.Dispose();
            }

        }

        /// <summary>
        /// Builds the model from five separate scalar queries, each on its own connection: version
        /// and URL for Type 1 (shell) and Type 2 (auto-update), and only the version for Type 3
        /// (resource).
        /// </summary>
        public static VersionModel GetVersionModel(EnumDatabaseEngine databaseEngine, string connectionString)
        {
            return new VersionModel()
            {
                ShellVersion = GetVersion(databaseEngine, connectionString, 1),
                ShellUrl = GetVersionPath(databaseEngine, connectionString, 1),
                AutoUpdateVersion = GetVersion(databaseEngine, connectionString, 2),
                AutoUpdateUrl = GetVersionPath(databaseEngine, connectionString, 2),
                ResourceVersion = GetVersion(databaseEngine, connectionString, 3)
            };
        }

        /// <summary>
        /// Returns the Version of a row with the given Type, or an empty string when no row
        /// matches; a NULL column comes back as DBNull, whose ToString is also empty.
        /// </summary>
        private static string GetVersion(EnumDatabaseEngine databaseEngine, string connectionString, int type)
        {
            object result = ExecuteScalar(new SqlCommandArgs
            {
                DatabaseEngine = databaseEngine,
                ConnectionString = connectionString,
                SQLServerCommandText = "SELECT TOP(1) [Version] FROM [PublishedClientVersion] WHERE [Type] = " + type.ToString(),
                MySqlCommandText = "SELECT `Version` FROM `PublishedClientVersion` WHERE `Type` = " + type.ToString() + " limit 0,1"
            });

            string version = string.Empty;
            if (result != null)
            {
                version = result.ToString();
            }

            return version;
        }

        /// <summary>
        /// Mirrors GetVersion but reads the Url column of the row with the given Type.
        /// </summary>
        private static string GetVersionPath(EnumDatabaseEngine databaseEngine, string connectionString, int type)
        {
            object result = ExecuteScalar(new SqlCommandArgs
            {
                DatabaseEngine = databaseEngine,
                ConnectionString = connectionString,
                SQLServerCommandText = "SELECT TOP(1) [Url] FROM [PublishedClientVersion] WHERE [Type] = " + type.ToString(),
                MySqlCommandText = "SELECT `Url` FROM `PublishedClientVersion` WHERE `Type` = " + type.ToString() + " limit 0,1"
            });

            string url = string.Empty;
            if (result != null)
            {
                url = result.ToString();
            }

            return url;
        }

        /// <summary>
        /// Replaces the whole PublishedClientVersion table with three rows built from the model: it
        /// first deletes every existing row, then inserts Type 1, 2 and 3 in that order, all in one
        /// transaction.
        /// </summary>
        public static void UpdateVersion(EnumDatabaseEngine databaseEngine, string connectionString, VersionModel model)
        {
            // The delete and the three inserts commit together, so a failed insert leaves the old
            // rows in place.
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope())
            {
                ExecuteNonQuery(new SqlCommandArgs
                {
                    DatabaseEngine = databaseEngine,
                    ConnectionString = connectionString,
                    SQLServerCommandText = "DELETE FROM [PublishedClientVersion]",
                    MySqlCommandText = "DELETE FROM `PublishedClientVersion`"
                });

                // One args object is reused for all three inserts, and its list is cleared between
                // them so each insert binds exactly four parameters.
                SqlCommandArgs args = new SqlCommandArgs
                {
                    DatabaseEngine = databaseEngine,
                    ConnectionString = connectionString,
                    SQLServerCommandText = "INSERT INTO [PublishedClientVersion] ([Id],[Type],[Version],[Url]) VALUES (newid(),@type,@version,@url)",
                    MySqlCommandText = "INSERT INTO `PublishedClientVersion` (`Id`,`Type`,`Version`,`Url`) VALUES (?id,?type,?version,?url)"
                };
                // Only the MySQL statement uses ?id; the SQL Server statement generates its Id with
                // newid() and leaves @id unreferenced.
                args.SqlParameterList.Add(new SqlParameterArgs("id", Guid.NewGuid().ToString()));
                args.SqlParameterList.Add(new SqlParameterArgs("type", 1));
                args.SqlParameterList.Add(new SqlParameterArgs("version", model.ShellVersion));
                args.SqlParameterList.Add(new SqlParameterArgs("url", model.ShellUrl));

                ExecuteNonQuery(args);

                // ExecuteNonQuery adds every listed parameter, so without this clear the second insert
                // would carry two parameters named version.
                args.SqlParameterList.Clear();
                args.SqlParameterList.Add(new SqlParameterArgs("id", Guid.NewGuid().ToString()));
                args.SqlParameterList.Add(new SqlParameterArgs("type", 2));
                args.SqlParameterList.Add(new SqlParameterArgs("version", model.AutoUpdateVersion));
                args.SqlParameterList.Add(new SqlParameterArgs("url", model.AutoUpdateUrl));

                ExecuteNonQuery(args);

                args.SqlParameterList.Clear();
                args.SqlParameterList.Add(new SqlParameterArgs("id", Guid.NewGuid().ToString()));
                args.SqlParameterList.Add(new SqlParameterArgs("type", 3));
                args.SqlParameterList.Add(new SqlParameterArgs("version", model.ResourceVersion));
                // The resource row stores an empty Url, and GetVersionModel never reads a URL for Type
                // 3.
                args.SqlParameterList.Add(new SqlParameterArgs("url", string.Empty));

                ExecuteNonQuery(args);

                scope.Complete();
            }
        }
    }
}
