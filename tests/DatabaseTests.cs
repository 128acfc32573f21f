/*
 * Database's migration name and published version reads and writes with EnumDatabaseEngine.MySql,
 * against the throwaway MariaDB that tests/run.sh starts and names in SERVERSETTINGSTOOL_MYSQL; each
 * test starts from empty tables.
 */
using System;
using Xunit;

namespace ServerSettingsTool.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Null when the variable is unset, which the constructor turns into a readable failure
        /// instead of a connector error.
        /// </summary>
        private readonly string _connectionString = Environment.GetEnvironmentVariable("SERVERSETTINGSTOOL_MYSQL");

        public DatabaseTests()
        {
            // xUnit builds a new instance for every test, so this check and the two deletes run
            // before each test, not once per class.
            Assert.False(string.IsNullOrEmpty(_connectionString), "SERVERSETTINGSTOOL_MYSQL is not set: run the tests through tests/run.sh.");
            // Only rows are cleared here, so anything else created in the database, such as the
            // trigger in UpdateVersion_KeepsTheOldRowsWhenAnInsertFails, has to be removed by the
            // test that made it.
            Execute("DELETE FROM `__EFMigrationsHistory`");
            Execute("DELETE FROM `PublishedClientVersion`");
        }

        /// <summary>
        /// With no parameters passed, `params` gives an empty array and AddRange adds nothing.
        /// </summary>
        private void Execute(string mySqlCommandText, params SqlParameterArgs[] parameters)
        {
            SqlCommandArgs args = new SqlCommandArgs
            {
                DatabaseEngine = EnumDatabaseEngine.MySql,
                ConnectionString = _connectionString,
                MySqlCommandText = mySqlCommandText
            };
            args.SqlParameterList.AddRange(parameters);
            Database.ExecuteNonQuery(args);
        }

        private void AddMigration(string migrationId)
        {
            // Parameter names are passed without the `?` that marks them in the MySQL text.
            Execute("INSERT INTO `__EFMigrationsHistory` (`MigrationId`,`ProductVersion`) VALUES (?id,?product)",
                new SqlParameterArgs("id", migrationId), new SqlParameterArgs("product", "6.0.0"));
        }

        private void AddOldShellRow()
        {
            // Type 1 is the row that GetVersionModel reads back as ShellVersion and ShellUrl, as
            // the assertions at the end of UpdateVersion_KeepsTheOldRowsWhenAnInsertFails show.
            Execute("INSERT INTO `PublishedClientVersion` (`Id`,`Type`,`Version`,`Url`) VALUES (?id,?type,?version,?url)",
                new SqlParameterArgs("id", Guid.NewGuid().ToString()), new SqlParameterArgs("type", 1),
                new SqlParameterArgs("version", "0.9"), new SqlParameterArgs("url", "https://old.example.test/shell.zip"));
        }

        [Fact]
        public void GetMigrationId_GivesAllAfterTheFirstUnderscoreOfTheNewest()
        {
            AddMigration("20230101000000_Initial");
            AddMigration("20230601000000_Add_Published_Versions");

            // The newest ID is the second one, and only its first underscore is a cut point, so
            // "Add_Published_Versions" keeps its own underscores.
            Assert.Equal("Add_Published_Versions", Database.GetMigrationId(EnumDatabaseEngine.MySql, _connectionString));
        }

        [Fact]
        public void GetMigrationId_OfAnEmptyHistoryIsEmpty()
        {
            // An empty history is expected to give an empty string, not null.
            Assert.Equal(string.Empty, Database.GetMigrationId(EnumDatabaseEngine.MySql, _connectionString));
        }

        [Fact]
        public void UpdateVersion_ThenGetVersionModel_GivesBackTheFiveValuesInThreeRows()
        {
            // The old shell row is in place first, so the count of 3 at the end shows it was
            // replaced rather than kept beside the new rows.
            AddOldShellRow();
            VersionModel model = new VersionModel
            {
                ShellVersion = "1.2.0",
                ShellUrl = "https://dl.example.test/shell.zip",
                AutoUpdateVersion = "3.4.5",
                AutoUpdateUrl = "https://dl.example.test/update.zip",
                ResourceVersion = "20231201"
            };

            Database.UpdateVersion(EnumDatabaseEngine.MySql, _connectionString, model);
            VersionModel read = Database.GetVersionModel(EnumDatabaseEngine.MySql, _connectionString);

            Assert.Equal("1.2.0", read.ShellVersion);
            Assert.Equal("https://dl.example.test/shell.zip", read.ShellUrl);
            Assert.Equal("3.4.5", read.AutoUpdateVersion);
            Assert.Equal("https://dl.example.test/update.zip", read.AutoUpdateUrl);
            Assert.Equal("20231201", read.ResourceVersion);
            // Three rows hold five values: shell version and URL, auto-update version and URL, and
            // the resource version alone. COUNT(*) comes back as a provider numeric type, so
            // Convert.ToInt64 makes the comparison with 3L independent of it.
            Assert.Equal(3L, Convert.ToInt64(Database.ExecuteScalar(new SqlCommandArgs
            {
                DatabaseEngine = EnumDatabaseEngine.MySql,
                ConnectionString = _connectionString,
                MySqlCommandText = "SELECT COUNT(*) FROM `PublishedClientVersion`"
            })));
        }

        [Fact]
        public void UpdateVersion_KeepsTheOldRowsWhenAnInsertFails()
        {
            AddOldShellRow();
            // The trigger lets the Type 1 insert through but refuses Type 2, so UpdateVersion
            // fails partway through its writes.
            Execute("CREATE TRIGGER `RefuseType2` BEFORE INSERT ON `PublishedClientVersion` FOR EACH ROW IF NEW.`Type` = 2 THEN SIGNAL SQLSTATE '45000'; END IF");
            try
            {
                // ThrowsAny also accepts subclasses, which is needed because the connector throws
                // its own DbException type.
                Assert.ThrowsAny<System.Data.Common.DbException>(() => Database.UpdateVersion(EnumDatabaseEngine.MySql, _connectionString,
                    new VersionModel { ShellVersion = "1.2.0", AutoUpdateVersion = "3.4.5", ResourceVersion = "20231201" }));
            }
            finally
            {
                // In finally so the trigger is dropped even when the assertion fails; otherwise it
                // would outlive this test.
                Execute("DROP TRIGGER `RefuseType2`");
            }

            VersionModel read = Database.GetVersionModel(EnumDatabaseEngine.MySql, _connectionString);
            // The old 0.9 row must still be there after the failed update, so the deletion and the
            // insert that got through have to be undone together.
            Assert.Equal("0.9", read.ShellVersion);
            Assert.Equal("https://old.example.test/shell.zip", read.ShellUrl);
        }

        [Fact]
        public void GetMigrationId_ThrowsWhenTheServerCannotBeReached()
        {
            // Port 1 on the loopback address is expected to have no server, and Connect Timeout=3
            // keeps the wait short.
            Assert.ThrowsAny<System.Data.Common.DbException>(() => Database.GetMigrationId(EnumDatabaseEngine.SQLServer,
                "Data Source=127.0.0.1,1;Initial Catalog=tooltest;User ID=tooltest;Password=tooltest;Connect Timeout=3"));
        }
    }
}
