/*
 * Pushes one SettingsModel into the configuration files of several deployed parts, and saves or
 * loads that model as a JSON file. Every outcome is reported as a WriteResult instead of an
 * exception. WriteToServer edits appsettings.json through Json.NET's object tree. WriteToResource,
 * WriteToManagement and WriteToAdmin first check that their target files exist, then hand each
 * file to RewriteJsFile, which replaces recognised assignment lines by regex. The public methods
 * share only the static regex fields, so callers may run them alone or in any order, and each one
 * stops at the first failure it meets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerSettingsTool
{
    /// <summary>
    /// Stateless helper: every method and field is static, and the only shared data are the
    /// regexes.
    /// </summary>
    class SettingsTool
    {
        /// <summary>
        /// 写入到主程序
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static WriteResult WriteToServer(SettingsModel args)
        {
            // The path and file checks run before any I/O, so a bad directory yields a message
            // without touching the disk. The file is read fully and closed before it is parsed,
            // and any return before the writer is created leaves appsettings.json as it was.
            if (string.IsNullOrEmpty(args.ServerPath))
            {
                return new WriteResult("没有指定主程序目录。");
            }
            if (!Directory.Exists(args.ServerPath))
            {
                return new WriteResult("指定的主程序目录不存在。");
            }
            string file = Path.Combine(args.ServerPath, "appsettings.json");
            if (!File.Exists(file))
            {
                return new WriteResult("指定的主程序目录中没有找到 appsettings.json 文件。");
            }

            StreamReader sr = null;
            StreamWriter sw = null;

            try
            {
                sr = new StreamReader(file);
                string content = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                sr = null;

                // JObject.Parse throws on malformed JSON, and the catch below turns that into a
                // failed result carrying the parser's message.
                JObject json = JObject.Parse(content);

                if (json["Version"] == null)
                {
                    return new WriteResult("无法读取配置文件中的版本信息，请检查配置文件是否损坏。");
                }
                // The version is read through ToString, so both the number 3 and the string "3"
                // parse to 3, while a value such as 3.5 fails TryParse and gets the damaged-file
                // message.
                int version = 0;
                if (!int.TryParse(json["Version"].ToString(), out version))
                {
                    return new WriteResult("无法读取配置文件中的版本信息，请检查配置文件是否损坏。");
                }
                // Only version 3 passes. For example, version 2 gets the too-low message and 4
                // gets the too-high one, each with the number appended after a CRLF.
                if (version < 3)
                {
                    return new WriteResult("配置文件版本较低，请使用对应版本的配置工具写入或参考在线文档手工配置。也可升级您的客服系统。\r\n配置文件版本：" + version);
                }
                else if (version > 3)
                {
                    return new WriteResult("配置文件版本较高，请使用对应版本的配置工具写入或参考在线文档手工配置。\r\n配置文件版本：" + version);
                }

                // An engine other than the two named values returns here, before anything is
                // written, so the file keeps its old settings.
                if (args.DatabaseEngine == EnumDatabaseEngine.MySql)
                {
                    json["DatabaseEngine"] = "mysql";
                }
                else if (args.DatabaseEngine == EnumDatabaseEngine.SQLServer)
                {
                    json["DatabaseEngine"] = "sqlserver";
                }
                else
                {
                    return new WriteResult("数据库引擎错误。");
                }
                // The chained indexers expect every parent section to exist already. Setting a
                // missing leaf key adds it, but a missing parent section makes the next lookup
                // throw, which the catch reports.
                json["ConnectionStrings"]["DefaultConnection"] = args.DbConnection;

                json["AppSettings"]["Environment"]["TcpIpAddress"] = args.TcpIpAddress;
                json["AppSettings"]["Environment"]["TcpPort"] = args.TcpPort;
                json["AppSettings"]["Environment"]["ResourceAddress"] = args.ResourceAddress;
                json["AppSettings"]["Environment"]["HostAddress"] = args.ApiAddress;

                // Any other translation engine writes an empty engine string, but the key fields
                // for both providers below are still written.
                switch (args.TranslationEngine)
                {
                    case EnumTranslationEngine.Baidu:
                        json["AppSettings"]["Translation"]["Engine"] = "baidu";
                        break;
                    case EnumTranslationEngine.Youdao:
                        json["AppSettings"]["Translation"]["Engine"] = "youdao";
                        break;
                    default:
                        json["AppSettings"]["Translation"]["Engine"] = "";
                        break;
                }

                json["AppSettings"]["Translation"]["Baidu"]["AppId"] = args.Translation_Baidu_AppId;
                json["AppSettings"]["Translation"]["Baidu"]["AppSecret"] = args.Translation_Baidu_AppSecret;
                json["AppSettings"]["Translation"]["Youdao"]["AppKey"] = args.Translation_Youdao_AppKey;
                json["AppSettings"]["Translation"]["Youdao"]["AppSecret"] = args.Translation_Youdao_AppSecret;

                // 文件储存设置
                if (args.FileStore == EnumFileStore.Alioss)
                {
                    json["AppSettings"]["FileStore"]["Store"] = "alioss";
                }
                else
                {
                    // Every value other than Alioss maps to "static".
                    json["AppSettings"]["FileStore"]["Store"] = "static";
                }
                // The AliOSS fields are written whichever store is chosen, so they stay in the
                // file after switching to static.
                json["AppSettings"]["FileStore"]["AliOSS"]["AccessKeyId"] = args.FileStore_AliOSS_AccessKeyId;
                json["AppSettings"]["FileStore"]["AliOSS"]["AccessKeySecret"] = args.FileStore_AliOSS_AccessKeySecret;
                json["AppSettings"]["FileStore"]["AliOSS"]["BucketName"] = args.FileStore_AliOSS_BucketName;
                json["AppSettings"]["FileStore"]["AliOSS"]["EndPoint"] = args.FileStore_AliOSS_EndPoint;
                json["AppSettings"]["FileStore"]["AliOSS"]["PublicAddress"] = args.FileStore_AliOSS_PublicAddress;

                // A StreamWriter on an existing path overwrites that file. JObject.ToString emits
                // indented JSON, so the file's original spacing is not kept.
                sw = new StreamWriter(file);
                sw.Write(json.ToString());
                sw.Flush();
                sw.Close();
                sw.Dispose();
                // Nulling the writer after closing it tells the finally block that nothing is left
                // to release; every stream in this class follows the same pattern.
                sw = null;
            }
            catch (Exception ex)
            {
                // Any exception, whether from parsing, a missing section or file access, becomes a
                // failed result carrying only the exception message.
                return new WriteResult(ex.Message);
            }
            finally
            {
                // This also runs after the early returns inside try. By then the reader is already
                // null, so only a stream left open by an exception is closed here.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }

            return new WriteResult();
        }

        /// <summary>
        /// 写入到资源站
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static WriteResult WriteToResource(SettingsModel args)
        {
            // Both target files are checked before either is rewritten, so a missing
            // WebChat\Config.js stops the method before embedded.js is touched.
            if (string.IsNullOrEmpty(args.ResourcePath))
            {
                return new WriteResult("没有指定资源站点目录。");
            }
            if (!Directory.Exists(args.ResourcePath))
            {
                return new WriteResult("指定的资源站点目录不存在。");
            }
            string file1 = Path.Combine(args.ResourcePath, "embedded.js");
            if (!File.Exists(file1))
            {
                return new WriteResult("指定的目录中没有找到 embedded.js 文件。");
            }
            string file2 = Path.Combine(args.ResourcePath, "WebChat\\Config.js");
            if (!File.Exists(file2))
            {
                return new WriteResult("指定的目录中没有找到 WebChat\\Config.js 文件。");
            }

            // The files are rewritten in order. If the second rewrite fails, the first file keeps
            // its new content and the failed result is returned as is.
            WriteResult result = RewriteJsFile(file1, args);
            if (!result.Successful)
            {
                return result;
            }
            result = RewriteJsFile(file2, args);
            if (!result.Successful)
            {
                return result;
            }

            return new WriteResult();
        }

        /// <summary>
        /// 写入到管理后台
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static WriteResult WriteToManagement(SettingsModel args)
        {
            // Same flow as WriteToAdmin: validate the directory, require config.js directly inside
            // it, then rewrite that file with RewriteJsFile.
            if (string.IsNullOrEmpty(args.ManagementPath))
            {
                return new WriteResult("没有指定资源站点目录。");
            }
            if (!Directory.Exists(args.ManagementPath))
            {
                return new WriteResult("指定的资源站点目录不存在。");
            }
            string file = Path.Combine(args.ManagementPath, "config.js");
            if (!File.Exists(file))
            {
                return new WriteResult("指定的目录中没有找到 config.js 文件。");
            }

            WriteResult result = RewriteJsFile(file, args);
            if (!result.Successful)
            {
                return result;
            }
            
            return new WriteResult();
        }
        /// <summary>
        /// 写入到坐席端
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static WriteResult WriteToAdmin(SettingsModel args)
        {
            // Validates AdminPath and requires config.js inside it before passing that single file
            // to RewriteJsFile. A failed result is returned unchanged, while success is returned
            // as a fresh WriteResult.
            if (string.IsNullOrEmpty(args.AdminPath))
            {
                return new WriteResult("没有指定资源站点目录。");
            }
            if (!Directory.Exists(args.AdminPath))
            {
                return new WriteResult("指定的资源站点目录不存在。");
            }
            string file = Path.Combine(args.AdminPath, "config.js");
            if (!File.Exists(file))
            {
                return new WriteResult("指定的目录中没有找到 config.js 文件。");
            }

            WriteResult result = RewriteJsFile(file, args);
            if (!result.Successful)
            {
                return result;
            }

            return new WriteResult();
        }
        /// <summary>
        /// Each pattern uses a lookbehind and a lookahead, so it matches only when the exact
        /// prefix, spacing included, and the closing quote sit on the same line. A line written
        /// with other spacing is left untouched.
        /// </summary>
        static Regex _remoteHostUriRegex = new Regex(@"(?<=var __apiUrl = "").*(?="";)");
        static Regex _remoteHostUri_ResourceRegex = new Regex(@"(?<=var __resourceUrl = "").*(?="";)");
        /// <summary>
        /// The value here is unquoted, and the greedy .* takes everything between "= " and the last
        /// semicolon on the line.
        /// </summary>
        static Regex _maxUploadFileSizeRegex = new Regex(@"(?<=var __maxUploadFileSize = ).*(?=;)");
        static Regex _hostUrlRegex = new Regex(@"(?<=HostUrl:"").*(?="",)");
        /// <summary>
        /// The variants without a trailing comma cover the last property of an object literal. They
        /// also match lines that do have a comma, so RewriteJsFile must test the comma variants
        /// first.
        /// </summary>
        static Regex _hostUrlRegex2 = new Regex(@"(?<=HostUrl:"").*(?="")");
        static Regex _apiUrlRegex = new Regex(@"(?<=ApiUrl:"").*(?="",)");
        static Regex _apiUrlRegex2 = new Regex(@"(?<=ApiUrl:"").*(?="")");
        static Regex _resourceUrlRegex = new Regex(@"(?<=ResourceUrl:"").*(?="",)");
        static Regex _resourceUrlRegex2 = new Regex(@"(?<=ResourceUrl:"").*(?="")");

        /// <summary>
        /// Reads every line into memory and closes the file before reopening it for writing,
        /// because the StreamWriter empties the file when it opens. A read failure therefore
        /// returns with the file unchanged. Each line is tested against the patterns in a fixed
        /// order, and only the first match is applied.
        /// </summary>
        private static WriteResult RewriteJsFile(string path, SettingsModel args)
        {
            List<string> lines = new List<string>();

            FileStream fs = null;
            StreamReader sr = null;

            try
            {
                // ReadLine strips line endings, so every line, replaced or not, gets the writer's
                // newline when it is written back.
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);
                string line = sr.ReadLine();
                while (line != null)
                {
                    lines.Add(line);
                    line = sr.ReadLine();
                }
                sr.Close();
                sr.Dispose();
                sr = null;
                fs.Close();
                fs.Dispose();
                fs = null;
            }
            catch (Exception ex)
            {
                return new WriteResult(ex.Message);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            StreamWriter sw = null;

            try
            {
                // Creating the writer empties the file, and from here the content is rebuilt
                // entirely from the buffered lines. Because every line goes through WriteLine, the
                // output always ends in a newline.
                sw = new StreamWriter(path);

                foreach (string line in lines)
                {
                    // A matched line is replaced whole by the formatted text, so its indentation
                    // and anything else on that line are dropped. For example, an indented line
                    // `var __apiUrl = "old";` followed by a trailing comment becomes `var __apiUrl
                    // = "<ApiAddress>";` at column zero.
                    if (_remoteHostUriRegex.Match(line).Success)
                    {
                        string str = string.Format("var __apiUrl = \"{0}\";", args.ApiAddress);
                        sw.WriteLine(str);
                    }
                    else if (_remoteHostUri_ResourceRegex.Match(line).Success)
                    {
                        string str = string.Format("var __resourceUrl = \"{0}\";", args.ResourceAddress);
                        sw.WriteLine(str);
                    }
                    else if (_maxUploadFileSizeRegex.Match(line).Success)
                    {
                        // The size is inserted without quotes, so it appears as a bare JavaScript
                        // value in whatever text CustomerUploadFileMaxSize formats to.
                        string str = string.Format("var __maxUploadFileSize = {0};", args.CustomerUploadFileMaxSize);
                        sw.WriteLine(str);
                    }
                    else if (_hostUrlRegex.Match(line).Success)
                    {
                        // This is tested before the comma-less pattern, so a line such as
                        // `HostUrl:"x",` keeps its comma. HostUrl takes ApiAddress, as __apiUrl
                        // and ApiUrl do.
                        string str = string.Format("HostUrl:\"{0}\",", args.ApiAddress);
                        sw.WriteLine(str);
                    }
                    else if (_hostUrlRegex2.Match(line).Success)
                    {
                        string str = string.Format("HostUrl:\"{0}\"", args.ApiAddress);
                        sw.WriteLine(str);
                    }
                    else if (_apiUrlRegex.Match(line).Success)
                    {
                        string str = string.Format("ApiUrl:\"{0}\",", args.ApiAddress);
                        sw.WriteLine(str);
                    }
                    else if (_apiUrlRegex2.Match(line).Success)
                    {
                        string str = string.Format("ApiUrl:\"{0}\"", args.ApiAddress);
                        sw.WriteLine(str);
                    }
                    else if (_resourceUrlRegex.Match(line).Success)
                    {
                        string str = string.Format("ResourceUrl:\"{0}\",", args.ResourceAddress);
                        sw.WriteLine(str);
                    }
                    else if (_resourceUrlRegex2.Match(line).Success)
                    {
                        string str = string.Format("ResourceUrl:\"{0}\"", args.ResourceAddress);
                        sw.WriteLine(str);
                    }
                    else
                    {
                        // Lines that match none of the patterns are copied through unchanged.
                        sw.WriteLine(line);
                    }
                }

                sw.Flush();

                sw.Close();
                sw.Dispose();
                sw = null;
            }
            catch (Exception ex)
            {
                return new WriteResult(ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
            return new WriteResult();
        }

        /// <summary>
        /// Serializes the whole model with Json.NET's default settings, creating the file or
        /// overwriting it. LoadFromFile reads this format back.
        /// </summary>
        public static WriteResult SaveToFile(string file, SettingsModel args)
        {
            StreamWriter sw = null;

            try
            {
                sw = new StreamWriter(file);
                sw.Write(JsonConvert.SerializeObject(args));
                sw.Flush();
                sw.Close();
                sw.Dispose();
                sw = null;
            }
            catch (Exception ex)
            {
                return new WriteResult(ex.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }

            return new WriteResult();
        }

        /// <summary>
        /// args is replaced only when deserialization returns. If reading or parsing throws, the
        /// caller's model is left as it was; if the deserializer yields null, args becomes null.
        /// </summary>
        public static WriteResult LoadFromFile(string file, ref SettingsModel args)
        {
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(file);
                string content = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                sr = null;
                args = JsonConvert.DeserializeObject<SettingsModel>(content);
            }
            catch (Exception ex)
            {
                return new WriteResult(ex.Message);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
            }

            return new WriteResult();
        }
    }

    /// <summary>
    /// The parameterless constructor marks success and leaves Message null. The string constructor
    /// marks failure and stores the reason.
    /// </summary>
    class WriteResult
    {
        public bool Successful { get; set; }
        public string Message { get; set; }
        public WriteResult()
        {
            this.Successful = true;
        }
        public WriteResult(string message)
        {
            this.Successful = false;
            this.Message = message;
        }
    }
}
