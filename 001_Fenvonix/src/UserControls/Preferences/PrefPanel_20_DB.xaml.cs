/*
 * Hosts two groups of settings: customer point defaults and customer image synchronisation. The
 * point group is shown, compared and loaded only when GVar.Auth grants
 * "CustomersSaveWindow_Default_Save". Its saved values go both to the Options instance passed in
 * and to the live fields on GVar.ConfigDB, so they take effect without a reload. The image group
 * switches between an FTP settings view and an image database usage view. Its buttons pass the FTP
 * fields to ModCustImage to test a connection or download images.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using ZalneVia;
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvonix.UserControls.Preferences
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class PrefPanel_20_DB : UserControl, IPreferences
    {
        public PrefPanel_20_DB(Options _configDB)
        {
            InitializeComponent();

            m_configDB = _configDB;
        }


        private Options m_configDB;
        /// <summary>
        /// Combo box index read in LoadSettings, used as the baseline for IsChanged in place of a
        /// Tag.
        /// </summary>
        private int mBeforeIndex;

        #region IPreferences 멤버
        public bool IsValid()
        {
            return true;
        }
        public bool IsChanged()
        {
            //추가 정보 지정
            if (GVar.Auth.GetValue("CustomersSaveWindow_Default_Save", AuthorityType.VIEW_OR_USE) == true)
            {
                if (txtPtCash.Tag.Equals(txtPtCash.Text) != true) { return true; }
                if (txtPtCard.Tag.Equals(txtPtCard.Text) != true) { return true; }
                if (cmbPtIndex.SelectedIndex != mBeforeIndex) { return true; }
            }

            return false;
        }
        public void Save()
        {
            try
            {
                //추가 정보 지정

                if (cmbPtIndex.SelectedIndex == -1)
                {
                    m_configDB.SetValue("거래처포인트기본적립방식", "0");
                    GVar.ConfigDB.UsePoint = false;
                    GVar.ConfigDB.PointType = 0;
                }
                else
                {
                    m_configDB.SetValue("거래처포인트기본적립방식", cmbPtIndex.SelectedIndex.ToString());
                    // Only index 0 disables points; for example, index 2 stores "2", sets UsePoint
                    // to true and sets PointType to 2.
                    GVar.ConfigDB.UsePoint = cmbPtIndex.SelectedIndex == 0 ? false : true;
                    GVar.ConfigDB.PointType = cmbPtIndex.SelectedIndex;
                }

                m_configDB.SetValue("거래처포인트기본적립률_현금", txtPtCash.Text);
                m_configDB.SetValue("거래처포인트기본적립률_카드", txtPtCard.Text);

                // Any exception in this block skips the remaining assignments and is discarded, so
                // Save never reports a failure.
                GVar.ConfigDB.PointCashRate = txtPtCash.Text.ConvertToDouble();
                GVar.ConfigDB.PointCardRate = txtPtCard.Text.ConvertToDouble();
            }
            catch (Exception)
            {
            }
        }
        public void LoadSettings()
        {
            // Hides the whole point group when the permission is missing and leaves its controls
            // unfilled.
            if (GVar.Auth.GetValue("CustomersSaveWindow_Default_Save", AuthorityType.VIEW_OR_USE) != true)
            {
                SpCustomersDefaultPointSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Convert.ToInt32 parses the stored text; the default "0" selects the first entry.
                mBeforeIndex = Convert.ToInt32(m_configDB.GetValue("거래처포인트기본적립방식", "0"));
                cmbPtIndex.SelectedIndex = mBeforeIndex;
                txtPtCash.Text = m_configDB.GetValue("거래처포인트기본적립률_현금", "0");
                txtPtCard.Text = m_configDB.GetValue("거래처포인트기본적립률_카드", "0");

                txtPtCash.Tag = txtPtCash.Text;
                txtPtCard.Tag = txtPtCard.Text;
            }
        }
        #endregion

        private void cmbPtIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cmbPtIndex.SelectedIndex)
            {
                case 0:     //포인트 미사용인 경우
                    break;
                case 1:     //기본 적립방식인 경우
                    break;
                case 2:     //별도 적립방식인 경우
                    break;
            }
        }
        private void btnCustImageFtp_Click(object sender, RoutedEventArgs e)
        {
            if (ZalneVia.MsgBox.ShowYesNo("웹서버에 있는 이미지를 다운로드 하시겠습니까?\n\n※자료양에 따라 오래 걸릴수 있습니다.", "이미지 다운로드") == MessageBoxResult.No)
            {
                return;
            }

            int nCount = 0;
            this.Cursor = Cursors.Wait;
            // Passes whether radioButton1 is checked, along with the address, id, password, port,
            // remote path and passive flag. Only a positive count is reported, so zero downloads
            // shows no message.
            nCount = ModCustImage.ImageSync(radioButton1.IsChecked.Value, txtJuso.Text.ToString(), txtId.Text.ToString(), txtPassword.Password.ToString(), txtPort.Text.ToString(), txtRemote.Text.ToString(), (bool)chkPassive.IsChecked);

            if (nCount > 0)
            {
                ZalneVia.MsgBox.ShowInformation(string.Format("{0}건의 이미지를 다운로드 하였습니다.", nCount), GMod.GetApplicationProductName());
            }

            this.Cursor = Cursors.Arrow;
        }
        private void chkCustImageFtp_Click(object sender, RoutedEventArgs e)
        {
            SetImageFormMain();
        }
        private void SetImageFormMain()
        {
            if (chkCustImageFtp.IsChecked == true)
            {
                SetImageFormSub();
                stpImage.Visibility = Visibility.Visible;

                // The wait dialog stays open only while DisPlayImageDB measures usage and is
                // closed right after it returns.
                MjWpfForms.WaitDialog dlg = new MjWpfForms.WaitDialog(System.Windows.Application.Current.MainWindow, "이미지 서버 사용량 체크 중..");
                DisPlayImageDB();
                if (dlg != null) { dlg.Close(); dlg = null; }
            }
            else
            {
                stpImage.Visibility = Visibility.Collapsed;
            }
        }
        private void radioButton1_Click(object sender, RoutedEventArgs e) { SetImageFormSub(); }
        private void radioButton2_Click(object sender, RoutedEventArgs e) { SetImageFormSub(); }
        private void SetImageFormSub()
        {
            // A checked radioButton1 selects the image database view with its usage bar; otherwise
            // the FTP settings group is shown.
            if (radioButton1.IsChecked == true)
            {
                grp_FtpSet.Visibility = Visibility.Collapsed;
                ImageDB.Visibility = Visibility.Visible;
            }
            else
            {
                grp_FtpSet.Visibility = Visibility.Visible;
                ImageDB.Visibility = Visibility.Collapsed;
            }
        }
        private void DisPlayImageDB()
        {
            double dValue = 0;
            double MaxSize = 0;

            // Both dValue and MaxSize are later divided by 1024 for display with an MB suffix.
            dValue = GMod.GetFileSizeTrans(Fenvonix.BaseClasses.ModCustImage.GetFileSize(true), 0);
            MaxSize = double.Parse(GVar.License.MaxImageSize.ToString());

            progDB.Maximum = MaxSize;

            // Usage above the limit pins the bar at the maximum. With MaxSize 10240 and dValue
            // 12000, the bar is full and the text reads "10/10MB"; dValue 512 shows "0.5/10MB".
            if (dValue > MaxSize)
            {
                progDB.Value = MaxSize;
                txtDbStatus.Text = string.Format("{0}/{0}MB", MaxSize / 1024);
            }
            else
            {
                progDB.Value = dValue;
                txtDbStatus.Text = string.Format("{0:0.0}/{1}MB", dValue / 1024, MaxSize / 1024);
            }

            // The MaxSize check skips the ratio when MaxSize is zero or less. At 90% or more, for
            // example 9500 of 10240, the bar turns red.
            if (MaxSize > 0)
            {
                if (dValue / MaxSize >= 0.9)
                {
                    progDB.Foreground = Brushes.Red;
                }
            }
        }

        private void btnJuso_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation("FTP 서버 주소를 입력합니다.\n\n(예: ftp.vendor.example)", "확인");
        }

        private void btnRemote_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation("리모트경로를 입력합니다.\n\n(예: data/Image)", "확인");
        }

        private void btnImageFtpConnect_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            MjWpfForms.WaitDialog dlg = new MjWpfForms.WaitDialog(System.Windows.Application.Current.MainWindow, "사용자 FTP 연결 여부 확인 중..\n사용자 환경에 따라 시간이 걸릴 수 있습니다.");
            // Passes the same fields as the download button plus a final true. Only a successful
            // check gets a message here, and the dialog and cursor are restored after both
            // outcomes.
            if (ModCustImage.IsImageFtpConnect(radioButton1.IsChecked.Value, txtJuso.Text.ToString(), txtId.Text.ToString(), txtPassword.Password.ToString(), txtPort.Text.ToString(), txtRemote.Text.ToString(), chkPassive.IsChecked.Value, true) == true)
            {
                MessageBox.Show("FTP연결 확인되었습니다.", "확인");
            }

            dlg.Close();
            this.Cursor = Cursors.Arrow;
        }
    }
}
