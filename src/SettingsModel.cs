/*
 * Holds every server setting the tool edits, each as a property that stores its value and raises
 * PropertyChanged so WPF bindings refresh. The database engine and connection string are what
 * Database takes to reach SQL Server or MySQL. The remaining properties hold paths, public
 * addresses, the upload limit and the credentials of the translation and file-storage services.
 * The constructor seeds the port, upload limit and database engine; every other value starts as
 * null or as its enum's default.
 */
using System.ComponentModel;

namespace ServerSettingsTool
{
    public class SettingsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The four path properties are plain strings; the model does not check that the folders
        /// exist.
        /// </summary>
        private string _serverPath;
        /// <summary>
        /// 服务端程序路径
        /// </summary>
        public string ServerPath
        {
            get { return _serverPath; }
            set
            {
                // Setters raise PropertyChanged even when the new value equals the old one, so
                // bound controls refresh on every assignment.
                _serverPath = value;
                OnPropertyChanged("ServerPath");
            }
        }

        private string _resourcePath;
        /// <summary>
        /// 资源目录路径
        /// </summary>
        public string ResourcePath
        {
            get { return _resourcePath; }
            set
            {
                _resourcePath = value;
                OnPropertyChanged("ResourcePath");
            }
        }

        private string _managementPath;
        /// <summary>
        /// 管理系统程序路径
        /// </summary>
        public string ManagementPath
        {
            get { return _managementPath; }
            set
            {
                _managementPath = value;
                OnPropertyChanged("ManagementPath");
            }
        }

        private string _adminPath;
        /// <summary>
        /// 后台管理程序路径
        /// </summary>
        public string AdminPath
        {
            get { return _adminPath; }
            set
            {
                _adminPath = value;
                OnPropertyChanged("AdminPath");
            }
        }

        /// <summary>
        /// ApiAddress, ResourceAddress and TcpIpAddress are stored as typed text, and no address
        /// format is enforced here.
        /// </summary>
        private string _apiAddress;
        /// <summary>
        /// 服务端对外公开的接口访问地址（配置为当前服务端IIS站点域名绑定的地址）
        /// </summary>
        public string ApiAddress
        {
            get { return _apiAddress; }
            set
            {
                _apiAddress = value;
                OnPropertyChanged("ApiAddress");
            }
        }

        private string _resourceAddress;
        /// <summary>
        /// 资源目录绑定的地址（不包含文件夹名称）
        /// </summary>
        public string ResourceAddress
        {
            get { return _resourceAddress; }
            set
            {
                _resourceAddress = value;
                OnPropertyChanged("ResourceAddress");
            }
        }

        private string _tcpIpAddress;
        /// <summary>
        /// 消息推送服务端对外公开的Tcp访问地址
        /// </summary>
        public string TcpIpAddress
        {
            get { return _tcpIpAddress; }
            set
            {
                _tcpIpAddress = value;
                OnPropertyChanged("TcpIpAddress");
            }
        }

        /// <summary>
        /// Held as text and set to "9527" by the constructor; the model stores whatever string it
        /// is given without parsing it as a number.
        /// </summary>
        private string _tcpPort;
        /// <summary>
        /// 消息推送服务端对外公开的Tcp访问地址的端口号
        /// </summary>
        public string TcpPort
        {
            get { return _tcpPort; }
            set
            {
                _tcpPort = value;
                OnPropertyChanged("TcpPort");
            }
        }

        /// <summary>
        /// Chooses the branch in Database.ExecuteScalar and ExecuteNonQuery; the constructor sets
        /// SQLServer, and a value other than SQLServer or MySql makes those calls throw.
        /// </summary>
        private EnumDatabaseEngine _databaseEngine;
        /// <summary>
        /// 数据库的引擎类型
        /// </summary>
        public EnumDatabaseEngine DatabaseEngine
        {
            get { return _databaseEngine; }
            set
            {
                _databaseEngine = value;
                OnPropertyChanged("DatabaseEngine");
            }
        }

        /// <summary>
        /// Passed unchanged as the connection string to the provider picked by DatabaseEngine, so
        /// its syntax must suit that engine.
        /// </summary>
        private string _dbConnection;
        /// <summary>
        /// 数据库连接
        /// </summary>
        public string DbConnection
        {
            get { return _dbConnection; }
            set
            {
                _dbConnection = value;
                OnPropertyChanged("DbConnection");
            }
        }

        /// <summary>
        /// The field name differs from the property name; notification uses
        /// CustomerUploadFileMaxSize, which is the name bindings watch.
        /// </summary>
        private string _maxUploadFileSize;
        /// <summary>
        /// 客户端上传文件大小的最大限制，单位MB
        /// </summary>
        public string CustomerUploadFileMaxSize
        {
            get { return _maxUploadFileSize; }
            set
            {
                _maxUploadFileSize = value;
                OnPropertyChanged("CustomerUploadFileMaxSize");
            }
        }

        /// <summary>
        /// Not set by the constructor, so it starts at the enum's default value 0 until a binding
        /// or caller assigns it.
        /// </summary>
        private EnumTranslationEngine _translationEngine;
        /// <summary>
        /// 翻译接口引擎类型
        /// </summary>
        public EnumTranslationEngine TranslationEngine
        {
            get { return _translationEngine; }
            set
            {
                _translationEngine = value;
                OnPropertyChanged("TranslationEngine");
            }
        }

        /// <summary>
        /// The key and secret pairs for each translation service are independent properties; the
        /// model holds all of them at once, whichever TranslationEngine is chosen.
        /// </summary>
        private string _translation_Youdao_AppKey;
        /// <summary>
        /// 有道翻译API提供的应用ID，需手工申请
        /// </summary>
        public string Translation_Youdao_AppKey
        {
            get { return _translation_Youdao_AppKey; }
            set
            {
                _translation_Youdao_AppKey = value;
                OnPropertyChanged("Translation_Youdao_AppKey");
            }
        }

        private string _translation_Youdao_AppSecret;
        /// <summary>
        /// 有道翻译API提供的应用密钥，需手工申请
        /// </summary>
        public string Translation_Youdao_AppSecret
        {
            get { return _translation_Youdao_AppSecret; }
            set
            {
                _translation_Youdao_AppSecret = value;
                OnPropertyChanged("Translation_Youdao_AppSecret");
            }
        }

        private string _translation_Baidu_AppId;
        /// <summary>
        /// 百度翻译API提供的应用ID，需手工申请
        /// </summary>
        public string Translation_Baidu_AppId
        {
            get { return _translation_Baidu_AppId; }
            set
            {
                _translation_Baidu_AppId = value;
                OnPropertyChanged("Translation_Baidu_AppId");
            }
        }

        private string _translation_Baidu_AppSecret;
        /// <summary>
        /// 百度翻译API提供的应用密钥，需手工申请
        /// </summary>
        public string Translation_Baidu_AppSecret
        {
            get { return _translation_Baidu_AppSecret; }
            set
            {
                _translation_Baidu_AppSecret = value;
                OnPropertyChanged("Translation_Baidu_AppSecret");
            }
        }

        /// <summary>
        /// Like TranslationEngine, starts at the enum's zero value because the constructor leaves
        /// it unset.
        /// </summary>
        private EnumFileStore _fileStore;
        /// <summary>
        /// 服务器附加文件存储标准设置
        /// </summary>
        public EnumFileStore FileStore
        {
            get { return _fileStore; }
            set
            {
                _fileStore = value;
                OnPropertyChanged("FileStore");
            }
        }

        /// <summary>
        /// The five object-storage properties are plain strings held whatever FileStore is chosen,
        /// and the model does not check them against each other.
        /// </summary>
        private string _fileStore_AliOSS_AccessKeyId;
        /// <summary>
        /// 阿里OSS的AccessKeyId
        /// </summary>
        public string FileStore_AliOSS_AccessKeyId
        {
            get { return _fileStore_AliOSS_AccessKeyId; }
            set
            {
                _fileStore_AliOSS_AccessKeyId = value;
                OnPropertyChanged("FileStore_AliOSS_AccessKeyId");
            }
        }

        private string _fileStore_AliOSS_AccessKeySecret;
        /// <summary>
        /// 阿里OSS的AccessKeySecret
        /// </summary>
        public string FileStore_AliOSS_AccessKeySecret
        {
            get { return _fileStore_AliOSS_AccessKeySecret; }
            set
            {
                _fileStore_AliOSS_AccessKeySecret = value;
                OnPropertyChanged("FileStore_AliOSS_AccessKeySecret");
            }
        }

        private string _fileStore_AliOSS_BucketName;
        /// <summary>
        /// 阿里OSS的BucketName
        /// </summary>
        public string FileStore_AliOSS_BucketName
        {
            get { return _fileStore_AliOSS_BucketName; }
            set
            {
                _fileStore_AliOSS_BucketName = value;
                OnPropertyChanged("FileStore_AliOSS_BucketName");
            }
        }

        private string _fileStore_AliOSS_PublicAddress;
        /// <summary>
        /// 阿里OSS的外网访问域名
        /// </summary>
        public string FileStore_AliOSS_PublicAddress
        {
            get { return _fileStore_AliOSS_PublicAddress; }
            set
            {
                _fileStore_AliOSS_PublicAddress = value;
                OnPropertyChanged("FileStore_AliOSS_PublicAddress");
            }
        }

        private string _fileStore_AliOSS_EndPoint;
        /// <summary>
        /// 阿里OSS的内网域名
        /// </summary>
        public string FileStore_AliOSS_EndPoint
        {
            get { return _fileStore_AliOSS_EndPoint; }
            set
            {
                _fileStore_AliOSS_EndPoint = value;
                OnPropertyChanged("FileStore_AliOSS_EndPoint");
            }
        }

        /// <summary>
        /// Seeds the defaults: TCP port "9527", an upload limit of "10" and SQLServer; these
        /// setters raise PropertyChanged, but no handler can be attached while the constructor
        /// runs.
        /// </summary>
        public SettingsModel()
        {
            TcpPort = "9527";
            CustomerUploadFileMaxSize = "10";
            DatabaseEngine = EnumDatabaseEngine.SQLServer;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies subscribers only when any are attached; callers pass the exact property name,
        /// since WPF matches bindings by that string.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
