/*
 * A modal WPF dialog that adds or edits one row of either the product maker table or the product
 * unit table, chosen by the manage mode passed to the constructor. Loading reads the row for Code
 * into a one-row DataTable; InitControls then fills it with a blank row when adding, and
 * RefreshData copies the row into the text boxes. Saving runs AssignData, IsValid and then
 * DbInsert or DbUpdate, which write the controls back into that row and hand it to the matching
 * table object. Callers must set Code, and IsShowContinue if wanted, before the window loads,
 * because InitControls reads them once.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix

{
    public partial class ProductMakerSaveWindow : Window
    {
        /// <summary>
        /// Row key as text, set by the caller for EDIT before loading and replaced with the
        /// inserted row's code after an insert; "-1" selects no existing row.
        /// </summary>
        public string Code { get; set; }
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// Called after each successful save with the saved code and the save mode, so the caller
        /// can refresh its list.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        private const int CODE_MAX_LENGTH = 4; //코드길이
        /// <summary>
        /// Only one of m_dbObject and m_dbObject_Unit is created, depending on the manage mode, and
        /// every use below branches on m_manageMode before touching either one.
        /// </summary>
        private ProductMakerTable m_dbObject;                       //디비객체(메이커)
        private ProductUnitTable m_dbObject_Unit;                   //디비객체(단위)
        /// <summary>
        /// Holds the single row being edited; Rows[0] is the working record for loading,
        /// validation, saving and the unsaved-changes check.
        /// </summary>
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;
        private SaveMode m_saveMode;                                //저장모드
        private ProductMakerOrUnit m_manageMode;                    // 0 : 메이커관리, 1 : 단위관리
        /// <summary>
        /// Table name placed directly into the SELECT in LoadDataTable, so it must match the table
        /// that the chosen table object writes to.
        /// </summary>
        private string m_TableName = string.Empty;                  // 테이블명

        public ProductMakerSaveWindow(SaveMode _saveMode, ProductMakerOrUnit _manageMode)
        {
            InitializeComponent();

            this.m_saveMode = _saveMode;

            if (_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
            {
                // Maker mode also shows the code panel in InitControls, so the user can type a
                // code by hand.
                this.m_dbObject = new ProductMakerTable(GVar.Db);
                this.m_TableName = "product_maker";
            }
            else // ProductMakerOrUnit.UNIT_MANAGE
            {
                this.m_dbObject_Unit = new ProductUnitTable(GVar.Db);
                this.m_TableName = "product_unit";
            }
            // Per-window settings store, used for window layout and the remembered "continue
            // saving" choice.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            // Default key for adding, so LoadDataTable returns an empty table that still carries
            // the column schema for GetNewRow.
            this.Code = "-1";

            m_manageMode = _manageMode;
        }

        #region 윈도우(폼 관련)
        /// <summary>
        /// 폼로드시 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed load or an empty row closes the window before it is used.
            if (this.InitControls() == false) { this.Close(); return; }
        }

        /// <summary>
        /// 폼이 다보여줘셨을때 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 권한체크
            if (!GVar.Auth.CheckAuth("ProductMakerManageWindow", AuthorityType.INPUT, false, true, true))
            {
                // The permission check runs only after the window has rendered, so the form is
                // visible briefly before it closes.
                this.Close();
                return;
            }
        }

        /// <summary>
        /// 폼 닫기전 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult is true only after a successful save, so the unsaved-changes prompt is
            // skipped in that case.
            if (this.DialogResult != true && this.m_dtTable != null && this.m_dtTable.Rows.Count > 0)
            {
                // AssignData writes the control values into the row here, so RowState shows
                // whether the user changed anything since the last AcceptChanges.
                if (this.AssignData() == true && this.m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                    {
                        // Cancelling keeps the window open and also skips the shared closing
                        // routine, so window settings are not saved on this path.
                        e.Cancel = true;
                        return;
                    }
                }
            }

            GMod.WindowClosingCommon(this, this.m_cfgForm);
        }

        /// <summary>
        /// 폼 PreviewKeyDown 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = 저장
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // F2 with no modifier runs the same path as clicking Save.
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }
        #endregion

        #region 컨트롤 이벤트
        /// <summary>
        /// 자동 적용 체크여부에 따라 수동 입력 여부
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // Checking auto-numbering locks the code box and clears it; AssignData then stores
            // DBNull as the code, and IsValid skips the empty-code check.
            this.txtCode.IsReadOnly = this.chkCodeAuto.IsChecked.GetValueOrDefault();

            if (this.txtCode.IsReadOnly == true)
            {
                this.txtCode.Text = string.Empty;
            }
        }

        /// <summary>
        /// 저장버튼 누를시 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.DataSave();
        }

        #endregion

        #region 각종 함수들
        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        private bool InitControls()
        {
            // Returning false from here makes Window_Loaded close the window.
            if (GMod.WindowLoadedCommon(this, this.m_cfgForm) == false)
            {
                return false;
            }

            this.txtCode.MaxLength = CODE_MAX_LENGTH;
            this.txtName.MaxLength = 50;
            this.txtRemarks.MaxLength = 100;

            // For EDIT, a Code that is not a number, or one that matches no row, ends in a closed
            // window, either here or when RefreshData finds no rows.
            if (this.LoadDataTable(this.Code) == false)
            {
                return false;
            }

            // 초기화
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
            {
                this.Title = "부품메이커";
                this.lblName.Content = "메이커명";

                // Unit mode hides the code panel, which is why its window is 40 units shorter.
                this.Height = 340;
                this.dplCode.Visibility = Visibility.Visible;
            }
            else // ProductMakerOrUnit.UNIT_MANAGE
            {
                this.Title = "부품단위";
                this.lblName.Content = "단위명";

                this.Height = 300;
                this.dplCode.Visibility = Visibility.Collapsed;
            }

            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";

                    // 신규등록 일시 디비에서 다음번호로 등록될 레코드와 동일한 컬럼을 가저옴.
                    if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
                        this.m_dbObject.GetNewRow(this.m_dtTable);
                    else // ProductMakerOrUnit.UNIT_MANAGE
                        this.m_dbObject_Unit.GetNewRow(this.m_dtTable);

                    // Marks the freshly built row as unchanged, so closing without edits is not
                    // reported as unsaved and later assignments show up as Modified.
                    this.m_dtTable.Rows[0].AcceptChanges();
                    break;

                case SaveMode.EDIT:
                    this.Title += "- 『수정』";

                    // 수정시 자동채번을 감춤
                    this.chkCodeAuto.Visibility = Visibility.Collapsed;

                    break;
            }

            // 화면뿌려줌
            if (this.RefreshData() == false)
            {
                return false;
            }

            // 커서를 이름입력에 둔다.
            this.txtName.Focus();

            // 계속등록여부 컨트롤 보여주기
            if (this.m_saveMode == SaveMode.ADDNEW && this.IsShowContinue == true)
            {
                this.chkContinueSave.Visibility = Visibility.Visible;

                // 설정된 데이터 가져옴
                if (this.m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                {
                    this.chkContinueSave.IsChecked = false;
                }
                else
                {
                    this.chkContinueSave.IsChecked = true;
                }
            }
            else
            {
                this.chkContinueSave.Visibility = Visibility.Collapsed;
            }

            return true;
        }

        /// <summary>
        /// 데이터테이블 로드 부터 조정
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        private bool LoadDataTable(string _code)
        {
            int nCode;
            // Parsing to int means only a plain number reaches the SQL text; "12" gives WHERE
            // a.code = 12, while "abc" returns false and the window closes.
            if (!int.TryParse(_code, out nCode))
            {
                return false;
            }

            string sSQL = string.Empty;
            // The two LEFT JOINs add creator and updater names from employees and still keep the
            // row when either employee code has no match.
            sSQL += "SELECT a.*, b.name AS data_updater_name, c.name AS data_creator_name ";
            sSQL += " FROM " + this.m_TableName + " AS a";
            sSQL += " LEFT JOIN employees AS b ON a.data_updater = b.code ";
            sSQL += " LEFT JOIN employees AS c ON a.data_creator = c.code ";
            sSQL += " WHERE a.code = " + nCode.ToString();
            this.m_dtTable = GVar.Db.GetDataTable(sSQL, true, false);

            if (this.m_dtTable == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 컨트롤에 데이터 세팅
        /// </summary>
        /// <returns></returns>
        private bool RefreshData()
        {
            // No rows means an EDIT code that was not found, or GetNewRow produced nothing.
            if (this.m_dtTable.Rows.Count == 0)
            {
                return false;
            }

            DataRow dr = this.m_dtTable.Rows[0];

            this.txtCode.Text = dr["code"].ToString();
            this.txtName.Text = dr["name"].ToString();
            this.txtRemarks.Text = dr["remarks"].ToString();

            // 신규가 아닐때만, 데이터 업뎃, 데이터 생성 보여줌.
            if (this.m_saveMode != SaveMode.ADDNEW)
            {
                // Audit fields exist only on stored rows, so they are filled in only when not
                // adding.
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);
                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }

            // 단위관리일 경우, '사용중지' 값을 표시해줍니다.
            if (m_manageMode == ProductMakerOrUnit.UNIT_MANAGE)
                this.chkHidden.IsChecked = GMod.ConvertToInt(dr["use_stop_yn"].ToString()) == 0 ? false : true;

            return true;
        }

        /// <summary>
        /// 자료 저장
        /// </summary>
        private void DataSave()
        {
            // Moves focus to the Save button when the save was started by F2 or from another
            // control.
            if (this.btnSave.IsFocused != true) this.btnSave.Focus();

            // AssignData fails only when the typed code is not a number, after it has already
            // shown a message.
            if (this.AssignData() == false) return;

            // 입력내용 유효성검사
            if (this.IsValid() == false) return;

            bool bFlag = false;
            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW: bFlag = this.DbInsert(); break;
                case SaveMode.EDIT: bFlag = this.DbUpdate(); break;
            }

            if (bFlag == false)
            {
                // UpdateRow returning false covers both a real failure and an edit with nothing
                // changed, hence one message for both.
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // 저장성공 메세지
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            // 콜백 호출
            if (CallerHandler != null)
            {
                // Runs before ContinueAddNew resets Code, so the callback gets the code just
                // saved.
                CallerHandler(this.Code, this.m_saveMode);
            }

            if (this.chkContinueSave.IsChecked == true && this.m_saveMode == SaveMode.ADDNEW)
            {
                // Continuous entry keeps the window open with a fresh blank row instead of closing
                // it.
                ContinueAddNew();
                return;
            }
            else
            {
                // Setting DialogResult closes the window when it was opened with ShowDialog, and
                // Window_Closing then skips the prompt.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 다음 등록 칸으로
        /// </summary>
        private void ContinueAddNew()
        {
            this.Code = "-1";
            // The old row is removed first, so GetNewRow leaves a single new row at index 0.
            this.m_dtTable.Rows.Clear();

            // 신규등록 일시 디비에서 다음번호로 등록될 레코드와 동일한 컬럼을 가저옴.
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
                this.m_dbObject.GetNewRow(this.m_dtTable);
            else // ProductMakerOrUnit.UNIT_MANAGE
                this.m_dbObject_Unit.GetNewRow(this.m_dtTable);
            // Same unchanged baseline as in InitControls, so a blank new form does not trigger the
            // close prompt.
            this.m_dtTable.Rows[0].AcceptChanges();

            // 화면뿌려줌
            if (this.RefreshData() == false)
            {
                this.Close();
                return;
            }

            // 커서를 이름입력에 둔다.
            this.txtName.Focus();
        }

        /// <summary>
        /// 입력 컨트롤 데이터 유효성 검사
        /// </summary>
        /// <returns>true: 성공</returns>
        private bool IsValid()
        {
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                // A locked code box means auto-numbering, so an empty code is allowed only then.
                if (this.txtCode.IsReadOnly != true)
                {
                    if (ControlsUtil.IsEmptyControl(this.txtCode, "코드", true) == true) return false;
                }
            }

            // 데이터베이스 - 유효성 검사
            bool bRes = false;
            // The table object checks the row itself and keeps the error message and the name of
            // the field at fault.
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
                bRes = this.m_dbObject.IsValidInput(this.m_saveMode, this.m_dtTable.Rows[0]);
            else // ProductMakerOrUnit.UNIT_MANAGE
                bRes = this.m_dbObject_Unit.IsValidInput(this.m_saveMode, this.m_dtTable.Rows[0]);

            if (bRes == false)
            {
                if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
                {
                    if (this.m_dbObject.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(this.m_dbObject.LastInvalidErrMessage);
                    }

                    // Focus moves to the control tied to the failing field, when one is found and
                    // can take focus.
                    Control ctlFocus = ControlsUtil.GetControlByFieldName(this.m_dbObject.LastInvalidErrField, this);
                    if (ctlFocus != null && ctlFocus.Focusable == true)
                    {
                        ctlFocus.Focus();
                    }
                }
                else // ProductMakerOrUnit.UNIT_MANAGE
                {
                    if (this.m_dbObject_Unit.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(this.m_dbObject_Unit.LastInvalidErrMessage);
                    }

                    Control ctlFocus = ControlsUtil.GetControlByFieldName(this.m_dbObject_Unit.LastInvalidErrField, this);
                    if (ctlFocus != null && ctlFocus.Focusable == true)
                    {
                        ctlFocus.Focus();
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 컨트롤에 데이터 취합
        /// </summary>
        private bool AssignData()
        {
            // Assumes the table holds a row, which the load, GetNewRow and RefreshData steps have
            // made sure of before saving.
            DataRow dr = this.m_dtTable.Rows[0];

            // 신규일때만..
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                if (this.txtCode.Text == string.Empty)
                {
                    // An empty code is stored as DBNull; together with the auto-numbering
                    // checkbox, this leaves the new code to the table object.
                    TableBase.ChangedAssign(dr, "code", System.DBNull.Value);
                }
                else
                {
                    int nCode;
                    if (!int.TryParse(this.txtCode.Text, out nCode))
                    {
                        MessageBox.Show("코드는 숫자로 입력하세요.");
                        this.txtCode.Focus();
                        return false;
                    }
                    TableBase.ChangedAssign(dr, "code", nCode);
                }
            }

            // Name and remarks are written in both modes, so editing these is what makes a row
            // Modified.
            TableBase.ChangedAssign(dr, "name", this.txtName.Text);
            TableBase.ChangedAssign(dr, "remarks", this.txtRemarks.Text);

            // 단위관리일 경우, '사용중지' 값을 가져옵니다.
            if (m_manageMode == ProductMakerOrUnit.UNIT_MANAGE)
                TableBase.ChangedAssign(dr, "use_stop_yn", this.chkHidden.IsChecked == false ? 0 : 1);

            return true;
        }

        /// <summary>
        /// 데이터 삽입
        /// </summary>
        /// <returns></returns>
        private bool DbInsert()
        {
            // A new row gets the logged-in user as both creator and updater.
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            // db 데이터 삽입 작업중 에러 발생시
            bool bRes = false;
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
            {
                bRes = this.m_dbObject.InsertRow(this.m_dtTable.Rows[0], true);
            }
            else // ProductMakerOrUnit.UNIT_MANAGE
            {
                bRes = this.m_dbObject_Unit.InsertRow(this.m_dtTable.Rows[0], true);
            }

            if (bRes == false) return false;

            // 콜백을 실행시키기 위해 코드값을 설정 해준다
            this.Code = this.m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        /// <summary>
        /// 데이터 수정
        /// </summary>
        /// <returns></returns>
        private bool DbUpdate()
        {
            // Only the updater is stamped on edit; the creator stays as loaded.
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            if (m_manageMode == ProductMakerOrUnit.MAKER_MANAGE)
            {
                return this.m_dbObject.UpdateRow(this.m_dtTable.Rows[0], true);
            }
            else // ProductMakerOrUnit.UNIT_MANAGE
            {
                return this.m_dbObject_Unit.UpdateRow(this.m_dtTable.Rows[0], true);
            }
        }
        #endregion

        #region 컨트롤 이벤트
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // 설정 저장
            this.m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
        }

        #endregion
    }

    /// <summary>
    /// Keeps this plain data class out of the designer toolbox.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class ProdData_Temp
    {
        /// <summary>
        /// Holds a code with buy price, sale price and buy rate as separate values; it has no
        /// behaviour of its own.
        /// </summary>
        public int Code { get; set; }
        public double BuyPrice { get; set; }
        public double SalePrice { get; set; }
        public double BuyRate { get; set; }
    }
}
