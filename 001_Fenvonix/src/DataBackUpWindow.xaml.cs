/*
 * Lets the user pick a target file, then runs DataBackUp.Backup for the program's current database
 * on a worker thread while a progress bar shows how many tables are done. While the backup runs,
 * m_isWorking is true, the three buttons are disabled, and Window_Closing refuses to close the
 * window. On success the dialog shows the file path and then closes itself by setting
 * DialogResult.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// 메뉴 [데이터 백업]: 현재 DB 전체를 SQL 파일로 백업한다.
    /// </summary>
    public partial class DataBackUpWindow : Window
    {
        /// <summary>
        /// True only while the background backup runs. Window_Closing reads it to block closing.
        /// </summary>
        private bool m_isWorking = false;

        public DataBackUpWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load check fails, the window closes immediately and no default path is
            // filled in.
            if (!GMod.WindowLoadedCommon(this))
            {
                Close();
                return;
            }

            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backup");
            // The default path is a Backup folder under the program directory, with a file name
            // built from the database name and a yyyyMMdd_HHmmss timestamp.
            txtPath.Text = Path.Combine(dir, string.Format("{0}_{1:yyyyMMdd_HHmmss}.sql", GVar.Db.DbName, DateTime.Now));
        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "SQL 파일|*.sql|All files|*.*";
            dlg.DefaultExt = ".sql";
            // Only the file name is preset. The dialog's starting folder is not set here.
            dlg.FileName = Path.GetFileName(txtPath.Text);
            if (dlg.ShowDialog(this) == true)
            {
                txtPath.Text = dlg.FileName;
            }
        }

        private async void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            string filePath = txtPath.Text.Trim();
            if (filePath == string.Empty)
            {
                MessageBox.Show("백업 파일을 지정해 주세요.", Title);
                txtPath.Focus();
                return;
            }

            m_isWorking = true;
            btnBackup.IsEnabled = btnPath.IsEnabled = btnClose.IsEnabled = false;
            try
            {
                // The folder is created before the worker starts, because StreamWriter does not
                // create missing directories.
                ZalneVia.FileDir.CreateDirectoryIfNotExist(Path.GetDirectoryName(filePath));
                // The backup runs on a thread-pool thread so the window stays responsive. The
                // progress callback is therefore invoked from that worker thread.
                await Task.Run(() => DataBackUp.Backup(GVar.Db, filePath, (done, total) =>
                {
                    UpdateProgressUtil.SetMaximum(m_totalProgressBar, total);
                    UpdateProgressUtil.SetValue(m_totalProgressBar, done);
                }));
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex, Title);
                // On failure the error is shown and the window stays open. The finally block still
                // re-enables the buttons before the return takes effect.
                return;
            }
            finally
            {
                m_isWorking = false;
                btnBackup.IsEnabled = btnPath.IsEnabled = btnClose.IsEnabled = true;
            }

            MessageBox.Show("데이터 백업이 완료되었습니다.\n\n" + filePath, Title);
            // m_isWorking is already false here, so Window_Closing lets the dialog close.
            DialogResult = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 백업 중에는 닫지 않는다.
            if (m_isWorking)
            {
                e.Cancel = true;
                return;
            }
            GMod.WindowClosingCommon(this);
        }
    }
}
