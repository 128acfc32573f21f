/*
 * SettingsTool writes a SettingsModel, filled as the window fills it, into a temp copy of the sample
 * product folders in stubs/, and saves and loads it as a file.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ServerSettingsTool.Tests
{
    public class SettingsToolTests : IDisposable
    {
        /// <summary>
        /// A random folder name gives each test instance its own copy of the stubs.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly SettingsModel _model;

        public SettingsToolTests()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cutting the stubs prefix keeps the relative path with its leading separator. For
                // example, stubs/Server/appsettings.json becomes _root plus
                // /Server/appsettings.json.
                string target = _root + file.Substring(source.Length);
                // Creates nested folders such as Resource/WebChat before the copy.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            // Every string field gets a distinct value, so each assertion shows which model field
            // landed in which setting.
            _model = new SettingsModel
            {
                ServerPath = Path.Combine(_root, "Server"),
                ResourcePath = Path.Combine(_root, "Resource"),
                ManagementPath = Path.Combine(_root, "Management"),
                AdminPath = Path.Combine(_root, "Admin"),
                ApiAddress = "https://api.example.test",
                ResourceAddress = "https://res.example.test",
                TcpIpAddress = "chat.example.test",
                TcpPort = "9600",
                DatabaseEngine = EnumDatabaseEngine.MySql,
                DbConnection = "Server=db.example.test;Database=chat",
                CustomerUploadFileMaxSize = "20",
                TranslationEngine = EnumTranslationEngine.Baidu,
                Translation_Baidu_AppId = "baidu-id",
                Translation_Baidu_AppSecret = "baidu-secret",
                Translation_Youdao_AppKey = "youdao-key",
                Translation_Youdao_AppSecret = "youdao-secret",
                FileStore = EnumFileStore.Alioss,
                FileStore_AliOSS_AccessKeyId = "oss-id",
                FileStore_AliOSS_AccessKeySecret = "oss-secret",
                FileStore_AliOSS_BucketName = "bucket",
                FileStore_AliOSS_EndPoint = "oss-internal.example.test",
                FileStore_AliOSS_PublicAddress = "https://oss.example.test"
            };
        }

        public void Dispose()
        {
            // Recursive delete removes the whole copied tree, including files a test wrote.
            Directory.Delete(_root, true);
        }

        private JObject ReadAppSettings()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(_root, "Server", "appsettings.json")));
        }

        [Fact]
        public void WriteToServer_WritesEverySettingIntoAppSettings()
        {
            Assert.True(SettingsTool.WriteToServer(_model).Successful);

            JObject json = ReadAppSettings();
            // The stub's Version is kept as 3; any other value is refused (see
            // WriteToServer_RefusesAVersionOtherThan3).
            Assert.Equal(3, (int)json["Version"]);
            Assert.Equal("mysql", (string)json["DatabaseEngine"]);
            Assert.Equal("Server=db.example.test;Database=chat", (string)json["ConnectionStrings"]["DefaultConnection"]);
            JToken environment = json["AppSettings"]["Environment"];
            Assert.Equal("chat.example.test", (string)environment["TcpIpAddress"]);
            Assert.Equal("9600", (string)environment["TcpPort"]);
            Assert.Equal("https://res.example.test", (string)environment["ResourceAddress"]);
            // ApiAddress is written under the key HostAddress, not under a key of its own name.
            Assert.Equal("https://api.example.test", (string)environment["HostAddress"]);
            JToken translation = json["AppSettings"]["Translation"];
            Assert.Equal("baidu", (string)translation["Engine"]);
            Assert.Equal("baidu-id", (string)translation["Baidu"]["AppId"]);
            Assert.Equal("baidu-secret", (string)translation["Baidu"]["AppSecret"]);
            Assert.Equal("youdao-key", (string)translation["Youdao"]["AppKey"]);
            Assert.Equal("youdao-secret", (string)translation["Youdao"]["AppSecret"]);
            JToken fileStore = json["AppSettings"]["FileStore"];
            Assert.Equal("alioss", (string)fileStore["Store"]);
            Assert.Equal("oss-id", (string)fileStore["AliOSS"]["AccessKeyId"]);
            Assert.Equal("oss-secret", (string)fileStore["AliOSS"]["AccessKeySecret"]);
            Assert.Equal("bucket", (string)fileStore["AliOSS"]["BucketName"]);
            Assert.Equal("oss-internal.example.test", (string)fileStore["AliOSS"]["EndPoint"]);
            Assert.Equal("https://oss.example.test", (string)fileStore["AliOSS"]["PublicAddress"]);
        }

        [Theory]
        [InlineData(EnumDatabaseEngine.SQLServer, EnumTranslationEngine.Youdao, EnumFileStore.Static, "sqlserver", "youdao", "static")]
        [InlineData(EnumDatabaseEngine.MySql, EnumTranslationEngine.No, EnumFileStore.Alioss, "mysql", "", "alioss")]
        public void WriteToServer_NamesTheChosenEnginesAndStore(EnumDatabaseEngine databaseEngine, EnumTranslationEngine translationEngine, EnumFileStore fileStore,
            string databaseName, string translationName, string storeName)
        {
            _model.DatabaseEngine = databaseEngine;
            _model.TranslationEngine = translationEngine;
            _model.FileStore = fileStore;

            Assert.True(SettingsTool.WriteToServer(_model).Successful);

            JObject json = ReadAppSettings();
            Assert.Equal(databaseName, (string)json["DatabaseEngine"]);
            Assert.Equal(translationName, (string)json["AppSettings"]["Translation"]["Engine"]);
            Assert.Equal(storeName, (string)json["AppSettings"]["FileStore"]["Store"]);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void WriteToServer_RefusesAVersionOtherThan3(int version)
        {
            string file = Path.Combine(_root, "Server", "appsettings.json");
            // The replace matches the stub's exact text, with one space after the colon. If the
            // stub's formatting changed, nothing would be replaced and the test would run against
            // version 3.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"Version\": 3", "\"Version\": " + version));
            string before = File.ReadAllText(file);

            WriteResult result = SettingsTool.WriteToServer(_model);

            Assert.False(result.Successful);
            // The message ends with the version found in the file, so 2 gives "配置文件版本：2".
            Assert.EndsWith("配置文件版本：" + version, result.Message);
            // A refused version leaves the file byte for byte as it was.
            Assert.Equal(before, File.ReadAllText(file));
        }

        [Fact]
        public void WriteToServer_RefusesAFolderWithoutAppSettings()
        {
            File.Delete(Path.Combine(_root, "Server", "appsettings.json"));

            WriteResult result = SettingsTool.WriteToServer(_model);

            Assert.False(result.Successful);
            // The message names the missing file.
            Assert.Contains("appsettings.json", result.Message);
        }

        [Fact]
        public void WriteToResource_RewritesEmbeddedAndWebChatConfig()
        {
            string embedded = Path.Combine(_root, "Resource", "embedded.js");
            string webChat = Path.Combine(_root, "Resource", "WebChat", "Config.js");
            string[] embeddedBefore = File.ReadAllLines(embedded);
            string[] webChatBefore = File.ReadAllLines(webChat);

            Assert.True(SettingsTool.WriteToResource(_model).Successful);

            // Only the first line survives. The three variables follow from the model, and the
            // upload size "20" is written unquoted, as a number.
            Assert.Equal(new[]
            {
                embeddedBefore[0],
                "var __apiUrl = \"https://api.example.test\";",
                "var __resourceUrl = \"https://res.example.test\";",
                "var __maxUploadFileSize = 20;"
            }, File.ReadAllLines(embedded));
            // The first line is kept and the Config object is rewritten with the API and resource
            // addresses.
            Assert.Equal(new[]
            {
                webChatBefore[0],
                "var Config = {",
                "HostUrl:\"https://api.example.test\",",
                "ResourceUrl:\"https://res.example.test\"",
                "};"
            }, File.ReadAllLines(webChat));
        }

        [Fact]
        public void WriteToResource_RefusesAFolderWithoutWebChatConfigAndLeavesEmbedded()
        {
            string embedded = Path.Combine(_root, "Resource", "embedded.js");
            string before = File.ReadAllText(embedded);
            File.Delete(Path.Combine(_root, "Resource", "WebChat", "Config.js"));

            WriteResult result = SettingsTool.WriteToResource(_model);

            Assert.False(result.Successful);
            // The message names the file with a backslash separator, whatever the platform.
            Assert.Contains("WebChat\\Config.js", result.Message);
            // embedded.js is untouched, so the missing WebChat file is detected before any write
            // to the folder.
            Assert.Equal(before, File.ReadAllText(embedded));
        }

        [Fact]
        public void WriteToManagement_RewritesConfigAndLeavesOtherLines()
        {
            string file = Path.Combine(_root, "Management", "config.js");
            string[] before = File.ReadAllLines(file);

            Assert.True(SettingsTool.WriteToManagement(_model).Successful);

            // ApiAddress is written twice, as ApiUrl and HostUrl, with ResourceUrl between them.
            Assert.Equal(new[]
            {
                before[0],
                "var Config = {",
                "ApiUrl:\"https://api.example.test\",",
                "ResourceUrl:\"https://res.example.test\",",
                "HostUrl:\"https://api.example.test\"",
                "};"
            }, File.ReadAllLines(file));
        }

        [Fact]
        public void WriteToAdmin_RewritesConfig()
        {
            string file = Path.Combine(_root, "Admin", "config.js");
            string[] before = File.ReadAllLines(file);

            Assert.True(SettingsTool.WriteToAdmin(_model).Successful);

            // Admin gets only two keys, with ResourceUrl first.
            Assert.Equal(new[]
            {
                before[0],
                "var Config = {",
                "ResourceUrl:\"https://res.example.test\",",
                "ApiUrl:\"https://api.example.test\"",
                "};"
            }, File.ReadAllLines(file));
        }

        [Fact]
        public void SaveToFile_ThenLoadFromFile_GivesTheSameSettings()
        {
            string file = Path.Combine(_root, "settings.txt");
            SettingsModel loaded = null;

            Assert.True(SettingsTool.SaveToFile(file, _model).Successful);
            // `loaded` is passed by ref and starts null, so LoadFromFile has to fill it.
            Assert.True(SettingsTool.LoadFromFile(file, ref loaded).Successful);

            // Checked on its own so an enum mismatch is reported plainly before the whole-model
            // comparison.
            Assert.Equal(EnumDatabaseEngine.MySql, loaded.DatabaseEngine);
            // Comparing the serialized forms checks every property of the round trip at once.
            Assert.Equal(JsonConvert.SerializeObject(_model), JsonConvert.SerializeObject(loaded));
        }

        [Fact]
        public void LoadFromFile_OfAMissingFileFailsAndLeavesTheModel()
        {
            SettingsModel loaded = null;

            WriteResult result = SettingsTool.LoadFromFile(Path.Combine(_root, "missing.txt"), ref loaded);

            Assert.False(result.Successful);
            // On failure the ref argument is left as it was, null here.
            Assert.Null(loaded);
        }
    }
}
