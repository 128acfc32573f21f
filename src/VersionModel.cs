/*
 * Holds the published shell, auto-update and resource versions that Database reads from and writes
 * to PublishedClientVersion, and notifies bound WPF controls of every change. Each setter stores
 * the value and then raises PropertyChanged with its property name.
 */
using System.ComponentModel;

namespace ServerSettingsTool
{
    public class VersionModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backs ShellVersion, which Database maps to the Version of the Type 1 row, with ShellUrl
        /// as that row's Url.
        /// </summary>
        private string _shellVersion;
        /// <summary>
        /// Shell版本号
        /// </summary>
        public string ShellVersion
        {
            get { return _shellVersion; }
            set
            {
                _shellVersion = value;
                OnPropertyChanged("ShellVersion");
            }
        }

        private string _shellUrl;
        /// <summary>
        /// Shell下载路径
        /// </summary>
        public string ShellUrl
        {
            get { return _shellUrl; }
            set
            {
                _shellUrl = value;
                OnPropertyChanged("ShellUrl");
            }
        }

        /// <summary>
        /// Backs ResourceVersion, the Type 3 row; unlike the other two rows it has no URL and is
        /// saved with an empty one.
        /// </summary>
        private string _resourceVersion;
        /// <summary>
        /// 资源版本号
        /// </summary>
        public string ResourceVersion
        {
            get { return _resourceVersion; }
            set
            {
                _resourceVersion = value;
                OnPropertyChanged("ResourceVersion");
            }
        }

        /// <summary>
        /// Backs AutoUpdateVersion, the Type 2 row whose Url is AutoUpdateUrl.
        /// </summary>
        private string _autoUpdateVersion;
        /// <summary>
        /// 外部程序版本号
        /// </summary>
        public string AutoUpdateVersion
        {
            get { return _autoUpdateVersion; }
            set
            {
                _autoUpdateVersion = value;
                OnPropertyChanged("AutoUpdateVersion");
            }
        }

        private string _autoUpdateUrl;
        /// <summary>
        /// 外部程序模块路径
        /// </summary>
        public string AutoUpdateUrl
        {
            get { return _autoUpdateUrl; }
            set
            {
                _autoUpdateUrl = value;
                OnPropertyChanged("AutoUpdateUrl");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must equal the
        /// property name or bindings will not refresh.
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
