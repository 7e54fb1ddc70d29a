/*
 * Two preference pages share the IPreferences flow, in which LoadSettings fills the controls,
 * IsValid and IsChanged check them, and Save writes back only what differs. PrefPanel_01_PC holds
 * per-PC options: five checkboxes backed by Settings.Default, each keeping its loaded value in
 * Tag, and eight ordered start-screen combos whose choices are stored as one semicolon-joined
 * string under the 프로그램시작화면 key of the injected config manager. PrefPanel_01_DB keeps no pending
 * state; its logo button uploads or removes a logo at once and records it in GVar.ConfigDB.
 * LoadSettings must run before IsChanged or Save, because those read the Tag snapshots and combo
 * items it sets up.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using MjWpfForms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;

using Fenvonix.BaseClasses;
using Fenvonix.Properties;


namespace Fenvonix.UserControls.Preferences
{
    [DesignTimeVisible(false)]
    public partial class PrefPanel_01_PC : UserControl, IPreferences
    {
        #region " private : 변수 "

        /// <summary>
        /// Config store for the 프로그램시작화면 key; LoadSettings, IsChanged and Save all read that key
        /// through it with the same fallback value.
        /// </summary>
        private ZalneVia.IConfigManager m_configFile;

        /// <summary>
        /// The eight start-screen combos in their fixed order. A position in this array is both the
        /// position of that screen in the saved string and the link used to enable the following
        /// combo.
        /// </summary>
        ComboBox[] cmbAppStartWins;

        #endregion


        #region " initialize "
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_configFile"></param>
        public PrefPanel_01_PC(ZalneVia.IConfigManager _configFile)
        {
            InitializeComponent();

            m_configFile = _configFile;

            //--------------------
            cmbAppStartWins = new ComboBox[8] { cmbAppStartWin1, cmbAppStartWin2, cmbAppStartWin3, cmbAppStartWin4
                                                , cmbAppStartWin5, cmbAppStartWin6, cmbAppStartWin7, cmbAppStartWin8 };


            //관리자 권한일때 만
            if (GVar.LoginUser.IsAdmin)
            {
                // The txtMacConfirmLink element is made visible only for an admin login; nothing
                // in this class hides it again.
                this.txtMacConfirmLink.Visibility = Visibility.Visible;
            }
        }

        #endregion


        #region " interface : IPreferences "

        /// <summary>
        /// Rejects a start screen chosen in two combos by comparing the SelectedIndex of every
        /// pair. Index 0 (없음) is skipped, so several empty slots are allowed. Example: if combos 2
        /// and 5 are both at index 3, a message names combo 2's text and the method returns false.
        /// </summary>
        public bool IsValid()
        {
            for(int i=0; i < cmbAppStartWins.Length; i++)
            {
                if (cmbAppStartWins[i].SelectedIndex > 0)
                {
                    for(int j = i + 1; j < cmbAppStartWins.Length; j++)
                    {
                        if (cmbAppStartWins[i].SelectedIndex == cmbAppStartWins[j].SelectedIndex)
                        {
                            ZalneVia.MsgBox.ShowInformation(string.Format("프로그램 시작화면 설정에 [{0}]가 여러개 선택되었습니다.", cmbAppStartWins[i].Text), "");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each checkbox's Tag holds the value loaded by LoadSettings, so an IsChecked that differs
        /// from it means the user changed that box. The cast on Tag fails if LoadSettings has not
        /// run first. The start-screen check rebuilds the joined string and compares it with the
        /// stored one, using the same fallback as Save and LoadSettings.
        /// </summary>
        public bool IsChanged()
        {
            if ((bool)chkAppIntroSkip.Tag != (bool)chkAppIntroSkip.IsChecked)
                return true;

            if ((bool)chkAutoLogin1.Tag != (bool)chkAutoLogin1.IsChecked)
                return true;

            if ((bool)chkQuickMenuSkip.Tag != (bool)chkQuickMenuSkip.IsChecked)
                return true;

            if (GetCmbAppStartWinsValue() != m_configFile.GetValue("프로그램시작화면", "mnuDailyWeeklyReport"))   // 기본값(임의로 정함)
                return true;

            if ((bool)chkAppQuitSkip.Tag != (bool)chkAppQuitSkip.IsChecked)
                return true;

            if ((bool)chkAutoLogin2.Tag != (bool)chkAutoLogin2.IsChecked)
                return true;

            return false;
        }

        /// <summary>
        /// Each checkbox is written to Settings.Default only when it differs from its loaded Tag,
        /// and one Settings.Default.Save call then persists them all. The start-screen string goes
        /// to the config manager instead, also only when it differs from the stored value.
        /// </summary>
        public void Save()
        {
            if ((bool)chkAppIntroSkip.Tag != (bool)chkAppIntroSkip.IsChecked)
                Settings.Default.AppIntroSkip = (bool)chkAppIntroSkip.IsChecked;

            if ((bool)chkAutoLogin1.Tag != (bool)chkAutoLogin1.IsChecked)
                Settings.Default.Login1Auto = (bool)chkAutoLogin1.IsChecked;

            if ((bool)chkQuickMenuSkip.Tag != (bool)chkQuickMenuSkip.IsChecked)
                Settings.Default.QuickMenuSkip = (bool)chkQuickMenuSkip.IsChecked;

            string val = GetCmbAppStartWinsValue();
            if (val != m_configFile.GetValue("프로그램시작화면", "mnuDailyWeeklyReport"))   // 기본값(임의로 정함)
                m_configFile.SetValue("프로그램시작화면", val);

            if ((bool)chkAppQuitSkip.Tag != (bool)chkAppQuitSkip.IsChecked)
                Settings.Default.AppQuitSkip = (bool)chkAppQuitSkip.IsChecked;

            if ((bool)chkAutoLogin2.Tag != (bool)chkAutoLogin2.IsChecked)
                Settings.Default.Login2Auto = (bool)chkAutoLogin2.IsChecked;

            Settings.Default.Save();
        }


        /// <summary>
        /// 옵션설정
        /// </summary>
        public void LoadSettings()
        {
            // Settings
            this.chkAppIntroSkip.IsChecked = Settings.Default.AppIntroSkip;
            // Snapshot of the loaded value, which IsChanged and Save compare against IsChecked.
            this.chkAppIntroSkip.Tag = this.chkAppIntroSkip.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(this.chkAppIntroSkip, false);

            this.chkAutoLogin1.IsChecked = Settings.Default.Login1Auto;
            this.chkAutoLogin1.Tag = this.chkAutoLogin1.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(this.chkAutoLogin1, false);

            this.chkQuickMenuSkip.IsChecked = Settings.Default.QuickMenuSkip;
            this.chkQuickMenuSkip.Tag = this.chkQuickMenuSkip.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(this.chkQuickMenuSkip, false);

            this.chkAppQuitSkip.IsChecked = Settings.Default.AppQuitSkip;
            this.chkAppQuitSkip.Tag = this.chkAppQuitSkip.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(this.chkAppQuitSkip, false);

            this.chkAutoLogin2.IsChecked = Settings.Default.Login2Auto;
            this.chkAutoLogin2.Tag = this.chkAutoLogin2.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(this.chkAutoLogin2, false);

            // Config.ini
            SetAppStartWin();
            // SetAppStartWin has just given the combos their items, and those items must exist
            // before SelectedValue can match one. The stored string is split on ';' and the tokens
            // are assigned in order. For example, 'mnuSaleSave;mnuRecvSave' sets combos 1 and 2,
            // and combos 3 to 8 are not assigned.
            string[] val = m_configFile.GetValue("프로그램시작화면", "mnuDailyWeeklyReport").Split(';');   // 기본값(임의로 정함)
            for (int i = 0; i < cmbAppStartWins.Length; i++)
            {
                // Stops when the tokens run out; tokens past the eighth are never reached because
                // the loop stops at the array length.
                if (val.Length - 1 < i)
                    break;

                cmbAppStartWins[i].SelectedValue = val[i];
            }
        }
        #endregion


        #region " private : "

        /// <summary>
        /// 프로그램 시작화면 설정 콤보박스 초기화
        /// </summary>
        private void SetAppStartWin()
        {
            // A new list of new ComboBoxItem objects is built for each combo because a WPF element
            // can have only one parent, so one item set cannot be shared by eight combos. Item 0
            // is 없음 with an empty Tag, and the rest of this class treats SelectedIndex 0 as no
            // choice.
            for (int i = 0; i < cmbAppStartWins.Length; i++)
            {
                List<ComboBoxItem> lst = new List<ComboBoxItem>();
                lst.Add(new ComboBoxItem { Tag = "", Content = "없음" });
                lst.Add(new ComboBoxItem { Tag = "mnuSaleSave", Content = "정비등록" });
                lst.Add(new ComboBoxItem { Tag = "mnuBuySave", Content = "매입등록" });
                lst.Add(new ComboBoxItem { Tag = "mnuRecvSave", Content = "입금등록" });
                lst.Add(new ComboBoxItem { Tag = "mnuPaySave", Content = "출금등록" });
                lst.Add(new ComboBoxItem { Tag = "mnuReserveSave", Content = "정비예약등록" });
                lst.Add(new ComboBoxItem { Tag = "mnuReserveList", Content = "일자별예약현황" });

                cmbAppStartWins[i].ItemsSource = lst;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the OS open the link's URI with its default handler. Setting
            // Handled stops the Hyperlink from navigating by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }


        /// <summary>
        /// 시작화면설정 텍스트 리턴
        /// </summary>
        /// <returns></returns>
        private string GetCmbAppStartWinsValue()
        {
            // Joins the values of every combo that has a real choice, in array order, separated by
            // ';'. Example: combo 1 정비등록, combo 2 없음 and combo 3 입금등록 give
            // 'mnuSaleSave;mnuRecvSave' when SelectedValue yields the item Tag. This is the same
            // form that LoadSettings splits.
            string val = string.Empty;
            for (int i = 0; i < cmbAppStartWins.Length; i++)
            {
                if (cmbAppStartWins[i].SelectedIndex > 0)
                {
                    // The separator is added only between values, so the result has no leading or
                    // trailing ';'.
                    if (val != string.Empty)
                        val += ";";

                    val += cmbAppStartWins[i].SelectedValue.ToString();
                }
            }
            return val;
        }


        /// <summary>
        /// 시작화면설정 콤보박스 활성화/비활성화 처리
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbAppStartWin1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shared SelectionChanged handler: the sender's position in the array tells which
            // combo changed. The last combo, and any sender not in the array, return early because
            // there is no next combo to enable.
            int n = Array.IndexOf(cmbAppStartWins, sender);
            if (n < 0 || n >= cmbAppStartWins.Length - 1)
                return;

            // This handler only enables; choosing 없음 leaves the next combo's IsEnabled unchanged.
            if (cmbAppStartWins[n].SelectedIndex > 0)
                cmbAppStartWins[n + 1].IsEnabled = true;
        }


        /// <summary>
        /// 종료확인창 안내버튼
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Shows a fixed information message and reads or changes nothing on the page.
            ZalneVia.MsgBox.ShowInformation("입력 범위는 최소 10분에서 최대 60분까지 설정 가능합니다.", "");
        }

        #endregion
    }





    [DesignTimeVisible(false)]
    public partial class PrefPanel_01_DB : UserControl, IPreferences
    {
        #region " private : 변수 "

        /// <summary>
        /// Options object passed in by the caller; the logo code below reads and writes
        /// GVar.ConfigDB rather than this field.
        /// </summary>
        private Fenvonix.DbObject.Options m_configDB;

        #endregion


        #region " initialize "
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_configDB"></param>
        public PrefPanel_01_DB(Fenvonix.DbObject.Options _configDB)
        {
            InitializeComponent();

            m_configDB = _configDB;

        }

        #endregion


        #region " interface : IPreferences "

        /// <summary>
        /// IsValid and IsChanged return constants, so the shared preference flow sees no pending
        /// change from this page. Logo edits are applied immediately by btnChaLogoLogoAdd_Click
        /// instead.
        /// </summary>
        public bool IsValid()
        {
            return true;
        }

        public bool IsChanged()
        {
            return false;
        }

        public void Save()
        {
            IsValid();
        }


        /// <summary>
        /// 옵션설정
        /// </summary>
        public void LoadSettings()
        {
            // A non-empty 예약사이트_로고 value means a logo is registered. When it is empty, the label
            // keeps the content the XAML gives it.
            if (!(string.IsNullOrEmpty(GVar.ConfigDB.GetValue("예약사이트_로고",""))))
            {
                lblChaLogo.Content = "로고 사용 중";
            }

        }
        #endregion


        #region " private : "

        /// <summary>
        /// If a logo is already registered, Yes replaces it, No only removes it, and Cancel does
        /// nothing. If none is registered, the user goes straight to picking a file. Both upload
        /// paths store the logo name and extension in GVar.ConfigDB after the upload.
        /// </summary>
        private void btnChaLogoLogoAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!(string.IsNullOrEmpty(GVar.ConfigDB.GetValue("예약사이트_로고", ""))))
            {
                MessageBoxResult result = ZalneVia.MsgBox.ShowYesNoCancel("이미 등록된 로고가 존재합니다.\n\n기존 로고를 삭제하고 새로운 로고를 등록하려면 [예]\n기존 로고를 삭제하기만 원하신다면 [아니오]\n이전으로 돌아가려면 [취소] 를 눌러주시기 바랍니다.", "", ZalneVia.MsgBoxButton.YesNoCancel);
                if (result == MessageBoxResult.No)
                {
                    // 기존 로고 FTP 삭제
                    Fenvonix.BaseClasses.ModFtpOrdFile.FileDelete_ChaLogo();
                    // Clears the key so that LoadSettings and the next click treat the logo as
                    // gone.
                    GVar.ConfigDB.SetValue("예약사이트_로고", "");
                    lblChaLogo.Content = "";
                    return;
                } else if (result == MessageBoxResult.Yes)
                {
                    string fileAddr = "";

                    // 필터를 생성합니다.
                    string filter = "이미지 파일 (*.jpg;*.gif;*.png;*.bmp;*.svg)|*.jpg;*.gif;*.png;*.bmp;*.svg|SVG 파일 (*.svg)|*.svg|일반 이미지 (*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*.png;*.bmp";
                    Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Title = "로고파일 선택(50KB 이하)";
                    dialog.Filter = filter;
                    
                    if ((bool)dialog.ShowDialog())
                    {
                        fileAddr = dialog.FileName;
                    }
                    else
                    {
                        return;
                    }

                    string errMsg;
                    // 임시로 50KB 까지만 업로드 되게 했음.
                    byte[] fileByte = ZalneVia.FileDir.ReadFileAllBytes(fileAddr, out errMsg, (50 * 1024));

                    string fileExt = string.Empty;
                    // The 50 * 1024 = 51200 passed to ReadFileAllBytes matches the 50KB in the
                    // dialog title. A null result is treated as failure and errMsg is shown before
                    // the old logo is touched.
                    if (fileByte == null) 
                    { 
                        MessageBox.Show(errMsg);
                        return;
                    } 

                    // 기존 로고 FTP 삭제 (only once a new file has been chosen and read)
                    Fenvonix.BaseClasses.ModFtpOrdFile.FileDelete_ChaLogo();
                    // The key is cleared before the upload, so if Upload_ChaLogo throws, the
                    // config does not point at the deleted logo.
                    GVar.ConfigDB.SetValue("예약사이트_로고", "");

                    // GetExtension includes the dot, so '.png' becomes 'png' after Substring(1).
                    fileExt = System.IO.Path.GetExtension(fileAddr).Substring(1);

                    Fenvonix.BaseClasses.ModFtpOrdFile.Upload_ChaLogo(fileAddr, fileExt);

                    // The stored name is the database user plus '_logo', so user 'abc' gives
                    // 'abc_logo'; the extension is kept under its own key.
                    GVar.ConfigDB.SetValue("예약사이트_로고", GVar.Db.DbUser + "_logo");
                    GVar.ConfigDB.SetValue("예약사이트_로고_확장자", fileExt);
                    
                    lblChaLogo.Content = "로고 사용 중";
                }
            }
            else
            {
                string fileAddr = "";

                // 필터를 생성합니다.
                string filter = "이미지 파일 (*.jpg;*.gif;*.png;*.bmp;*.svg)|*.jpg;*.gif;*.png;*.bmp;*.svg|SVG 파일 (*.svg)|*.svg|일반 이미지 (*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*.png;*.bmp";
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Title = "로고파일 선택(50KB 이하)";
                dialog.Filter = filter;
                if ((bool)dialog.ShowDialog())
                {
                    fileAddr = dialog.FileName;
                }
                else
                {
                    return;
                }

                string errMsg;
                // 임시로 50KB 까지만 업로드 되게 했음.
                byte[] fileByte = ZalneVia.FileDir.ReadFileAllBytes(fileAddr, out errMsg, (50 * 1024));
                string fileExt = string.Empty;

                // Same size limit and failure handling as the replace path, but with no old logo
                // to delete first.
                if (fileByte == null)
                {
                    MessageBox.Show(errMsg);
                    return;
                }

                fileExt = System.IO.Path.GetExtension(fileAddr).Substring(1);

                Fenvonix.BaseClasses.ModFtpOrdFile.Upload_ChaLogo(fileAddr, fileExt);

                GVar.ConfigDB.SetValue("예약사이트_로고", GVar.Db.DbUser + "_logo");
                GVar.ConfigDB.SetValue("예약사이트_로고_확장자", fileExt);
                lblChaLogo.Content = "로고 사용 중";
            }
        }

        #endregion
    }
}
