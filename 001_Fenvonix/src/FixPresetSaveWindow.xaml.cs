/*
 * Edits one fixed-service preset: a header row in m_dtTable and, in the grid, its list of attached
 * parts in m_dtTable_Set. Window_Loaded loads both tables for Code, adjusts the header row to the
 * save mode, fills the controls and records a snapshot of the grid's part codes. On save,
 * AssignData copies the controls into the header row, IsValid checks it, and DbInsert or DbUpdate
 * writes it. SaveFixPresetSet then rewrites the part rows under the resulting Code. The grid
 * always ends with one empty input row that part searches fill in. Sorting, deletion and saving
 * all treat that last row specially.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Grid;
using Fenvonix.BaseClasses;
using System.ComponentModel;

namespace Fenvonix
{
    /// <summary>
    /// FixPresetSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixPresetSaveWindow : Window
    {
        const int CODE_MAX_LENGTH = 6;//int 타입의 길이
        const int CODE1_MAX_LENGTH = 6;

        /// <summary>
        /// Table helper for the preset header. It supplies new rows, input validation (IsValidInput
        /// with LastInvalidErrMessage/Field) and the insert and update of m_dtTable's single row.
        /// </summary>
        private DbObject.FixPresetTable m_dbObject;
        /// <summary>
        /// Table helper for the preset's part rows. Used only to insert rows in SaveFixPresetSet;
        /// new empty grid rows are built from a fresh instance in AddEmptyRow_ProductSet.
        /// </summary>
        private DbObject.FixPresetSetTable m_dbObject_Set;

        /// <summary>
        /// Holds the preset being edited, always read as Rows[0]. It combines master columns (a.*)
        /// and office-specific detail columns (price, tax_type, fix_time) from one joined query.
        /// </summary>
        private DataTable m_dtTable;//FakeTable  key 코드
        /// <summary>
        /// Grid source for the preset's parts. Its last row is always the empty input row appended
        /// by AddEmptyRow_ProductSet, which is why deletion, sorting and saving all skip or pin the
        /// final index.
        /// </summary>
        private DataTable m_dtTable_Set;

        /// <summary>
        /// Per-form user settings: chkKeepData and chkContinueSave states are stored here as
        /// "True"/"False" strings. m_cfgGrid holds the grid layout under the form's ID.
        /// </summary>
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        /// <summary>
        /// Chosen at construction and never changed. It decides which Title suffix is shown,
        /// whether the code field and name are editable/loaded, and whether DbInsert or DbUpdate
        /// runs on save.
        /// </summary>
        private SaveMode m_saveMode;

        /// <summary>
        /// Preset code as a string; "-1" means no saved preset. It is parsed to int by
        /// LoadDataTable, SearchSet and SaveFixPresetSet, replaced by the inserted row's code in
        /// DbInsert, and passed to CallerHandler after a save.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Category for a new preset when not -1. It is read in Window_Loaded and ContinueAddNew,
        /// so a caller must assign it before the window loads.
        /// </summary>
        public int Cate_code;
        /// <summary>
        /// Used only when Cate_code is -1: its first leaf category, found by SearchLimit1Category,
        /// becomes the new row's category.
        /// </summary>
        public int Cate_code_temp;
        /// <summary>
        /// Continuous entry after a save happens only when this is true and chkContinueSave is
        /// checked, in ADDNEW or COPY mode.
        /// </summary>
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// Called with the saved Code and the mode after both the header and the part rows have
        /// been saved, before the window resets or closes.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }
        public string FirstFocusFieldName { private get; set; }

        /// <summary>
        /// Set when the grid is edited or a row deleted. It makes Window_Closing ask before
        /// discarding, and in EDIT mode it lets IsValid pass without header validation.
        /// </summary>
        private bool m_bTouch;

        /// <summary>
        /// 복사시 기존코드 
        /// </summary>
        public string CopyCode { get; set; }

        #region Filed Value
        /// <summary>
        /// Field names the grid's tab key may stop on. While null, IsTabStopColumn treats every
        /// column as a tab stop.
        /// </summary>
        private string[] m_gridTabStops;

        //세트부속 그리드 상품코드 칼럼변경 체크
        private String[] m_sCheck;

        /// <summary>
        /// Result of the last product search in name_Validate_product. Each of its rows is written
        /// into consecutive grid rows.
        /// </summary>
        private DataTable m_prodFindedTable;
        #endregion

        #region Xaml 컨트롤 이벤트 처리

        /// <summary>
        /// Only sets up DB helpers, configuration and defaults. Loading waits for Window_Loaded, so
        /// callers can still set Code, Cate_code and the other public members after construction.
        /// </summary>
        public FixPresetSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;

            m_dbObject = new DbObject.FixPresetTable(GVar.Db);
            m_dbObject_Set = new DbObject.FixPresetSetTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            Code = "-1";    //기본값
            Cate_code = -1;   //기본값
            Cate_code_temp = -1;  // 기본값
            m_bTouch = false;
            CopyCode = "-1";//기본값
        }

        /// <summary>
        /// The order matters: the header table must exist before mode-specific changes touch
        /// Rows[0]. The grid must be filled by SearchSet before RefreshData and the m_sCheck
        /// snapshot. Any failure closes the window.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // Starts from the primary monitor's height and replaces it with the height of the
            // monitor holding this window's handle when one is found.
            int screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            var wih = new System.Windows.Interop.WindowInteropHelper(this);

            var desktopScreen = System.Windows.Forms.Screen.FromHandle(wih.Handle);
            if (desktopScreen != null)
            {
                //WPF는 Primary모니터에 창을 연다
                screenHeight = desktopScreen.Bounds.Height;
            }

            // 해상도에 따라 화면높이 조절
            if (screenHeight <= 960)
            {
                // For example, a 900-pixel-high screen gives the scroll viewer 630 pixels. Screens
                // taller than 960 keep the XAML height.
                this.svMain.Height = screenHeight * 0.7;
            }

            //코드 MaxLength 초기화
            txtCode.MaxLength = 6;

            this.txtName.MaxLength = 100;
            this.txtComment.MaxLength = 200;
            this.txtRemarks1.MaxLength = 100;
            

            //최하위 정비분류코드 조회
            int firstCode = this.SearchLimit1Category(0);

            // The combo list is preselected with the first leaf category under code 0, or the
            // first level-2 category overall, or 0 if none exist.
            FillComboBoxUtil.Fill(this.cmbFix_cate_code, FixCategoryTable.GetFillComboBoxData_AllPCategory(-1), FillComboBoxUtil.TopItemType.NONE, firstCode);

            // The stored value defaults to "False", so the box is unchecked unless the user
            // previously checked it (see chkKeepData_Click).
            if (m_cfgForm.GetValue("chkKeepData", false.ToString()) == false.ToString())
            {
                chkKeepData.IsChecked = false;
            } else
            {
                chkKeepData.IsChecked = true;
            }

            txtPrice.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;

            // For a new preset Code is "-1". The query result then serves as the table that ADDNEW
            // gives its new row, through GetNewRow.
            if (LoadDataTable(Code) == false)
            {
                Close();
                return;
            }

            // Loads the part rows for the same Code and appends the empty input row, so the grid
            // always has at least one row here.
            SearchSet(Code);

            #region mode에 따른 초기화
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // GetNewRow adds the row that Rows[0] refers to below. Office and category are
                    // filled in, then AcceptChanges makes these defaults the baseline rather than
                    // edits.
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dtTable.Rows[0]["ocode"] = GVar.LoginUser.OfficeCode;
                    if (Cate_code != -1)
                    {
                        m_dtTable.Rows[0]["fix_cate_code"] = Cate_code;
                    } else
                    {
                        m_dtTable.Rows[0]["fix_cate_code"] = SearchLimit1Category(Cate_code_temp);
                    }

                    // Without this, closing an untouched new form would see a Modified row and ask
                    // for confirmation.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    // Editing the preset whose code is "1" closes the window at once.
                    // Window_Closing skips its unsaved-changes prompt for the same case.
                    if (m_saveMode == SaveMode.EDIT && Code == "1")
                    {
                        this.Close();
                        return;
                    }
                    break;
                case SaveMode.COPY:
                    this.Title += "- 『복사』";
                    // Keeps the source code in CopyCode. Accepting the row makes the loaded copy
                    // count as unchanged until the user edits it; it is still saved by DbInsert.
                    CopyCode = m_dtTable.Rows[0]["code"].ToString();
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
            }
            #endregion mode에 따른 초기화

            // 데이터 그리드 설정
            this.dataGrid.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT_EDIT);//상품 세트부속
            // Shows the quantity column with the configured number of quantity decimal places.
            this.dataGrid.SetColumnTypeNumber(GMod.DGridCol_Product.qty, GVar.ConfigDB.OptQtyDecNum, false, false, true, false);

            if (RefreshData() == false)
            {
                this.Close();
                return;
            }

            //keyEditor Validate시 검색전 값과 검색후 값 따로 기억해둠.
            m_sCheck = new String[dataGrid.VisibleRowCount];
            // The snapshot includes the trailing empty row, so its length equals the grid's row
            // count, including that row, at load time.
            for (int i = 0; i < m_sCheck.Length; i++)
            {
                m_sCheck[i] = dataGrid.GetCellValue(i, "pcode").ToString();
            }

            this.txtName.Focus();
        }

        /// <summary>
        /// Asks before closing when the header row differs from what was loaded or the grid was
        /// touched. A save that sets DialogResult to true bypasses the check.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_saveMode == SaveMode.EDIT && Code == "1")
            {
                return;
            }

            //SaveClose에 의해 닫히는 것이 아닐때만 
            if (this.DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                // AssignData pushes the control values into the row through ChangedAssign. The
                // RowState check afterwards therefore reflects edits still sitting in the
                // controls.
                if (AssignData() == true)
                {
                    // Grid edits do not alter m_dtTable, so m_bTouch is checked as well. Answering
                    // No cancels the close.
                    if (m_dtTable.Rows[0].RowState == DataRowState.Modified || m_bTouch == true)
                    {
                        if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function keys act only without modifiers and go through the buttons' click handlers. F4
        /// therefore deletes the focused grid row exactly as btnDel does.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2://저장
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnSave);
                        e.Handled = true;
                    }
                    break;
                case Key.F4://삭제
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F8://엑셀
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnExcel);
                        e.Handled = true;
                    }
                    break;
                case Key.H://Ctrl+H는 숨김 체크 토글
                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // Toggles the hide box; an indeterminate (null) state stays null.
                        this.chkHideData.IsChecked = (this.chkHideData.IsChecked != null ? !((bool)this.chkHideData.IsChecked) : (bool?)null);
                        e.Handled = true;
                    }
                    break;
                // While left Ctrl is held, the hide box's label gains "(H)" to show the Ctrl+H
                // shortcut. The Contains check stops repeated key-down events from appending it
                // again.
                case Key.LeftCtrl:
                    if (!this.chkHideData.Content.ToString().Contains("(H)"))
                    {
                        this.chkHideData.Content += "(H)";
                    }
                    break;
            }
        }

        /// <summary>
        /// Releasing left Ctrl restores the fixed label, removing the "(H)" hint.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl)
            {
                if (this.chkHideData.Content.ToString().Contains("(H)"))
                {
                    this.chkHideData.Content = "관리안함(숨김)";
                 }
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Checks input rights on the preset management screen after rendering and closes the
            // window if they are lacking.
            if (!GVar.Auth.CheckAuth("FixPresetManageUC", AuthorityType.INPUT, false, true, true))
            {
                this.Close();
                return;
            }
        }
        #endregion
        #region 컨트롤 이벤트처리
        

        //정비분류 선택시 뎁스체크
        private void cmbFix_cate_code_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Remove된 item이 있는 경우는 넘어간다. combo의 데이터재설정으로 이전값은 null인 경우가 있다
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // Only leaf categories are accepted. A choice that SearchProdCateCode rejects (not
            // level 2, or not found) is undone by reselecting the item that was removed.
            if (this.cmbFix_cate_code.SelectedIndex < 0 || this.cmbFix_cate_code.SelectedValue.ToString() == "-1")
            {
                return;
            }
			
            //계층검사 후 실패시 이전값으로 되돌림
            if (SearchProdCateCode(int.Parse(this.cmbFix_cate_code.SelectedValue.ToString())) == false)
            {
                ((ComboBox)sender).SelectedItem = e.RemovedItems[0];
            }
        }
        
        /// <summary>
        /// A category chosen in the popup is applied through SelectedValue. That raises
        /// SelectionChanged, so the level check still runs.
        /// </summary>
        private void btnProd_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new FixCategoryPopUpWindow(FixCategoryPopUpWindow.FixType.INSERT);
            wnd.Owner = this.Owner;
            if (wnd.ShowDialog() == true)
            {
                this.cmbFix_cate_code.SelectedValue = wnd.Code_Result;
            }
        }

        /// <summary>
        /// Stores the check state as "True" or "False", the form Window_Loaded compares against.
        /// </summary>
        private void chkKeepData_Click(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkKeepData", this.chkKeepData.IsChecked.ToString());
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
        }

        /// <summary>
        /// Saves the header row first, then the part rows, because the parts need the Code that
        /// DbInsert assigns. After that it either resets for the next entry or closes with
        /// DialogResult true.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            #region 버튼포커스 설정
            // Moving focus to the button ends any edit in progress in another control, so
            // AssignData reads the finished values.
            if (this.btnSave.IsFocused == false)
            {
                this.btnSave.Focus();
            }
            #endregion 버튼포커스 설정

            if (AssignData() == false)
            {
                return;
            }

            if (IsValid() == false)
            {
                return;
            }

            bool bSuccess = false;

            this.Cursor = System.Windows.Input.Cursors.Wait;

            // COPY saves as a new preset, so it takes the same insert path as ADDNEW.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bSuccess = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bSuccess = DbUpdate();
                    break;
                case SaveMode.COPY:
                    bSuccess = DbInsert();
                    break;
            }

            if (bSuccess == false)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // Runs only after the header save succeeded. A failure here leaves the header saved
            // and the window open.
            if (SaveFixPresetSet() == false)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.MessageBox.Show("자료를 저장 할 수 없습니다.");
                return;
            }

            if (CallerHandler != null)
            {
                CallerHandler(Code, m_saveMode);
            }

            this.Cursor = System.Windows.Input.Cursors.Arrow;

            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", Owner, false);

            // Continuous entry requires the checkbox, a mode that creates presets, and a caller
            // that enabled IsShowContinue. In all other cases the window closes.
            if (chkContinueSave.IsChecked == true &&
                (m_saveMode == SaveMode.ADDNEW || m_saveMode == SaveMode.COPY))
            {
                if (IsShowContinue)
                {
                    ContinueAddNew();
                    return;
                }
            }

            // Closes the dialog. Because DialogResult is true, Window_Closing does not prompt.
            this.DialogResult = true;
        }

        #endregion 컨트롤 이벤트처리

        #region 검색

        /// <summary>
        /// 입력한 정비분류 하위의 첫 소분류코드 return
        /// 없으면 전체 중 첫 소분류코드, 그것도 없으면 0 return
        /// </summary>
        private int SearchLimit1Category(int _code)
        {
            string sqlString = string.Empty;
            int resultCode = 0;

            // Walks three category levels (pc → pc2 → pc3) and returns the first grandchild, by
            // code2, where _code is the top or the middle level. For example, with top 10 → middle
            // 11 → leaves 12 and 13, both 10 and 11 return whichever leaf has the lower code2.
            sqlString = " SELECT ";
            sqlString += " pc3.code";
            sqlString += " FROM (( fix_category AS pc ";
            sqlString += " INNER JOIN fix_category pc2 ON ( pc.code = pc2.parent_code ))";
            sqlString += " INNER JOIN fix_category pc3 ON ( pc2.code = pc3.parent_code ))";
            sqlString += " WHERE ";
            sqlString += string.Format("( pc.code = {0} OR pc2.code = {0} )", _code);
            sqlString += " ORDER BY pc3.code2 ";
            sqlString += " LIMIT 1";

            DataTable dtTable = GVar.Db.GetDataTable(sqlString, true);

            if (dtTable == null || dtTable.Rows.Count == 0)
            {
                sqlString = string.Empty;

                // If _code has no leaf below it, the fallback is the first level-2 category in
                // code2 order. If there is none, the result is 0.
                sqlString = " SELECT ";
                sqlString += " pc.code ";
                sqlString += " FROM fix_category AS pc ";
                sqlString += " WHERE pc.lv = 2 ";
                sqlString += " ORDER BY pc.code2 ";
                sqlString += " LIMIT 1";

                DataTable dt2Table = GVar.Db.GetDataTable(sqlString, true);

                if (dt2Table == null || dt2Table.Rows.Count == 0)
                {
                    resultCode = 0;
                }
                else
                {
                    resultCode = int.Parse(dt2Table.Rows[0]["code"].ToString());
                }
            }
            else
            {
                resultCode = int.Parse(dtTable.Rows[0]["code"].ToString());
            }

            return resultCode;
        }

        /// <summary>
        /// Returns false only when the code is not an integer or the query fails. An empty result
        /// is still returned as true.
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            int code;
            if (int.TryParse(_code, out code) == false)
            {
                return false;
            }

            string sqlString = "select";
            sqlString += " a.*";
            sqlString += ", b.fcode, b.ocode, b.price, b.tax_type, b.fix_time";
            sqlString += ", b.data_updated, b.data_updater";
            sqlString += ", c.name AS data_updater_name, d.name AS data_creator_name";
            sqlString += ", a.data_creator, a.data_created";
            sqlString += " from fix_preset_m as a";
            // The inner join with fix_preset_d restricted to the login office means a preset
            // without a detail row for this office yields no rows.
            sqlString += " inner join fix_preset_d as b on a.code = b.fcode";
            sqlString += " left join employees as c on b.data_updater=c.code";
            sqlString += " left join employees as d on a.data_creator=d.code";
            sqlString += " where a.code=" + code;
            sqlString += " and b.ocode =" + GVar.LoginUser.OfficeCode;

            m_dtTable = GVar.Db.GetDataTable(sqlString);

            if (m_dtTable == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies Rows[0] into the controls. In ADDNEW the name and the audit fields are left as
        /// they are, which lets ContinueAddNew keep or set the name text itself.
        /// </summary>
        private bool RefreshData()
        {
            DataRow row = m_dtTable.Rows[0];

            this.txtCode.Text = row["code"].ToString();

            if (m_saveMode != SaveMode.ADDNEW)
            {
                this.txtName.Text = row["name"].ToString();
            }

            // The stored category code is parsed to int so it matches the combo's value type.
            this.cmbFix_cate_code.SelectedValue = int.Parse(row["fix_cate_code"].ToString());

            this.txtComment.Text = row["comment"].ToString();

            this.txtRemarks1.Text = row["remarks"].ToString();
            // tax_type is used directly as the combo index, so the combo's item order must follow
            // the stored numbers.
            this.cmbTaxType.SelectedIndex = int.Parse(row["tax_type"].ToString());
            this.txtPrice.Text = row["price"].ToString();
            this.txtFixTime.Text = row["fix_time"].ToString();

            // car_origin false selects radCarType1 and true selects radCarType2, mirroring the 0/1
            // that AssignData writes back.
            if (System.Convert.ToBoolean(row["car_origin"]) == false)
                radCarType1.IsChecked = true;
            else
                radCarType2.IsChecked = true;
            this.chkHideData.IsChecked = (bool)row["hidden"];

            // Creator and updater are shown with the name and, in parentheses, the employee code.
            // Dates use the yyyy-MM-dd HH:mm:ss format.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                this.txtDataCreatorName.Text = row["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);

                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                this.txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
            }

            return true;
        }

        #endregion 검색

        // 저장처리 ////////////////////////////////////////////////////////
        #region 저장처리

        private bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];

            // Only a new preset takes its code from the text box. An empty box stores DBNull;
            // after the insert DbInsert reads the code back from the row.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (txtCode.Text == string.Empty)
                {
                    TableBase.ChangedAssign(row, "code", DBNull.Value);
                }
                else if (int.TryParse(this.txtCode.Text, out int code))
                {
                    TableBase.ChangedAssign(row, "code", code);
                }
                else
                {
                    // Non-numeric text such as "A12" stops the save here, with focus on the code
                    // box.
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    this.txtCode.Focus();
                    return false;
                }
            }

            TableBase.ChangedAssign(row, "fix_cate_code", this.cmbFix_cate_code.SelectedValue);
            TableBase.ChangedAssign(row, "name", this.txtName.Text);
            TableBase.ChangedAssign(row, "comment", this.txtComment.Text);
            // The radio pair is stored as car_origin 0 (radCarType1) or 1 (otherwise).
            if (radCarType1.IsChecked == true)
                TableBase.ChangedAssign(row, "car_origin", 0);
            else
                TableBase.ChangedAssign(row, "car_origin", 1);
            TableBase.ChangedAssign(row, "remarks", this.txtRemarks1.Text);
            TableBase.ChangedAssign(row, "tax_type", this.cmbTaxType.SelectedIndex);
            TableBase.ChangedAssign(row, "fix_time", this.txtFixTime.Text);
            // The office is always reassigned from the logged-in user, whatever row was loaded.
            TableBase.ChangedAssign(row, "ocode", GVar.LoginUser.OfficeCode);
            TableBase.ChangedAssign(row, "price", this.txtPrice.Value);

            TableBase.ChangedAssign(row, "hidden", this.chkHideData.IsChecked);

            return true;
        }

        #region 정비항목검색
        /// <summary>
        /// 정비항목 정비분류 계층검사
        /// </summary>
        private bool SearchProdCateCode(int _code)
        {
            // Returns true only when the category exists and its level is 2. A missing code fails
            // silently, while a non-leaf level shows a message.
            string sqlString = string.Empty;

            sqlString = "SELECT lv";
            sqlString += " FROM fix_category ";
            sqlString += " WHERE code = " + _code;

            DataTable dtTable = GVar.Db.GetDataTable(sqlString);

            if (dtTable == null || dtTable.Rows.Count == 0)
            {
                return false;
            }

            //소분류는 2
            if (int.Parse(dtTable.Rows[0]["lv"].ToString()) != 2)
            {
                System.Windows.MessageBox.Show("소분류만 선택가능합니다!");
                return false;
            }

            return true;
        }

        #endregion 정비항목검색


        //검증 //////////////////////////////////////////////////
        #region 검증

        private bool IsValid(bool bSkipMsg = false)
        {
            // 수정시 그리드가 변경된 경우 유효성 검사 없이 바로 OK
            bool bOK = false;
            // In EDIT mode a touched grid is enough to save, so header validation is skipped.
            // Otherwise the table helper validates Rows[0] and records the message and field of
            // any failure.
            if (m_saveMode == SaveMode.EDIT && m_bTouch == true)
            {
                bOK = true;
            }
            else
            {
                bOK = m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]);
            }


            //정비분류 필수이므로...
            if (this.cmbFix_cate_code.SelectedValue == null)
            {
                System.Windows.MessageBox.Show("정비분류를 선택하여 주십시오!", "확인");
                this.cmbFix_cate_code.Focus();
                return false;
            }

            if (bOK == false)
            {
                //그리드의 부품이 변경되었으면 저장
                if (m_sCheck.Length == this.dataGrid.VisibleRowCount)
                {
                    // In EDIT mode, with the same row count as at load, any changed part code at a
                    // position lets the save go ahead even though header validation failed.
                    for (int i = 0; i < m_sCheck.Length; i++)
                    {
                        if (m_saveMode == SaveMode.EDIT && m_sCheck[i] != this.dataGrid.GetCellValue(i, "pcode").ToString())
                        {
                            return true;
                        }
                    }
                }
                else if (m_saveMode == SaveMode.EDIT)
                {
                    // In EDIT mode a different row count means parts were added or removed, which
                    // also lets the save go ahead.
                    return true;
                }


                // The message can be suppressed with bSkipMsg. Focus still moves to the control
                // bound to the failing field when one is found and focusable.
                if (m_dbObject.LastInvalidErrMessage != string.Empty && bSkipMsg == false)
                {
                    System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);

                if (ctrl != null && ctrl.Focusable == true)
                {
                    ctrl.Focus();
                }

                return false;
            }

            return true;
        }

        #endregion 검증

        #region DB처리

        /// <summary>
        /// Stamps the current user as both creator and updater before inserting. Once the row is
        /// inserted, Code takes the inserted row's code, which SaveFixPresetSet and CallerHandler
        /// use.
        /// </summary>
        private bool DbInsert()
        {
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (m_dbObject.InsertRow(m_dtTable.Rows[0], true) == false)
            {
                return false;
            }

            // The part rows are saved under this value, so it must be read after InsertRow and not
            // before.
            Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        /// <summary>
        /// Writes the updater fields into Rows[0] itself and returns UpdateRow's result. A false
        /// result makes btnSave_Click report that nothing was changed or the save failed.
        /// </summary>
        private bool DbUpdate()
        {
            //DataTable원본변경
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }
        #endregion DB처리

        private void ContinueAddNew()
        {
            // Back to "no saved preset", so the next save inserts a new one.
            Code = "-1";

            // With keep-data checked, the previous values stay on the form and in the row; only
            // the code is blanked. The grid rows are also kept and are saved again under the next
            // Code.
            if (chkKeepData.IsChecked == true)
            {
                //중복되는 코드가 사용되는 것을 방지하기 위하여 코드컬럼 비움
                m_dtTable.Rows[0]["code"] = DBNull.Value;
                this.txtCode.Text = string.Empty;
                m_dtTable.Rows[0]["name"] = string.Empty;
                //중복저장을 방지하기 위해 AccepetChanges() 후 값입력
                m_dtTable.Rows[0].AcceptChanges();

                // Put back after AcceptChanges, so the row counts as modified whenever the typed
                // name is not empty.
                m_dtTable.Rows[0]["name"] = this.txtName.Text;
            }
            else
            {
                //중복되는 코드가 사용되는 것을 방지하기 위하여 코드컬럼 비움
                m_dtTable.Rows.Clear();
                // Without keep-data, a fresh row is built the same way as in Window_Loaded's
                // ADDNEW branch. The category comes from Cate_code or, if that is -1, from the
                // combo's current selection.
                m_dbObject.GetNewRow(m_dtTable);
                m_dtTable.Rows[0]["ocode"] = GVar.LoginUser.OfficeCode;
                if (Cate_code != -1)
                {
                    m_dtTable.Rows[0]["fix_cate_code"] = Cate_code;
                }
                else
                {
                    m_dtTable.Rows[0]["fix_cate_code"] = this.cmbFix_cate_code.SelectedValue;
                }

                // Set before AcceptChanges so the blank form starts on 과세 (TaxType.NORMAL_TAX) without
                // counting as an edit.
                m_dtTable.Rows[0]["tax_type"] = (int)TaxType.NORMAL_TAX;
                //중복저장을 방지하기 위해 AcceptChanges
                m_dtTable.Rows[0].AcceptChanges();


                this.txtName.Text = m_dtTable.Rows[0]["name"].ToString();

                //연속 저장시여부                
                m_bTouch = false;

                // m_bTouch is reset above so the blank form starts unmodified. RefreshData then
                // shows the new row's defaults.
                if (RefreshData() == false)
                {
                    this.Close();
                    return;
                }
            }

            this.txtName.Focus();
        }

        /// <summary>
        /// Replaces all part rows of the preset. It deletes the stored rows for Code, then inserts
        /// every grid row except the last one, renumbering seq from 1.
        /// </summary>
        private bool SaveFixPresetSet()
        {
            bool bOK = false;
            string strSql = string.Empty;

            // With Code "-1" nothing has been stored yet, so the delete is skipped.
            if (Code != "-1")
            {
                strSql = string.Empty;
                strSql = " delete from fix_preset_set where";
                strSql += " fcode  = " + int.Parse(Code);

                if (GVar.Db.ExecuteNonQuery(strSql) < 0)
                {
                    return false;
                }
            }

            //m_dtTable_Set의 비정상적인 행갯수(1, 공백) 처리
            if (m_dtTable_Set == null || m_dtTable_Set.Rows.Count == 0 || m_dtTable_Set.Rows[0]["pcode"].ToString() == "")
            {
                // A grid holding only the empty input row has nothing to insert, and this counts
                // as success.
                return true;
            }

            // maxRow excludes the trailing empty input row. For example, 4 grid rows insert rows 0
            // to 2 with seq 1 to 3.
            int maxRow = 0;
            maxRow = m_dtTable_Set.Rows.Count - 1;            

            for (int i = 0; i < maxRow; i++)
            {
                DataRow _row = m_dtTable_Set.Rows[i];

                TableBase.ChangedAssign(_row, "seq", i + 1);

                // Rows loaded for another code, or rows still marked -1, take the current Code. In
                // ADDNEW and COPY every row is moved to the newly inserted preset.
                if (int.Parse(_row["fcode"].ToString()) == -1 || m_saveMode == SaveMode.ADDNEW)
                {
                    TableBase.ChangedAssign(_row, "fcode", Code);
                }
                if(m_saveMode == SaveMode.COPY)
                {
                    TableBase.ChangedAssign(_row, "fcode", Code);
                }

                // The creator and updater are overwritten with the current user on every save.
                m_dtTable_Set.Rows[i]["data_creator"] = GVar.LoginUser.UserCode;
                m_dtTable_Set.Rows[i]["data_updater"] = GVar.LoginUser.UserCode;

                //입력된값이 없으면 패스
                if (m_dtTable_Set.Rows[i]["pcode"].ToString() != string.Empty)
                {
                    // The loop stops at the first failed insert and returns false.
                    if (m_dbObject_Set.InsertRow(m_dtTable_Set.Rows[i], true) == false)
                    {
                        bOK = false;
                        break;
                    }

                    bOK = true;
                }
            }
            
            // True only if at least one row was inserted and none failed.
            return bOK;
        }

        #endregion 저장처리

        /// <summary>
        /// Removes the focused grid row from the source table and marks the grid as touched. The
        /// trailing empty input row cannot be removed.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            int index = this.dataGrid.GetListIndexByRowHandle(this.dataGrid.View.FocusedRowHandle);

            // The focused row handle is mapped to its list index, because sorting can reorder rows
            // on screen.
            if (index != m_dtTable_Set.Rows.Count - 1)
            {
                m_dtTable_Set.Rows.RemoveAt(index);
                m_bTouch = true;//삭제후  변경되었을때
            }
            else
            {
                MessageBox.Show("마지막 행은 삭제 할 수 없습니다.", "확인");
            }
        }

        /// <summary>
        /// Exports the parts grid to Excel through the shared helper.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid, false, string.Empty, false, false, false, true);
        }

        /// <summary>
        /// Pins the empty input row, always the last list row, to the bottom. Every other pair of
        /// rows falls back to the grid's normal comparison.
        /// </summary>
        private void dataGrid_CustomColumnSort(object sender, DevExpress.Xpf.Grid.CustomColumnSortEventArgs e)
        {
            int maxRow = m_dtTable_Set.Rows.Count - 1;
            e.Handled = true;

            // The last row compares greater when ascending and smaller when descending, so it
            // sorts last either way.
            if (e.ListSourceRowIndex1 == maxRow)
            {
                e.Result = ((e.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending) ? 1 : -1);
            }
            else if (e.ListSourceRowIndex2 == maxRow)
            {
                e.Result = ((e.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending) ? -1 : 1);
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Runs when a part name is entered. The text opens the product finder, and each product
        /// picked is written into consecutive rows starting at the edited one. For example, picking
        /// 2 products in row 3 fills rows 3 and 4 and leaves a new empty row 5.
        /// </summary>
        private void name_Validate_product(object sender, GridCellValidationEventArgs e)
        {
            DataRow dtRow = m_dtTable_Set.Rows[this.dataGrid.GetListIndexByRowHandle(this.dataGrid.View.FocusedRowHandle)];
            int index = this.dataGrid.GetListIndexByRowHandle(e.RowHandle);

            // A row that already holds a product allows only a single pick, because it is being
            // replaced.
            bool bSet = GMod.ConvertToInt(dtRow["pcode"].ToString()) > 0;

            ProductFindWindow.Params inParams = new ProductFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());

            inParams.Ocode = GVar.LoginUser.OfficeCode;

            //이미 부품이 입력된 행은 단일선택만 허용
            inParams.IsAllowMultiSelect = !bSet;

            var finder = new ProductTable.DataFind();

            // A null or empty result means nothing was picked. The editor then closes, and an
            // Enter press keeps the current cell.
            m_prodFindedTable = TableBase.ShowMuitiFindWindow(finder, inParams, Window.GetWindow(this));

            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
            {
                bool bActiveEditor = false;

                // Only a single pick is flagged for the active editor.
                if (m_prodFindedTable.Rows.Count == 1)
                {
                    bActiveEditor = true;
                }

                // Each write is followed by a new empty row, so the next product lands in that row
                // and the grid still ends with an empty row.
                int i = 0;
                do
                {
                    if (InputProduct(index, m_prodFindedTable.Rows[i], bActiveEditor, i) == false)
                    {
                        this.dataGrid.View.HideEditor();
                        // A duplicate product stops the loop. Rows already filled stay, and an
                        // Enter press keeps focus on the cell.
                        if (dataGrid.IsEnterKeyPressed == true)
                        {
                            dataGrid.StayCurrentCell(e);
                        }
                        return;
                    }

                    AddEmptyRow_ProductSet();
                    i++;
                    index++;
                    
                } while ((m_prodFindedTable != null) && (i < m_prodFindedTable.Rows.Count));
            }
            else
            {
                this.dataGrid.View.HideEditor();

                if (dataGrid.IsEnterKeyPressed == true)
                {
                    dataGrid.StayCurrentCell(e);
                }
            }
        }

        /// <summary>
        /// Any real change, or any change in the name column, marks the grid as touched. Rows that
        /// have a product then get their set fields reassigned.
        /// </summary>
        private void dataview_product_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            DataRow dtRow = m_dtTable_Set.Rows[this.dataGrid.GetListIndexByRowHandle(e.RowHandle)];

            // 칼럼 변경값이 없으면 무시
            if (e.OldValue == e.Value &&
                e.Column.FieldName != GMod.DGridCol_Product.name)
            {
                return;
            }

            m_bTouch = true;

            if (dtRow[GMod.DGridCol_Product.pcode].ToString() != ""
                && dtRow[GMod.DGridCol_Product.pcode].ToString() != string.Empty)
            {
                AssignData_Set(dtRow);
                return;
            }
        }

        /// <summary>
        /// Pressing Enter on an empty name cell makes the editor hold an edited empty value instead
        /// of an untouched one.
        /// </summary>
        private void dataview_product_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 그리드: 부품명 컬럼이 비어있을 때 ENTER치면 에디터 값을 재설정
            if (e.Key == Key.Return)
            {
                //name칼럼에서만 처리
                string[] checkField = new string[] { GMod.DGridCol_Product.name };
                // Only the name column is handled.
                if (checkField.Contains(dataGrid.CurrentColumn.FieldName) == false)
                {
                    return;
                }

                string currValue = string.Empty;
                string editValue = string.Empty;

                //F2 수정시 currValue에 입력된 값 참조
                if (dataGrid.GetFocusedValue() != null)
                {
                    currValue = dataGrid.GetFocusedValue().ToString();
                }

                //F2로 수정모드에 들어가서 수정값을 입력하지 않고 ENTER키 칠 경우 editValue에 null이 담겨짐
                if (dataGrid.View.ActiveEditor != null)
                {
                    if (dataGrid.View.ActiveEditor.EditValue != null)
                    {
                        editValue = dataGrid.View.ActiveEditor.EditValue.ToString();
                    }
                }

                // Setting 1 and then an empty string changes the edit value twice, ending empty,
                // so the editor records an edit.
                if (currValue == string.Empty && editValue == string.Empty && dataGrid.View.ActiveEditor != null)
                {
                    dataGrid.View.ActiveEditor.EditValue = 1;
                    dataGrid.View.ActiveEditor.EditValue = string.Empty;
                }
            }
        }

        #region 그리드 탭이동
        /// <summary>
        /// Shows the editor when the grid contains only the input row and receives focus with no
        /// editor open.
        /// </summary>
        private void dataview_product_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_dtTable_Set != null && m_dtTable_Set.Rows.Count == 1 && dataview_product.ActiveEditor == null)
            {
                //신규등록시 탭으로 Focus될때 Editor가 보이지않아 키보드 입력이 어려워짐. Editor보이게 처리
                dataview_product.ShowEditor();
            }
        }

        //셀 탭 이동 중 재진입 방지
        private bool bChangedFocuse = false;

        /// <summary>
        /// Controls tab movement in the grid. Leaving the quantity column jumps to the name column
        /// of the next row, and columns that are not tab stops are skipped.
        /// </summary>
        private void dataview_product_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }

            //테이블 초기화 때 Exception남
            if (e.NewColumn == null || e.OldColumn == null)
            {
                return;
            }

            //HideEditor때 다시 FocusedColumnChanged이벤트 발생 
            if (bChangedFocuse == true)
            {
                return;
            }

            // Changing the focused row or column below raises this event again. The flag turns
            // that nested call into a no-op.
            bChangedFocuse = true;

            // rowHanlde, Newcolumn
            if (e.OldColumn.Name == "col_qty")
            {
                // After the quantity cell, focus goes to the next row's name cell, so parts can be
                // entered row after row from the keyboard.
                dataGrid.View.FocusedRowHandle = dataGrid.View.FocusedRowHandle + 1;
                dataGrid.CurrentColumn = dataGrid.Columns[GMod.DGridCol_Product.name];
                dataGrid.View.Focus();
            }
            else if (IsTabStopColumn(e.NewColumn.FieldName) == false)
            {
                // 탭 스톱 설정에 포함되지 않는 컬럼
                dataview_product.MoveNextCell();
            }

            // Reset so the next user-driven column change is handled again.
            bChangedFocuse = false;
        }

        private bool IsTabStopColumn(string _fieldName)
        {
            if (m_gridTabStops == null)
            {
                return true;
            }
            return m_gridTabStops.Contains(_fieldName);
        }
        #endregion 그리드 탭이동

        /// <summary>
        /// Copies one found product into list row _listindex. It rejects a product code that is
        /// already anywhere in the grid, including the target row itself.
        /// </summary>
        private bool InputProduct(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor, int _idx)
        {
            DataRow _row = m_dtTable_Set.Rows[_listindex];

            // 중복값 입력 검사 -> HideEditor발생으로 해당 cell은 빈칸. Alert
            if (Check_ProductCode(_prodFindedRow["code"].ToString()) == false)
            {
                // Picking the same product again, even in the row that already holds it, is
                // refused with this message.
                System.Windows.MessageBox.Show("이미 입력된 부품입니다", "확인");
                this.dataGrid.View.HideEditor();
                return false;
            }

            //Validate 메서드에 의해 같을값 갖더라도 새로 할당(검색한값으로 변경되도록....)
            if (_idx == 0)
            {
                // For the first product the name goes through the active editor, so the value that
                // validation commits is the found name and not the typed search text.
                this.dataGrid.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            }
            else
            {
                _row["name"] = _prodFindedRow["name"];
            }
            // The product code, codes, name and specification are copied into the row. The name is
            // written to the row directly for every product.
            _row["pcode"] = _prodFindedRow["code"];
            _row["code1"] = _prodFindedRow["code1"];
            _row["code2"] = _prodFindedRow["code2"];
            _row["name"] = _prodFindedRow["name"];
            _row["norm"] = _prodFindedRow["norm"];
            
            return true;
        }

        /// <summary>
        /// Appends the empty input row, linked to the current Code ("-1" before the first save) and
        /// with quantity 1.
        /// </summary>
        private void AddEmptyRow_ProductSet()
        {
            DataRow row = new DbObject.FixPresetSetTable(GVar.Db).GetNewRow(m_dtTable_Set);
            row["fcode"] = Code;
            // Read after GetNewRow has added the row, so seq is the row's 1-based position. For
            // example, it is 4 when three rows already existed.
            row["seq"] = m_dtTable_Set.Rows.Count;
            row["qty"] = 1;
            row["data_creator"] = GVar.LoginUser.UserCode;
            row["data_updater"] = GVar.LoginUser.UserCode;
        }

        /// <summary>
        /// Returns false when any row, the empty input row included, already has this product code.
        /// </summary>
        private bool Check_ProductCode(string _code)
        {
            for (int i = 0; i < m_dtTable_Set.Rows.Count; i++)
            {
                if (m_dtTable_Set.Rows[i][GMod.DGridCol_Product.pcode].ToString() == _code)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Passes the set fields of an edited row through ChangedAssign with their current values.
        /// </summary>
        private bool AssignData_Set(DataRow dtRow)
        {
            // 부속서비스 속성
            TableBase.ChangedAssign(dtRow, "fcode", dtRow["fcode"]);
            TableBase.ChangedAssign(dtRow, "pcode", dtRow["pcode"]);
            TableBase.ChangedAssign(dtRow, "seq", dtRow["seq"]);
            TableBase.ChangedAssign(dtRow, "qty", dtRow["qty"]);

            return true;
        }

        /// <summary>
        /// The inner join with product_m supplies name, norm and the codes, and leaves out set rows
        /// whose product is missing. The join with fix_preset_d lets SearchSet filter by office.
        /// </summary>
        private string GetSqlSelectSet()
        {
            string result = string.Empty;

            result = string.Concat
            (
                  " select ",
                  " s.fcode, s.pcode, m.name, m.norm, s.seq, s.qty, m.code1, m.code2, ",
                  " s.data_created, s.data_creator, s.data_updated, s.data_updater",
                  " from fix_preset_set as s",
                  " inner join product_m as m on s.pcode = m.code",
                  " inner join fix_preset_d as d on s.fcode = d.fcode"
                );
            return result;
        }

        /// <summary>
        /// Reloads the grid's part rows for _code and the login office in seq order, then appends
        /// the empty input row.
        /// </summary>
        private void SearchSet(string _code)
        {
            string strSql = GetSqlSelectSet();
            string whereText = string.Empty;

            int code;
            // A code that does not parse stays 0, so the filter uses fcode 0.
            int.TryParse(_code, out code);

            whereText += string.Format(" AND d.ocode = {0}", GVar.LoginUser.OfficeCode);
            whereText += string.Format(" AND s.fcode = {0}", code);

            if (whereText != string.Empty)
            {
                // Substring(4) drops the first " AND". " AND d.ocode = 3 AND s.fcode = 7" becomes
                // " d.ocode = 3 AND s.fcode = 7" after WHERE.
                strSql += " WHERE" + whereText.Substring(4);
            }
            strSql += " ORDER BY s.seq";

            if (m_dtTable_Set != null)
            {
                // The previous table is disposed before the grid is bound to the new one.
                m_dtTable_Set.Dispose();
            }
            m_dtTable_Set = GVar.Db.GetDataTable(strSql);
            this.dataGrid.ItemsSource = m_dtTable_Set;

            // Every load ends with the empty input row, which the rest of the window relies on
            // being last.
            AddEmptyRow_ProductSet();
        }
    }
}
