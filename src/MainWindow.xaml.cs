/*
 * Code-behind for a settings editor: a SettingsModel is the window's DataContext and a separate
 * VersionModel is the DataContext of gridVersion. The folder buttons fill the four target paths on
 * the model. OK hands the model to SettingsTool once for each non-empty path. Save and Load move
 * the model to and from a text file chosen in a dialog. The database buttons use the engine and
 * connection currently in the model. Reading the database replaces the VersionModel, and writing
 * sends back whatever VersionModel is bound at that moment.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ServerSettingsTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One dialog is shared by all four path buttons, so its SelectedPath carries over and the
        /// last folder chosen for any target is preselected for the next.
        /// </summary>
        FolderBrowserDialog _folderBrowserDialog = new FolderBrowserDialog();
        SaveFileDialog _saveFileDialog = new SaveFileDialog();
        OpenFileDialog _openFileDialog = new OpenFileDialog();
        /// <summary>
        /// Replaced by btnLoad_Click; every handler reads this field at click time, so after a load
        /// they all act on the loaded instance.
        /// </summary>
        SettingsModel _model = new SettingsModel();
        /// <summary>
        /// Starts as a fresh instance and is replaced only by a successful btnGetDbInfo_Click, so
        /// btnUpdateDb_Click writes this default until then.
        /// </summary>
        VersionModel _versionModel = new VersionModel(); 

        public MainWindow()
        {
            InitializeComponent();

            this._folderBrowserDialog.Description = "请选择对应的目录";
            this._saveFileDialog.Filter = "Text files (*.txt)|*.txt";
            this._openFileDialog.Filter = "Text files (*.txt)|*.txt";

            // Each combo box is paired with the enum whose values it offers; the SelectionChanged
            // handlers below cast SelectedValue to these same enum types, so the pairs must stay
            // in step.
            BindingHelper.Binding<EnumDatabaseEngine>(this.comboBoxDatabaseEngine);
            BindingHelper.Binding<EnumDatabaseEngine>(this.comboBoxDatabaseEngine2);
            BindingHelper.Binding<EnumTranslationEngine>(this.comboBoxTranslationEngine);
            BindingHelper.Binding<EnumFileStore>(this.comboBoxFileStore);

            // gridVersion gets its own DataContext, so its children bind to the VersionModel
            // instead of inheriting the SettingsModel.
            this.DataContext = _model;
            this.gridVersion.DataContext = _versionModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the product version of the executable file that started the process, read from
            // its file version resource.
            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            this.txtVersion.Text = vi.ProductVersion;
        }

        private void btnChooseServerPath_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the dialog leaves the current path unchanged.
            if (this._folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this._model.ServerPath = this._folderBrowserDialog.SelectedPath;
        }

        private void btnChooseResourcePath_Click(object sender, RoutedEventArgs e)
        {
            if (this._folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this._model.ResourcePath = this._folderBrowserDialog.SelectedPath;
        }

        private void btnChooseManagementPath_Click(object sender, RoutedEventArgs e)
        {
            if (this._folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this._model.ManagementPath = this._folderBrowserDialog.SelectedPath;
        }

        private void btnChooseAdminPath_Click(object sender, RoutedEventArgs e)
        {
            if (this._folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this._model.AdminPath = this._folderBrowserDialog.SelectedPath;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Sends the hyperlink's absolute URI to Process.Start.
            var url = (sender as Hyperlink).NavigateUri.AbsoluteUri;
            Process.Start(new ProcessStartInfo(url));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            WriteResult result;
            // The targets are written in this order: Server, Resource, Management, Admin. A
            // failure does not stop the later writes. With ServerPath and ManagementPath set,
            // ResourcePath empty and the Management write failing, two writes are tried and one
            // error box appears before the final message.
            if (!string.IsNullOrEmpty(_model.ServerPath))
            {
                result = SettingsTool.WriteToServer(_model);
                if (!result.Successful)
                {
                    MessageBox.Show($"主程序目录（Server）写入失败：\r\n{ result.Message }", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            if (!string.IsNullOrEmpty(_model.ResourcePath))
            {
                result = SettingsTool.WriteToResource(_model);
                if (!result.Successful)
                {
                    MessageBox.Show($"资源站点目录（Resource）写入失败：\r\n{ result.Message }", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            if (!string.IsNullOrEmpty(_model.ManagementPath))
            {
                result = SettingsTool.WriteToManagement(_model);
                if (!result.Successful)
                {
                    MessageBox.Show($"商户后台目录（Management）写入失败：\r\n{ result.Message }", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            if (!string.IsNullOrEmpty(_model.AdminPath))
            {
                result = SettingsTool.WriteToAdmin(_model);
                if (!result.Successful)
                {
                    MessageBox.Show($"总后台目录（Admin）写入失败：\r\n{ result.Message }", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Shown every time, even when writes failed or every path was empty.
            MessageBox.Show("结束。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling returns without writing anything.
            if (_saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Any failure reported by SettingsTool.SaveToFile is shown as a message, and the
            // success box is skipped.
            var result = SettingsTool.SaveToFile(_saveFileDialog.FileName, _model);
            if (!result.Successful)
            {
                MessageBox.Show(result.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show($"成功保存到文件。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (this._openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // LoadFromFile fills this through ref; it is used only when the response reports
            // success, so a failed load keeps the current model.
            SettingsModel result = null;
            var rsp = SettingsTool.LoadFromFile(_openFileDialog.FileName, ref result);

            if (!rsp.Successful)
            {
                MessageBox.Show(rsp.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Resetting the DataContext points the window's bindings at the new instance.
            // gridVersion keeps its own VersionModel context.
            _model = result;
            this.DataContext = _model;
        }

        private void btnTestDbConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses whatever engine and connection string are currently in the form; any
                // exception, such as a failed connection, is caught and its message shown.
                string version = Database.GetMigrationId(_model.DatabaseEngine, _model.DbConnection);
                MessageBox.Show($"连接成功。当前数据库表结构版本：{ version } ", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void btnGetDbInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebinding is needed because the field now holds a new object; if the call
                // throws, the previous VersionModel stays bound.
                this._versionModel = Database.GetVersionModel(_model.DatabaseEngine, _model.DbConnection);
                this.gridVersion.DataContext = _versionModel;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnUpdateDb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends whatever VersionModel is currently bound: either values read by
                // btnGetDbInfo_Click and edited, or the defaults.
                Database.UpdateVersion(_model.DatabaseEngine, _model.DbConnection, _versionModel);
                MessageBox.Show($"写入成功。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        private void comboBoxTranslationEngine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Relies on the combo box's SelectedValue being an EnumTranslationEngine, as set up by
            // its binding in the constructor.
            var type = (EnumTranslationEngine)comboBoxTranslationEngine.SelectedValue;
            // At most one engine panel is visible at a time: No hides both, while Baidu and Youdao
            // each show only their own panel. An unlisted value leaves the visibility unchanged.
            switch (type)
            {
                case EnumTranslationEngine.No:
                    this.gridTranslationBaidu.Visibility = Visibility.Collapsed;
                    this.gridTranslationYoudao.Visibility = Visibility.Collapsed;
                    break;
                case EnumTranslationEngine.Baidu:
                    this.gridTranslationBaidu.Visibility = Visibility.Visible;
                    this.gridTranslationYoudao.Visibility = Visibility.Collapsed;
                    break;
                case EnumTranslationEngine.Youdao:
                    this.gridTranslationBaidu.Visibility = Visibility.Collapsed;
                    this.gridTranslationYoudao.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void comboBoxFileStore_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Static hides the Aliyun OSS settings panel and Alioss shows it; any other value
            // leaves it as it is.
            var type = (EnumFileStore)comboBoxFileStore.SelectedValue;
            switch (type)
            {
                case EnumFileStore.Static:
                    this.gridFileStore_AliOSS.Visibility = Visibility.Collapsed;
                    break;
                case EnumFileStore.Alioss:
                    this.gridFileStore_AliOSS.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
    }
}
