/*
 * Edits one fix_setting record in a dialog that runs in add-new or edit mode. On load it reads the
 * record for Code into a one-row DataTable, seeds defaults for a new row, and copies the row into
 * the controls. On save, AssignData copies the controls back into the row, IsValid checks them,
 * and DbInsert or DbUpdate writes the row. CallerHandler is then told the Code. Rows[0] is the
 * only row every method touches, and its RowState, reset by AcceptChanges after defaults, decides
 * whether closing warns about unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Input;

using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// FixSettingSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixSettingSaveWindow : Window
    {
        /// <summary>
        /// Set to "-1" by the constructor and read in Window_Loaded. After a successful insert it
        /// holds the new record's code, and ContinueAddNew resets it to "-1".
        /// </summary>
        public string Code { get; set; }  // 화면 시작시에 설정해 준다. 신규등록시 -1, 수정시 코드값
        /// <summary>
        /// Read only in Window_Loaded. The continue-saving checkbox appears only when this is true
        /// and the mode is ADDNEW.
        /// </summary>
        public bool IsShowContinue { private get; set; }

        /// <summary>
        /// Creates new rows, validates input and performs the insert or update, using the shared
        /// GVar.Db connection.
        /// </summary>
        private FixSettingTable m_dbObject;
        /// <summary>
        /// Filled by LoadDataTable. Every later method reads and writes Rows[0] of this table.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Settings keyed by this class name, used for window state and the remembered
        /// continue-saving choice.
        /// </summary>
        private IConfigManager m_cfgForm;

        /// <summary>
        /// Fixed at construction. It selects the title, the defaults, and whether saving inserts or
        /// updates.
        /// </summary>
        private SaveMode m_saveMode;
        /// <summary>
        /// Invoked after each successful save with Code and the mode.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        // 그룹박스 체크박스 컨트롤 인스턴스를 배열로 받음
        private System.Windows.Controls.CheckBox[] dayCheckBoxes;

        public FixSettingSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();
            m_saveMode = _saveMode;
            m_dbObject = new FixSettingTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

            this.Code = "-1";

            // Array index equals the N of column dayN, so dayCheckBoxes[0] pairs with day0, the
            // one day new records leave unchecked.
            dayCheckBoxes = new System.Windows.Controls.CheckBox[] { chkDay0, chkDay1, chkDay2, chkDay3, chkDay4, chkDay5, chkDay6 };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 윈도우 Loaded 이후에 실행되어야 하는 내용 수행
            if (GMod.WindowLoadedCommon(this, m_cfgForm)== false)
            {
                // Stops loading when the shared setup refuses the window.
                Close();
                return;
            }

            // Caps name and remarks input at 100 characters.
            txtName.MaxLength = 100;
            txtRemarks.MaxLength = 100;
            
            // fix_setting 레코드 읽어오기
            if (LoadDataTable(Code) == false)
            {
                Close();
                return;
            }

            // 창 타이틀 & 기본값 설정 
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // Adds the blank row that the defaults below fill in.
                    m_dbObject.GetNewRow(m_dtTable);

                    // New records default to 09:00 to 18:00, with 30-minute slots, and not hidden.
                    m_dtTable.Rows[0]["start_time"] = "09:00";
                    m_dtTable.Rows[0]["end_time"] = "18:00";
                    m_dtTable.Rows[0]["interval"] = 30;
                    m_dtTable.Rows[0]["hidden"] = 0;

                    // 기본값 영업일 체크박스는 일요일 제외하고 체크
                    for (int i = 0; i < 7; i++)
                    {
                        string colName = "day" + i;
                        if (i == 0)
                            m_dtTable.Rows[0][colName] = 0;
                        else
                            m_dtTable.Rows[0][colName] = 1;
                    }
                    // Makes the defaults the unchanged baseline, so closing without edits does not
                    // ask about unsaved changes.
                    m_dtTable.Rows[0].AcceptChanges();

                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    break;
            }

            // 콤보박스 초기화
            InitComboBox();

            // RefreshData
            if (RefreshData() == false)
            {
                Close();
                return;
            }

            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                chkContinueSave.Visibility = Visibility.Visible;
                // The setting is stored as a bool's string. Only "False" or a missing setting
                // leaves the box unchecked.
                if (m_cfgForm.GetValue(chkContinueSave.Name, false.ToString()) == false.ToString())
                    chkContinueSave.IsChecked = false;
                else
                    chkContinueSave.IsChecked = true;
            }
            else
            {
                chkContinueSave.Visibility = Visibility.Collapsed;
            }
            txtName.Focus();
        }

        // 콤보박스 초기화 
        private void InitComboBox()
        {

            // 예약 시간 DropDownButton 항목 세팅
            cmbInterval.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric;
            // Numeric mask with format d keeps the interval a whole number of minutes.
            cmbInterval.Mask = "d";
            cmbInterval.MaskUseAsDisplayFormat = true;

            // Offered intervals in minutes. A chosen item is held in EditValue as a string.
            List<string> li = new List<string>()
            {
                "15", "30", "60"
            };
            cmbInterval.ItemsSource = li;
        }

        /// <summary>
        /// The check is skipped when DialogResult is true, which is the state after a completed
        /// save.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Modify관련 메시지 처리 
            if (this.DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                // Copies the controls into the row first, because the warning below depends on the
                // row's RowState after that copy.
                AssignData();   // DB의 DataTable에 입력된 데이터를 실어보낸다.

                if (m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // 윈도우 창 상태 및 위치 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
            return;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with no modifier keys acts as the save button. Marking the key handled stops
            // further processing.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == 0)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // After rendering, closes the window if the logged-in user lacks input rights for the
            // checked key.
            if (GVar.Auth.CheckAuth("EventPriceManageUC", AuthorityType.INPUT, false, true, true) == false)
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// Parses the code as an integer before building the SQL, so only a number reaches the
        /// where clause. Non-numeric text returns false, and Window_Loaded then closes the window.
        /// </summary>
        private bool LoadDataTable(string _Code)
        {
            int code;
            if (int.TryParse(_Code, out code) == false)
            {
                return false;
            }

            // fix_setting 레코드 읽어오기
            string sql = @"select a.code, a.name, a.start_time, a.end_time, a.interval, a.interval_cnt, a.remarks, a.hidden, ";
            sql += " a.data_creator, a.data_created, a.data_updater, a.data_updated, ";
            sql += " a.day0, a.day1, a.day2, a.day3, a.day4, a.day5, a.day6, ";
            // Both employee joins are left joins, so a record whose creator or updater code
            // matches no employee still loads, with a null name.
            sql += " b.name AS data_updater_name, c.name AS data_creator_name from fix_setting as a";
            sql += " left join employees as b on a.data_updater=b.code";
            sql += " left join employees as c on a.data_creator=c.code";
            sql += " where a.code = " + code;
            m_dtTable = GVar.Db.GetDataTable(sql, true, false);

            if (m_dtTable == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies Rows[0] into the controls. In the code shown it always returns true.
        /// </summary>
        private bool RefreshData()
        {
            DataRow row = m_dtTable.Rows[0];

            txtName.Text = row["name"].ToString();

            // 영업시간
            if (row["start_time"].ToString() == "")
                txtStart_time.Text = "00:00";
            else
                txtStart_time.Text = row["start_time"].ToString();
            if (row["end_time"].ToString() == "")
                txtEnd_time.Text = "00:00";
            else
                txtEnd_time.Text = row["end_time"].ToString();

            // 예약시간
            cmbInterval.EditValue = (row["interval"].ToString() == "0") ? "30" : row["interval"].ToString();// 30분으로 설정되도록 수정
            txtInterval_cnt.Text = row["interval_cnt"].ToString();

            // 비고
            txtRemarks.Text = row["remarks"].ToString();

            // 비공개 여부
            chkHideData.IsChecked = (bool)row["hidden"];

            // Update 모드면 데이터 생산,수정 컨트롤에 데이터 로딩 
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                txtDataCreatorName.Text = row["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
            }

            // 영업일
            for (int i = 0; i < dayCheckBoxes.Length; i++)
            {
                string columName = "day" + i;
                // A null day column leaves its checkbox unchanged, so after ContinueAddNew any day
                // left null keeps the previous record's state.
                if (row[columName] != DBNull.Value)
                {
                    // 테이블에는 숫자로 들어감
                    dayCheckBoxes[i].IsChecked = Convert.ToBoolean(row[columName]);
                }
            }
            return true;
        }

        /// <summary>
        /// 현재 폼의 정보를 m_dtTable로 넘긴다
        /// </summary>
        private bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];            // 데이터 삽입을 위한 row

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // "-1" means no code yet, so the column gets DBNull. DbInsert reads the code back
                // from this column after inserting.
                if (this.Code == "-1")
                    TableBase.ChangedAssign(row, "Code", DBNull.Value);
                else
                    TableBase.ChangedAssign(row, "Code", int.Parse(this.Code));

            }

            TableBase.ChangedAssign(row, "name", txtName.Text);
            // Times are stored as the HH:mm text that GetDealTime cuts from each editor's display.
            TableBase.ChangedAssign(row, "start_time", GetDealTime(1));
            TableBase.ChangedAssign(row, "end_time", GetDealTime(2));
            TableBase.ChangedAssign(row, "interval", Convert.ToString(cmbInterval.EditValue));
            TableBase.ChangedAssign(row, "interval_cnt", txtInterval_cnt.Text);
            TableBase.ChangedAssign(row, "remarks", txtRemarks.Text);
            // hidden takes the nullable checkbox state. The day columns below get a strict bool,
            // where an unset box counts as false.
            TableBase.ChangedAssign(row, "hidden", chkHideData.IsChecked);

            for (int i = 0; i < dayCheckBoxes.Length; i++)
            {
                string columName = "day" + i;
                TableBase.ChangedAssign(row, columName, dayCheckBoxes[i].IsChecked == true);
            }

            return true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Focusing the button moves focus off the current editor so a pending edit can be
            // committed before AssignData reads the controls.
            if (!btnSave.IsFocused)
                btnSave.Focus();

            if (AssignData() == false)
            {
                return;
            }
            if (IsValid() == false)
            {
                // 메시지 처리가 필요하다면 m_dbObject.LastInvalidErrMessage를 넘겨준다.
                return; // 오류발생
            }

            // DB의 Insert/Update 실행
            bool ret = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    ret = DbInsert();
                    break;
                case SaveMode.EDIT:
                    ret = DbUpdate();
                    break;
            }

            // False covers both a failed write and, as the message says, a save with nothing
            // changed.
            if (ret == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", Owner);
            // Caller윈도우에 FormRefresh요구
            if (CallerHandler != null)
                CallerHandler(Code, m_saveMode);

            // In add-new mode with continue checked, the dialog stays open for another record
            // instead of closing.
            if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
            {
                ContinueAddNew();
                return;
            }

            // Setting DialogResult closes the dialog. Because the result is true, the closing
            // handler skips its unsaved prompt.
            this.DialogResult = true;
            return;
        }

        /// <summary>
        /// Unlike Window_Loaded, the fresh row gets 00:00 times and no interval. The form therefore
        /// shows empty values that IsValid rejects until the user fills them in.
        /// </summary>
        private void ContinueAddNew()
        {
            // 저장후에 다시 행추가
            this.Code = "-1";
            // Clearing first keeps the new row at index 0, where every method looks.
            m_dtTable.Rows.Clear();
            m_dbObject.GetNewRow(m_dtTable);

            m_dtTable.Rows[0]["start_time"] = "00:00";
            m_dtTable.Rows[0]["end_time"] = "00:00";
            m_dtTable.Rows[0]["hidden"] = 0;
            // Resets RowState so the fresh row does not count as modified when closing.
            m_dtTable.Rows[0].AcceptChanges();


            if (RefreshData() == false)
            {
                Close();
                return;
            }
            txtName.Focus();
        }

        /// <summary>
        /// Checks in order: table rules, interval, start and end times, then at least one day. The
        /// first failure shows a message and returns false.
        /// </summary>
        private bool IsValid()
        {
            // 폼 안내용 모두 체크
            // 데이터의 Validity Check
            if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                // Focuses the control bound to the failing field, when one is found and focusable.
                Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable == true)
                    ctrl.Focus();
                return false;
            }

            // 예약 시간 필수로 피커에서 하나라도 선택해지하면 예약시간이 없어지기때문에 방어 코드 
            if (string.IsNullOrEmpty(Convert.ToString(cmbInterval.EditValue)) || Convert.ToString(cmbInterval.EditValue) == "0")
            {
                MessageBox.Show("예약 시간 간격을 확인해주세요");
                return false;
            }

            var start_time = Convert.ToDateTime(txtStart_time.EditValue);
            var end_time = Convert.ToDateTime(txtEnd_time.EditValue);

            if (txtStart_time.EditValue == null || txtEnd_time.EditValue == null)
                return false;
            
            TimeSpan startSpan = start_time.TimeOfDay;
            TimeSpan endSpan = end_time.TimeOfDay;
            // A time of exactly midnight counts as unset, so a 00:00 start fails, matching the
            // 00:00 shown for empty times.
            if (startSpan.TotalSeconds == 0)
            {
                MessageBox.Show("시작 시간을 확인해주십시오.");
                txtStart_time.Focus();
                return false;
            }
            if (endSpan.TotalSeconds == 0)
            {
                MessageBox.Show("종료 시간을 확인해주십시오.");
                txtEnd_time.Focus();
                return false;
            }

            // Only the time of day is compared, so 18:00 to 09:00 fails and a range crossing
            // midnight cannot be saved.
            if (endSpan <= startSpan)
            {
                MessageBox.Show("종료 시간이 시작 시간보다 빠를 수 없습니다.");
                txtEnd_time.Focus();
                return false;
            }

            // Checking any one day is enough to pass.
            var checkBoxFocus = false;
            foreach (var item in dayCheckBoxes)
            {
                if (item.IsChecked == true)
                    checkBoxFocus = true;
            }
            if (checkBoxFocus == false)
            {
                MessageBox.Show("영업일을 선택해 주세요.");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Stamps the logged-in user as both creator and updater before inserting. On success, Code
        /// takes the value InsertRow leaves in the row's Code column.
        /// </summary>
        private bool DbInsert()
        {
            //수정시각과 수정한 직원 데이터 삽입
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;
            if (m_dbObject.InsertRow(m_dtTable.Rows[0]) == false)
            {
                // 데이터 저장시 오류발생
                return false;
            }

            // Child윈도우에서 Child윈도우를 여는 경우 저장된 코드값을 사용하여 화면을 열수 있다.
            Code = m_dtTable.Rows[0]["Code"].ToString();
            return true;
        }

        /// <summary>
        /// Only the updater fields are stamped. The creator fields stay as loaded.
        /// </summary>
        private bool DbUpdate()
        {
            // 수정시각과 수정한 직원 데이터 삽입
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;
            return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
        }
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Stores the bool's string, which Window_Loaded compares with "False" on the next
            // open.
            m_cfgForm.SetValue(chkContinueSave.Name, chkContinueSave.IsChecked.ToString());
        }


        // iType: 1 = 시작 시간, 그 외 = 종료 시간
        private string GetDealTime(int iType)
        {
            // Stays empty when the editor has no value.
            string timeStr = string.Empty;
            string str;

            if (iType == 1)
            {
                if(txtStart_time.EditValue != null)
                {
                    str = txtStart_time.Text.ToString();
                    // Keeps the text after the last space. For example, "X 09:30" takes " 09:30"
                    // and trims it to "09:30". Text without a space, such as "09:30", is used
                    // unchanged.
                    int charPoint = str.LastIndexOf(" ");
                    if(charPoint != -1)
                    {
                        str = str.Substring(charPoint, 6).Trim();
                    }
                    timeStr = str;
                }
            }
            else
            {
                if (txtEnd_time.EditValue != null)
                {
                    str = txtEnd_time.Text.ToString();
                    int charPoint = str.LastIndexOf(" ");
                    if (charPoint != -1)
                    {
                        str = str.Substring(charPoint, 6).Trim();
                    }
                    timeStr = str;
                }
            }

            return timeStr;
        }
    }
}
