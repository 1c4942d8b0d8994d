/*
 * Shows a progress window in the bottom-right corner of the work area while an update archive is
 * downloaded to a uniquely named temporary zip and then unpacked into the installers folder.
 * DownloadFile starts the asynchronous transfer, and progress events move the bar. The completion
 * handler extracts the archive, deletes the zip and closes the window with a dialog result that
 * tells the caller whether preparation succeeded.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows;

namespace updater.Windows
{
    /// <summary>
    /// PreparationUpdateWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PreparationUpdateWindow : Window
    {
        private string _downloadPath;
        private string _installersPath;
        private string _zipFilePath;

        public PreparationUpdateWindow(string downloadPath, string installersPath)
        {
            this.InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // Placing the window in the corner relies on the Height and Width that
            // InitializeComponent has already set.
            Top = SystemParameters.WorkArea.Height - this.Height;
            Left = SystemParameters.WorkArea.Width - this.Width;

            //--進捗ゲージ初期化
            progressBar.Value = 0;
            progressBar.Maximum = 100;

            _downloadPath = downloadPath;
            _installersPath = installersPath;
        }

        /// <summary>
        /// 表示タイミングで処理を開始する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadFile(object sender, EventArgs e)
        {
            label.Content = "ファイルダウンロード中です。しばらくお待ちください。";
            progressBar.Value = 0;

            //--一時フォルダ内で重複しないファイル名を決定
            var FileName = Guid.NewGuid().ToString() + ".zip";
            while (File.Exists(Path.Combine(Path.GetTempPath(), FileName)))
            {
                FileName = Guid.NewGuid().ToString() + ".zip";
            }

            _zipFilePath = Path.Combine(Path.GetTempPath(), FileName);

            //--ファイルダウンロード処理
            using (WebClient net = new WebClient())
            {
                net.DownloadFileCompleted += DownloadFileCompleted;
                net.DownloadProgressChanged += DownloadProgressCallback;

                net.DownloadFileAsync(new Uri(_downloadPath), _zipFilePath);
            }
        }

        private void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
        }

        private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            progressBar.IsIndeterminate = true;

            // A download error or cancellation leaves prepared false, but extraction is still
            // attempted; any extraction exception also makes it false.
            var prepared = e.Error == null && !e.Cancelled;
            try
            {
                ZipFile.ExtractToDirectory(_zipFilePath, _installersPath);
            }
            catch { prepared = false; }

            // The zip is removed whether or not extraction succeeded.
            File.Delete(_zipFilePath);

            progressBar.Value = 100;
            progressBar.IsIndeterminate = false;

            // Setting DialogResult returns this value to the caller's ShowDialog.
            DialogResult = prepared;
            Close();
        }
    }
}
