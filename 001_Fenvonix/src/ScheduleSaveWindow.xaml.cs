/*
 * Edits one schedule entry in a dialog. Its fields come either from a scheduler Appointment placed
 * in m_apt or, when m_apt is null and getNidx is positive, from one schedules row loaded into
 * m_dtTable. Saving goes through SchedulesTable: insert or update for the appointment, or a row
 * update for the loaded row. The values a control shows after loading are also stored in its Tag,
 * and IsChanged compares against those to decide whether closing needs a prompt. Callers set
 * m_apt, m_SelectedDate, m_SchedulerViewType and getNidx before the window loads, because
 * Window_Loaded reads them. The copy button inserts new schedules rows with SQL it builds itself,
 * for one date or for every day of a range.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.XtraScheduler;
using ZalneVia;
using MjWpfForms;
using MjWpfForms.ZipCode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class ScheduleSaveWindow : Window
    {
        /// <summary>
        /// The appointment that is edited in place. SyncAppointment and DbInsert write into it
        /// without a null check, so a caller that saves through the appointment path must supply
        /// it.
        /// </summary>
        public Appointment m_apt { get; set; }
        private SchedulesTable m_dbObject = null;
        private IConfigManager m_cfgForm = null;
        /// <summary>
        /// Fixed at construction. It picks insert or update in btnSave_Click, whether the copy
        /// controls show, and whether IsChanged compares anything at all.
        /// </summary>
        private SaveMode m_saveMode;
        private RadioButton[] m_RadioCycleArr = null;
        public SchedulerViewType m_SchedulerViewType;        // 일간, 주간 구분
        public DateTime m_SelectedDate { get; set; }        // 선택된 날자
        /// <summary>
        /// Key of the schedules row being edited. SetInformation sets it from the appointment's
        /// "nidx" field and btnCopy_Click falls back to getNidx. It feeds the start_date lookup and
        /// the copy queries.
        /// </summary>
        private int nidx = 0;                                 // 스케줄관리화면에서 더블클릭한 값
        /// <summary>
        /// When m_apt is null and this is positive, the window loads that row through
        /// SetInformation_List. DbUpdate and btnDel_Click take the row path whenever it is
        /// non-zero.
        /// </summary>
        public int getNidx { get; set; }        // 수정할 nidx
        /// <summary>
        /// One-row result of SetInformation_List. SyncDataTable and DbUpdate edit and save Rows[0]
        /// of it.
        /// </summary>
        private DataTable m_dtTable = null;

        public ScheduleSaveWindow(SaveMode _savemode)
        {
            // Creates the named XAML controls. Every control reference below depends on this call.
            this.InitializeComponent();
            m_saveMode = _savemode;
            this.m_RadioCycleArr = new RadioButton[] { radioNone, radioEachWeek, radioEachMonth, radioEachYear, radioPeriod, radioEachDay };
            m_dbObject = new SchedulesTable(GVar.Db);
            // The settings are keyed by this window's type name, so the stored charge choice
            // belongs to this window class.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

            // Copying needs an existing row, so the copy button and its term panel are collapsed
            // unless the window opens in EDIT mode.
            if (_savemode != SaveMode.EDIT)
            {
                btnCopy.Visibility = Visibility.Collapsed;
                DockPanelCopyTerm.Visibility = Visibility.Collapsed;

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load handler refuses, the window closes before any field is filled.
            if (false == GMod.WindowLoadedCommon(this, m_cfgForm)) { this.Close(); return; }
            // The type list is filled before SetInformation assigns cmbType.Text, so a stored type
            // can match one of the items.
            FillComboBoxUtil.Fill(cmbType, SchedulesTable.GetFillComboBoxDataType(), FillComboBoxUtil.TopItemType.MANUAL);

            switch (m_saveMode)
			{
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』 " + m_SelectedDate.ToString("yyyy-MM-dd");
                    txtHour.Tag = txtHour.Text = DateTime.Now.Hour.ToString(); ;
                    txtMinute.Tag = txtMinute.Text = DateTime.Now.Minute.ToString();
                    chkTime.Tag = chkTime.IsChecked = true;
                    // In Day view the selected date carries the clicked time slot, so a slot at
                    // 14:30 gives "14" and "30". Other views use the current clock. Either branch
                    // replaces the unpadded values set just above with two-digit text.
                    if (m_SchedulerViewType == SchedulerViewType.Day)
                    {
                        txtHour.Tag = txtHour.Text = m_SelectedDate.ToString("HH");
                        txtMinute.Tag = txtMinute.Text = m_SelectedDate.ToString("mm");
                    }
                    else
                    {
                        txtHour.Tag = txtHour.Text = DateTime.Now.ToString("HH");
                        txtMinute.Tag = txtMinute.Text = DateTime.Now.ToString("mm");
                    }

                    break;

                // Hour and minute start at "00" with no Tag. The SetInformation calls at the end
                // of this method fill both Text and Tag when a start time is stored.
                case SaveMode.EDIT:
                    this.Title += "- 『수정』 " + m_SelectedDate.ToString("yyyy-MM-dd");
                    txtHour.Text = "00";
                    txtMinute.Text = "00";
                    btnDel.IsEnabled = true;
                    break;
            }

            // Default cycle. SetInformation or SetInformation_List overrides it when a record is
            // loaded.
            radioNone.IsChecked = true;
            List<KeyValuePair<int, string>> charge = new List<KeyValuePair<int, string>>();
            {
                // Each key equals its list position, and that position is the SelectedIndex
                // meaning used on save. 0 stores neither ocode nor charge_code, 1 stores the
                // office code and 2 stores the user code.
                charge.Add(new KeyValuePair<int, string>(0, "전체공용"));
                charge.Add(new KeyValuePair<int, string>(1, "사업장용"));
                charge.Add(new KeyValuePair<int, string>(2, "개인용"));
            }
            cmbCharge.ItemsSource = charge;

            // Restores the last charge choice, which Window_Closing saves as SelectedIndex text.
            int nOffice_Id = int.Parse(m_cfgForm.GetValue("스케줄_유저구분", "0"));
            // The Tag holds the same index so IsChanged sees no change. A non-null Tag also tells
            // Window_Closing that loading got this far.
            cmbCharge.Tag = cmbCharge.SelectedIndex = nOffice_Id;

            // The appointment path needs a "cycle" custom field. Without an appointment, a
            // positive getNidx loads the row instead. Otherwise the fields keep the defaults set
            // above.
            if (m_apt != null && m_apt.CustomFields["cycle"] != null)
            {
                SetInformation(m_apt);
            }
            else if (m_apt == null && getNidx > 0)
            {
                SetInformation_List(getNidx);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only a close that did not follow a successful save or delete, and that happens after
            // loading reached the charge box, can ask to discard changes.
            if (DialogResult != true && cmbCharge.Tag != null)
            {
                if (this.IsChanged() == true &&
                MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE, "닫기 확인") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // The charge choice is stored on every close that is not cancelled, including after a
            // save.
            m_cfgForm.SetValue("스케줄_유저구분", cmbCharge.SelectedIndex.ToString());
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// Each control is compared with the baseline stored in its Tag, and the first difference
        /// returns true. The subject and body boxes use IsModified instead.
        /// </summary>
        private bool IsChanged()
        {
            if (m_saveMode != SaveMode.EDIT) return false;  // 수정 모드가 아니라면 항상 false 다.

            if (this.txtSubject.IsModified == true) { return true; }      // 제목
            if (this.cmbType.Tag.ToString() != cmbType.Text) { return true; }
            // The Tag is the boxed int assigned during loading, so the cast matches it directly.
            if ((int)cmbCharge.Tag != cmbCharge.SelectedIndex) { return true; }
            if (bool.Parse(this.chkTime.Tag.ToString()) != this.chkTime.IsChecked) { return true; }
            if (this.txtHour.Tag.ToString() != this.txtHour.Text) { return true; }       // 시간
            if (this.txtMinute.Tag.ToString() != this.txtMinute.Text) { return true; }       // 시간
            if (bool.Parse(this.radioNone.Tag.ToString()) != this.radioNone.IsChecked) { return true; }     // 주기
            if (bool.Parse(this.radioEachWeek.Tag.ToString()) != this.radioEachWeek.IsChecked) { return true; }     // 주기
            if (bool.Parse(this.radioEachMonth.Tag.ToString()) != this.radioEachMonth.IsChecked) { return true; }     // 주기
            if (bool.Parse(this.radioEachYear.Tag.ToString()) != this.radioEachYear.IsChecked) { return true; }     // 주기
            if (bool.Parse(this.radioPeriod.Tag.ToString()) != this.radioPeriod.IsChecked) { return true; }     // 주기
            if (bool.Parse(this.radioEachDay.Tag.ToString()) != this.radioEachDay.IsChecked) { return true; }     // 주기
            if (this.txtBody.IsModified == true) { return true; }      // 내용
            if (bool.Parse(this.chkHidden.Tag.ToString()) != chkHidden.IsChecked) { return true; }      // 종결여부
            if (this.txtPeriod.Tag.ToString() != this.txtPeriod.Text) { return true; }

            return false;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 and F4 with no modifier keys act as the save and delete buttons. e.Handled keeps
            // the key from reaching the focused control.
            switch (e.Key)
            {
                case Key.F2:
                    if (ModifierKeys.None == e.KeyboardDevice.Modifiers)
                    {
                        ControlsUtil.PerformClick(this.btnSave);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (ModifierKeys.None == e.KeyboardDevice.Modifiers)
                    {
                        ControlsUtil.PerformClick(this.btnDel);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Input rights are checked under the schedule management screen's type name, not this
            // window's. Without them the window closes once it has first rendered.
            Type t = Type.GetType("Fenvonix.ScheduleManageUC");
            if (false == GVar.Auth.CheckAuth(t.Name, AuthorityType.INPUT, false, true))
            {
                this.Close(); return;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // [참고] Focus는 focus를 받을 수 있는 상태에서만 이동가능하다. 그러므로 Focus를 이동시키지 않았을 경우 강제로 이동 시킨다.
            if (this.btnSave.IsFocused == false) { this.btnSave.Focus(); }        // 제일 먼저 포커스를 위임해서 모든 컨트롤들의 키이벤트가 발생되도록 한다.

            // Checks run in order: subject, then body, then period. The first failure shows its
            // message and returns, leaving the window open.
            if (this.txtSubject.Text == string.Empty)
            {
                MsgBox.ShowExclamation("제목이 입력되지 않았습니다.", "스케줄 저장");
                return;
            }

            if (this.txtBody.Text == string.Empty)
            {
                MsgBox.ShowExclamation("내용이 입력되지 않았습니다.", "스케줄 저장");
                return;
            }

            // An empty or non-numeric period and a negative number each get a message.
            int nPeriod;
            // "12" and "0" pass. An empty text or "1.5" fails here, and "-3" fails at the next
            // check.
            if (false == int.TryParse(this.txtPeriod.Text.ToString(), out nPeriod))
            {
                MsgBox.ShowExclamation("개월주기값이 입력되지 않았거나 숫자가 아닙니다.", "스케줄 저장");
                return;
            }
            if (nPeriod < 0)
            {
                MsgBox.ShowExclamation("(-) 개월주기값은 입력이 불가합니다.", "스케줄 저장");
                return;
            }

            // Stays false if the mode is neither ADDNEW nor EDIT, which leads to the failure
            // message.
            bool isSucc = false;

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    isSucc = this.DbInsert();
                    break;

                case SaveMode.EDIT:
                    isSucc = this.DbUpdate();
                    break;
            }

            // On failure the window stays open. DialogResult is set only after success, which
            // closes the dialog and skips the unsaved prompt in Window_Closing.
            if (isSucc == true) { FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, false, 1000); }
            else { MessageBox.Show(Properties.Resources.MSG_SAVE_FAIL); return; }

            this.DialogResult = true;
        }

        private bool DbInsert()
        {
            // Copies the form into m_apt first, so Start, subject and custom fields reflect what
            // the user entered.
            SyncAppointment();
            int ocode = 0;
            int charge_code = 0;
            // Maps the charge choice to codes. Index 0 leaves both at 0, 1 uses the login office
            // code and 2 uses the login user code.
            if (cmbCharge.SelectedIndex == 1)
            {
                ocode = GVar.LoginUser.OfficeCode;
            }
            else if (cmbCharge.SelectedIndex == 2)
            {
                charge_code = GVar.LoginUser.UserCode;
            }

            if (chkTime.IsChecked == true)
            {
                m_apt.End = m_apt.Start.AddHours(int.Parse(txtHour.Text));
                m_apt.End = m_apt.Start.AddMinutes(int.Parse(txtMinute.Text));
                // Start is m_SelectedDate as set by SyncAppointment, moved forward by the entered
                // hour and minute. A midnight date with "09" and "30" becomes 09:30.
                m_apt.Start = m_apt.Start.AddHours(int.Parse(txtHour.Text));
                m_apt.Start = m_apt.Start.AddMinutes(int.Parse(txtMinute.Text));
            }

            if (false == m_dbObject.DBInsert(m_apt, ocode, charge_code)) { return false; }
            
            return true;
        }

        /// <summary>
        /// Writes the form values into m_apt and the custom fields that SchedulesTable reads for
        /// insert and update.
        /// </summary>
        private void SyncAppointment()
        {
            m_apt.AllDay = true;      // 항상 ALLDAY 로 지정
            // Start carries only the selected date's value. The time of day goes separately into
            // start_time as text.
            m_apt.Start = m_SelectedDate;

            m_apt.Subject = this.txtSubject.Text;
            m_apt.Description = this.txtBody.Text;

            if (chkTime.IsChecked == true) { m_apt.CustomFields["start_time"] = txtHour.Text + ":" + txtMinute.Text; }      // "HH:mm"
            else { m_apt.CustomFields["start_time"] = string.Empty; }
            m_apt.CustomFields["schedule_type"] = this.cmbType.Text;        // "업무" 또는 "일과"
            m_apt.CustomFields["period"] = this.txtPeriod.Text;
            // Cycle codes are None 0, Week 1, Month 2, Year 3, Period 4 and Day 5, the same
            // mapping SetInformation reads back. If no radio is checked, the field keeps its
            // previous value.
            if (this.radioNone.IsChecked == true) { m_apt.CustomFields["cycle"] = 0; }
            else if (this.radioEachWeek.IsChecked == true) { m_apt.CustomFields["cycle"] = 1; }
            else if (this.radioEachMonth.IsChecked == true) { m_apt.CustomFields["cycle"] = 2; }
            else if (this.radioEachYear.IsChecked == true) { m_apt.CustomFields["cycle"] = 3; }
            else if (this.radioPeriod.IsChecked == true) { m_apt.CustomFields["cycle"] = 4; }
            else if (this.radioEachDay.IsChecked == true) { m_apt.CustomFields["cycle"] = 5; }
            // Resyncs the period panel, because assigning cycle state in code raises no Click
            // event.
            SetRadioEvent();

            // Only the personal choice writes charge_code here. The other choices leave the
            // appointment's existing value.
            if (cmbCharge.SelectedIndex == 2)
            {
                m_apt.CustomFields["charge_code"] = GVar.LoginUser.UserCode;
            }

            // For a repeating cycle (code above 0), the start_date stored for row nidx is copied
            // into the appointment when that row is found. Otherwise the field is left as it was.
            if (GMod.ConvertToInt(m_apt.CustomFields["cycle"].ToString()) > 0)
            {
                DataRow dr = GVar.Db.GetDataRow("SELECT start_date FROM schedules WHERE nidx = " + this.nidx);
                if (dr != null && dr.Table.Rows.Count > 0)
                { m_apt.CustomFields["start_date"] = dr["start_date"].ToString(); }
            }

            // DbUpdate casts this field straight to bool, so it has to be stored as a bool.
            m_apt.CustomFields["hidden"] = chkHidden.IsChecked.Value;
        }

        private bool DbUpdate()
        {
            // A zero getNidx means the record came in as an appointment. Otherwise the loaded row
            // in m_dtTable is synced and saved.
            if (this.getNidx == 0)
            {
                SyncAppointment();
            }
            else
            {
                SyncDataTable();
            }

            int ocode = 0;
            int charge_code = 0;
            if (cmbCharge.SelectedIndex == 1)
            {
                ocode = GVar.LoginUser.OfficeCode;
            }
            else if (cmbCharge.SelectedIndex == 2)
            {
                charge_code = GVar.LoginUser.UserCode;
            }

            if (this.getNidx == 0)
            {
                // SetInformation_List prefixes "[종결] " to hidden subjects for display only. The
                // prefix is removed before saving so it never reaches the database.
                if ((bool)m_apt.CustomFields["hidden"] == true && m_apt.Subject.Contains("[종결] "))
                {
                    m_apt.Subject = m_apt.Subject.Replace("[종결] ", "");
                }
                if (false == m_dbObject.DBUpdate(m_apt, ocode, charge_code)) { return false; }      // DB에 Update
            }
            else
            {
                // Same prefix removal for the row path. SyncDataTable has stored hidden as a bool,
                // which the cast needs.
                if ((bool)m_dtTable.Rows[0]["hidden"] == true && m_dtTable.Rows[0]["subject"].ToString().Contains("[종결] "))
                {
                    m_dtTable.Rows[0]["subject"] = m_dtTable.Rows[0]["subject"].ToString().Replace("[종결] ", "");
                }
                // The codes worked out from the charge choice replace whatever SyncDataTable put
                // in these columns. The current user is recorded as the updater.
                m_dtTable.Rows[0]["ocode"] = ocode;
                m_dtTable.Rows[0]["charge_code"] = charge_code;
                m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
                m_dtTable.AcceptChanges();
                if (false == m_dbObject.UpdateRow(m_dtTable.Rows[0])) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Fills the controls from an appointment and stores each value in the control's Tag, so
        /// IsChanged compares against the record as it was loaded.
        /// </summary>
        public bool SetInformation(Appointment _apt)
        {
            bool isSuccess = false;
            if (_apt == null) return isSuccess;
            this.txtSubject.Text = _apt.Subject;
            this.txtBody.Text = _apt.Description;
            this.cmbType.Tag = this.cmbType.Text = _apt.CustomFields["schedule_type"].ToString();
            this.txtPeriod.Tag = this.txtPeriod.Text = _apt.CustomFields["period"].ToString();

            // Codes 0 to 5 pick a radio. Any other value leaves the radio checked during loading.
            int nCycle = int.Parse(_apt.CustomFields["cycle"].ToString());
            if (nCycle == 0) { this.radioNone.Tag = this.radioNone.IsChecked = true; }
            else if (nCycle == 1) { this.radioEachWeek.Tag = this.radioEachWeek.IsChecked = true; }
            else if (nCycle == 2) { this.radioEachMonth.Tag = this.radioEachMonth.IsChecked = true; }
            else if (nCycle == 3) { this.radioEachYear.Tag = this.radioEachYear.IsChecked = true; }
            else if (nCycle == 4) { this.radioPeriod.Tag = this.radioPeriod.IsChecked = true; }
            else if (nCycle == 5) { this.radioEachDay.Tag = this.radioEachDay.IsChecked = true; }
            SetRadioEvent();

            // The codes are compared as text with "0". For example, ocode "5" with charge_code "0"
            // selects index 1, the office choice.
            if (_apt.CustomFields["ocode"].ToString() == "0")
            {
                if (_apt.CustomFields["charge_code"].ToString() != "0")
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 2;
                }
                else
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 0;
                }
            }
            else
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 1;
            }

            // This block sets the index again and its result is the one that stays. A non-zero
            // charge_code gives 2, otherwise a non-zero ocode gives 1, otherwise 0.
            if (_apt.CustomFields["charge_code"].ToString() == "0")
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 0;
                if (_apt.CustomFields["ocode"].ToString() != "0")
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 1;
                }
            }
            else
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 2;
            }

            // Kept for the start_date lookup in SyncAppointment and for copying.
            nidx = GMod.ConvertToInt(_apt.CustomFields["nidx"].ToString());     // nidx의 값을 클래스 변수로 넣어 줌
            if (_apt.CustomFields["start_time"].ToString() != string.Empty)
            {
                // A stored value such as "09:30" parses as a time on the current day. Only its
                // hour and minute are shown.
                DateTime dt = DateTime.Parse(_apt.CustomFields["start_time"].ToString());
                this.txtHour.Tag = this.txtHour.Text = dt.ToString("HH");
                this.txtMinute.Tag = this.txtMinute.Text = dt.ToString("mm");
                // The time box is ticked only when the stored row also has a non-empty start_time.
                // Otherwise chkTime keeps its default.
                if (nidx > 0)
                {
                    DataRow dr = GVar.Db.GetDataRow("SELECT start_time FROM schedules WHERE nidx = " + nidx);
                    if (dr != null && dr.Table.Rows.Count > 0 && dr["start_time"].ToString() != string.Empty)
                    {
                        this.chkTime.Tag = this.chkTime.IsChecked = true;
                    }
                }
            }
            // SyncAppointment later uses this as the date to save.
            m_SelectedDate = _apt.Start;
            // bool.Parse accepts only "True" or "False" text, ignoring case.
            this.chkHidden.Tag = this.chkHidden.IsChecked = bool.Parse(_apt.CustomFields["hidden"].ToString());
            return isSuccess;
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            Type t = Type.GetType("Fenvonix.ScheduleManageUC");
            // Delete rights are checked on each click. Without them the window closes.
            if (false == GVar.Auth.CheckAuth(t.Name, AuthorityType.DEL, false, true)) { this.Close(); return; }
            if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_DEL_YN, "스케줄 삭제", true) == MessageBoxResult.No) return;

            // An appointment is deleted by its own "nidx" field. A record loaded through the list
            // is deleted by getNidx.
            if (m_apt != null && getNidx == 0)
            {
                if (false == m_dbObject.DeleteRow(m_apt.CustomFields["nidx"].ToString()))
                {
                    FloatMsg.Show(Properties.Resources.MSG_DEL_FAIL, false, 1000); return;
                }
            }
            else
            {
                if (false == m_dbObject.DeleteRow(this.getNidx.ToString()))
                {
                    FloatMsg.Show(Properties.Resources.MSG_DEL_FAIL, false, 1000); return;
                }
            }
            FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, false, 1000);
            // The dialog closes only after a successful delete. On failure the message shows and
            // the window stays open.
            this.DialogResult = true;
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // A row loaded through the list never sets nidx, so its getNidx is used instead.
            if(this.nidx == 0 && this.getNidx > 0)
            {
                this.nidx = this.getNidx;
            }
            // Only a stored row can be copied. With no key the click does nothing.
            if (this.nidx > 0)
            {
                string msg = string.Format("{0}", Properties.Resources.MSG_COPY_YN);
                if (MsgBox.ShowYesNo(this, msg, "복사") == MessageBoxResult.No) return;

                if(chkMultiCopy.IsChecked == true)
                {
                    // The first two entries of the returned list are read as the first and last
                    // day of the range.
                    List<DateTime> lst_date = InputBox.ShowDate2(this.Owner, "복사할 날짜를 선택하세요.", DateTime.Now, "스케줄 복사");
                    if (lst_date == null) return;
                    string query = string.Empty;
                    query = @" SELECT ocode, start_time, subject, `note`, cycle, charge_code, `type`, period ";
                    query += @" FROM schedules WHERE nidx = " + this.nidx;
                    DataTable dt = GVar.Db.GetDataTable(query);

                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        query = string.Empty;
                        query = " INSERT INTO schedules ( ocode, start_date, start_time, subject, `note`,  cycle, charge_code, type, period, data_created, data_creator, data_updated, data_updater )";
                        query += " VALUES ";
                        string values = "";

                        DateTime batchDate = lst_date[0];
                        // A range from the 1st to the 3rd gives 2 days. The loop then runs for i =
                        // 0, 1 and 2, producing three rows in one INSERT with commas between the
                        // tuples. An end before the start gives negative days and only the failure
                        // message.
                        TimeSpan tSpan = lst_date[1] - batchDate;
                        if (tSpan.Days >= 0)
                        {
                            for (int i = 0; i <= tSpan.Days; i++)
                            {
                                // Text columns pass through EscapeSql inside quotes. Numeric
                                // columns are written as read from the source row. Creation and
                                // update times use NOW() and the current user code.
                                values += "(" + dr["ocode"]?.ToString() + ", '" + batchDate.AddDays(i).ToString("yyyy-MM-dd") + "', '" + EscapeSql(dr["start_time"]?.ToString()) + "', '" + EscapeSql(dr["subject"].ToString().Replace("[종결]", ""));
                                values += "', '" + EscapeSql(dr["note"]?.ToString()) + "', " + dr["cycle"]?.ToString() + ", " + dr["charge_code"]?.ToString() + ", '" + EscapeSql(dr["type"]?.ToString()) + "'," + dr["period"]?.ToString() + ", NOW(), " + GVar.LoginUser.UserCode.ToString() + ", NOW(), " + GVar.LoginUser.UserCode.ToString() + " ) ";
                                if (i < tSpan.Days)
                                    values += ", ";
                            }
                            query += values;
                            // The window closes only when at least one row was inserted.
                            if (GVar.Db.ExecuteNonQuery(query) > 0)
                            {
                                FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, false, 1000);
                                this.DialogResult = true;
                            }
                        }
                        else
                        {
                            FloatMsg.Show(Properties.Resources.MSG_SAVE_FAIL, false, 1000);
                        }
                    }
                    // Returns so the single-date copy below does not also run.
                    return;
                }
                // Copies the row once to the chosen date, using the same columns and escaping as
                // the range copy.
                DateTime? date = InputBox.ShowDate(this.Owner, "복사할 날짜를 선택하세요.", DateTime.Now, "스케줄 복사");
                if (date == null) return;
                string query2 = string.Empty;
                query2 = @" SELECT ocode, start_time, subject, `note`, cycle, charge_code, `type`,  period";
                query2 += @" FROM schedules WHERE nidx = " + this.nidx;
                DataTable dt2 = GVar.Db.GetDataTable(query2);

                if (dt2.Rows.Count > 0)
                {
                    DataRow dr = dt2.Rows[0];
                    query2 = string.Empty;
                    query2 = " INSERT INTO schedules ( ocode, start_date, start_time, subject, `note`,  cycle, charge_code, type, period, data_created, data_creator, data_updated, data_updater )";
                    query2 += " VALUES (";                    
                    query2 +=  dr["ocode"]?.ToString() + ", '" + ((DateTime)date).ToString("yyyy-MM-dd") + "', '" + EscapeSql(dr["start_time"]?.ToString()) + "', '" + EscapeSql(dr["subject"].ToString().Replace("[종결]", ""));
                    query2 += "', '" + EscapeSql(dr["note"]?.ToString()) + "', " + dr["cycle"]?.ToString() + ", " + dr["charge_code"]?.ToString() + ", '" + EscapeSql(dr["type"]?.ToString()) + "'," + dr["period"]?.ToString() + ", NOW(), "+ GVar.LoginUser.UserCode.ToString() + ", NOW(), " + GVar.LoginUser.UserCode.ToString() + " ) ";
                    if (GVar.Db.ExecuteNonQuery(query2) > 0)
                    {
                        FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, false, 1000);
                        this.DialogResult = true;
                    }
                }
            }
        }

        // SQL 문자열 리터럴에 넣을 값의 특수문자 처리
        private static string EscapeSql(string _value)
        {
            // Null becomes empty text. Backslashes are doubled and single quotes doubled, so It's
            // becomes It''s and a\b becomes a\\b.
            if (_value == null) return string.Empty;
            return _value.Replace("\\", "\\\\").Replace("'", "''");
        }

        private void radioEvent_Click(object sender, RoutedEventArgs e)
        {
            SetRadioEvent();
        }

        /// <summary>
        /// The period input panel shows only for the Period cycle. Code that sets cycle state calls
        /// this directly, because setting IsChecked does not raise Click.
        /// </summary>
        private void SetRadioEvent()
        {
            if (this.radioPeriod.IsChecked == true)
            {
                this.dcp_period.Visibility = Visibility.Visible;
            }
            else
            {
                this.dcp_period.Visibility = Visibility.Collapsed;
            }
        }

        // 스케줄관리 화면에서 목록(LIST)로 보기쪽 처리를 위해서
        public bool SetInformation_List(int _nidx)
        {
            bool isSuccess = false;
            string query = string.Empty;

            // Keys of zero or below load nothing and leave the fields as they are.
            if (_nidx <= 0) return isSuccess;

            query = @" SELECT nidx, ocode, start_date, start_time, note, ";
            // Hidden rows get a "[종결] " prefix on the subject. DbUpdate removes that prefix before
            // saving.
            query += @" CASE WHEN hidden = 1 THEN CONCAT('[종결] ', subject) ELSE subject END AS subject, ";
            query += @" hidden, cycle, charge_code, type, period, ";
            query += @" data_updated, data_updater";
            query += @" FROM schedules ";
            query += @" WHERE nidx = " + _nidx;

            // The table is kept for SyncDataTable and DbUpdate. A null or empty result leaves the
            // form unchanged.
            m_dtTable = GVar.Db.GetDataTable(query);
            if (m_dtTable == null || m_dtTable.Rows.Count == 0) { return isSuccess; }

            DataRow dr = m_dtTable.Rows[0];
            this.txtSubject.Text = dr["subject"].ToString();
            this.txtBody.Text = dr["note"].ToString();
            this.cmbType.Tag = this.cmbType.Text = dr["type"].ToString();
            this.txtPeriod.Tag = this.txtPeriod.Text = dr["period"].ToString();

            int nCycle = int.Parse(dr["cycle"].ToString());
            if (nCycle == 0) { this.radioNone.Tag = this.radioNone.IsChecked = true; }
            else if (nCycle == 1) { this.radioEachWeek.Tag = this.radioEachWeek.IsChecked = true; }
            else if (nCycle == 2) { this.radioEachMonth.Tag = this.radioEachMonth.IsChecked = true; }
            else if (nCycle == 3) { this.radioEachYear.Tag = this.radioEachYear.IsChecked = true; }
            else if (nCycle == 4) { this.radioPeriod.Tag = this.radioPeriod.IsChecked = true; }
            else if (nCycle == 5) { this.radioEachDay.Tag = this.radioEachDay.IsChecked = true; }
            SetRadioEvent();

            if (dr["note"].ToString() == "0")
            {
                if (dr["charge_code"].ToString() != "0")
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 2;
                }
                else
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 0;
                }
            }
            else
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 1;
            }

            // As in SetInformation, this final block decides the charge index: a non-zero
            // charge_code gives 2, otherwise a non-zero ocode gives 1, otherwise 0.
            if (dr["charge_code"].ToString() == "0")
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 0;
                if (dr["ocode"].ToString() != "0")
                {
                    this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 1;
                }
            }
            else
            {
                this.cmbCharge.Tag = this.cmbCharge.SelectedIndex = 2;
            }

            // Unlike the appointment path, any non-empty start_time here ticks the time box
            // without a second query.
            if (dr["start_time"].ToString() != string.Empty)
            {
                DateTime dt = DateTime.Parse(dr["start_time"].ToString());
                this.txtHour.Tag = this.txtHour.Text = dt.ToString("HH");
                this.txtMinute.Tag = this.txtMinute.Text = dt.ToString("mm");
                this.chkTime.Tag = this.chkTime.IsChecked = true;
            }
            // Becomes the date shown in the title and used when saving.
            m_SelectedDate = DateTime.Parse(dr["start_date"].ToString());
            this.chkHidden.Tag = this.chkHidden.IsChecked = bool.Parse(dr["hidden"].ToString());

            return isSuccess;
        }

        // Update문 준비전
        private void SyncDataTable()
        {
            // Returns when no row has been loaded.
            if (m_dtTable == null) return;
            DataRow dr = m_dtTable.Rows[0];

            dr["subject"] = this.txtSubject.Text;
            dr["note"] = this.txtBody.Text;

            // The time is stored as the two boxes joined with a colon, so "09" and "30" give
            // "09:30". It is empty when the time box is unticked.
            if (chkTime.IsChecked == true) { dr["start_time"] = txtHour.Text + ":" + txtMinute.Text; }
            else { dr["start_time"] = string.Empty; }
            dr["type"] = this.cmbType.Text;
            dr["period"] = this.txtPeriod.Text;
            // Same cycle codes as SyncAppointment and SetInformation_List, so a saved row reloads
            // with the same radio checked.
            if (this.radioNone.IsChecked == true) { dr["cycle"] = 0; }
            else if (this.radioEachWeek.IsChecked == true) { dr["cycle"] = 1; }
            else if (this.radioEachMonth.IsChecked == true) { dr["cycle"] = 2; }
            else if (this.radioEachYear.IsChecked == true) { dr["cycle"] = 3; }
            else if (this.radioPeriod.IsChecked == true) { dr["cycle"] = 4; }
            else if (this.radioEachDay.IsChecked == true) { dr["cycle"] = 5; }
            SetRadioEvent();

            if (cmbCharge.SelectedIndex == 2)
            {
                dr["charge_code"] = GVar.LoginUser.UserCode;
            }

            if (GMod.ConvertToInt(dr["cycle"].ToString()) > 0)
            {
                DataRow dr1 = GVar.Db.GetDataRow("SELECT start_date FROM schedules WHERE nidx = " + this.nidx);
                if (dr1 != null && dr1.Table.Rows.Count > 0)
                { dr["start_date"] = dr1["start_date"].ToString(); }
            }

            // Stored as a bool because DbUpdate casts this column straight to bool.
            dr["hidden"] = chkHidden.IsChecked.Value;
        }
    }//CLASS_END
}//NAMESPACE_END
