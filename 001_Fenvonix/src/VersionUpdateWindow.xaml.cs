/*
 * Dialog that downloads the installer named at construction into the temp folder and starts it.
 * The button handler disables both buttons and runs Download on a worker thread. On success it
 * launches the file and sets DialogResult to true. On failure it shows the error and re-enables
 * the buttons. Download streams the response to disk in chunks and reports progress as a whole
 * percent. m_isDownloading keeps Window_Closing from closing the dialog during the transfer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// 최신버전 설치파일을 내려받아 실행한다. 설치가 시작되면 DialogResult = true (프로그램 종료).
    /// </summary>
    public partial class VersionUpdateWindow : Window
    {
        private string m_setupName;
        /// <summary>
        /// True only while the handler awaits Download; Window_Closing checks it.
        /// </summary>
        private bool m_isDownloading = false;

        /// <param name="_setupName">설치파일 이름(확장자 제외)</param>
        public VersionUpdateWindow(string _setupName)
        {
            InitializeComponent();
            m_setupName = _setupName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = string.Format("현재 버전: {0}\n\n[업데이트]를 누르면 최신버전 설치파일을 내려받아 설치를 시작합니다.\n설치가 시작되면 프로그램이 종료됩니다.", GVar.AppVer);
        }

        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://" + GVar.WEB_WWW_RALNETIA_URL + "/download/" + m_setupName + ".exe";
            // File.Create later overwrites any earlier copy with the same name in the temp folder.
            string filePath = Path.Combine(Path.GetTempPath(), m_setupName + ".exe");

            m_isDownloading = true;
            btnUpdate.IsEnabled = false;
            btnClose.IsEnabled = false;
            try
            {
                // The blocking download runs on a worker thread so the window stays responsive.
                // Any exception it throws comes back at this await.
                await Task.Run(() => Download(url, filePath));
            }
            catch (Exception ex)
            {
                MessageBox.Show("최신버전 설치파일을 내려받지 못했습니다.\n\n" + ex.Message, "최신버전 업데이트");
                // The finally block still runs after this return, so the buttons come back and the
                // user can try again.
                return;
            }
            finally
            {
                m_isDownloading = false;
                btnUpdate.IsEnabled = true;
                btnClose.IsEnabled = true;
            }

            // Reached only after the whole file is written. Setting DialogResult closes the dialog
            // with true.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
            DialogResult = true;
        }

        private void Download(string _url, string _filePath)
        {
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead).Result)
            {
                response.EnsureSuccessStatusCode();
                // Without a Content-Length header, total stays 0. The bar then stays at 0 until it
                // is set to 100 after the loop.
                long total = response.Content.Headers.ContentLength ?? 0;
                UpdateProgressUtil.SetMaximum(m_progressBar, 100);
                UpdateProgressUtil.SetValue(m_progressBar, 0);

                using (Stream src = response.Content.ReadAsStreamAsync().Result)
                using (FileStream dst = File.Create(_filePath))
                {
                    byte[] buffer = new byte[81920];
                    long done = 0;
                    int read, percent = 0;
                    while ((read = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, read);
                        done += read;
                        // Progress is pushed only when the whole percent changes. For a
                        // 10,000,000-byte file, the first 81,920-byte chunk gives
                        // 8,192,000/10,000,000, which is 0 and causes no update. The second chunk
                        // gives 1.
                        if (total > 0 && (int)(done * 100 / total) != percent)
                        {
                            percent = (int)(done * 100 / total);
                            UpdateProgressUtil.SetValue(m_progressBar, percent);
                        }
                    }
                }
                UpdateProgressUtil.SetValue(m_progressBar, 100);
            }
        }

        /// <summary>
        /// Cancelling here blocks every way of closing, including the title-bar button, while the
        /// flag is set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 내려받는 중에는 닫지 않는다.
            if (m_isDownloading) e.Cancel = true;
        }
    }
}
