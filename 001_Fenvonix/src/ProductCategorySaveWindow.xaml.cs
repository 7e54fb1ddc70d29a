/*
 * Modal dialog that adds or edits one row of the product_category table, whose code2 column holds
 * a nine-digit path made of three 3-digit levels. The caller sets Code and the SaveMode. On
 * Loaded, the row for Code is read twice, into m_dtTable and m_dtTable_temp, and RefreshData shows
 * it; ContentRendered closes the window if the user lacks input authority. Saving runs Insert_text
 * (new rows only) to compute code2 and the parent names, then AssignData copies the controls into
 * the row, IsValid checks it, and DbInsert or DbUpdate writes it. Closing compares name and
 * remarks through m_dtTable_temp before discarding edits, and the continue-save choice is kept in
 * the per-window user config.
 */
using ZalneVia;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using MjWpfForms;

using Fenvonix.Modules;
using ZalneVia;
using Fenvonix.DbObject;
using System.Windows.Controls;
using System.ComponentModel;

namespace Fenvonix
{
    /// <summary>
    /// ProductCategorySaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductCategorySaveWindow : Window
    {
        //======================================================================
        #region - Constructors -

        public ProductCategorySaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_dbObject = new ProductCategoryTable(GVar.Db);
            // The user config is keyed by the class name, so settings such as chkContinueSave are
            // kept per window type.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

            // -1 is the default when the caller does not set Code, and LoadDataTable then queries
            // code = -1.
            Code = "-1";
        }

        #endregion

        #region - Field -

        private const int CODE_MAX_LENGTH = 4;

        private ProductCategoryTable m_dbObject = null;

        DataTable m_dtTable = null;
        /// <summary>
        /// Only name and remarks are ever written into this copy (see AssignData), so the
        /// unsaved-changes check in Window_Closing covers just those two fields.
        /// </summary>
        DataTable m_dtTable_temp = null;    // DB 저장유무를 확인하기 위한 임시 객체
        /// <summary>
        /// Set to true once a row has been saved with continue-save on, so btnClose_Click can still
        /// report DialogResult true to the caller.
        /// </summary>
        private bool C_Save_type = false;

        private IConfigManager m_cfgForm = null;
        private SaveMode m_saveMode;

        #endregion

        #region - Property -

        /// <summary>
        /// Code of the row to load; after DbInsert it holds the code read back from the inserted
        /// row.
        /// </summary>
        public string Code { get; set; }

        #endregion

        #region - Method -

        //-------------------------------------------------------------------
        #region - Event handlers -

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before any data is read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // 입력제한길이
            txtCategoryName.MaxLength = 50;
            txtRemark.MaxLength = 100;

            if (!LoadDataTable(Code))
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    // A new row shows only the detail panel and the continue-save checkbox; an
                    // edit shows the master panel.
                    this.Product_Category_Mast.Visibility = Visibility.Collapsed;
                    this.Product_Category_Det.Visibility = Visibility.Visible;
                    chkContinueSave.Visibility = Visibility.Visible;
                    // Both tables receive a new row here, before RefreshData reads Rows[0] from
                    // m_dtTable.
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dbObject.GetNewRow(m_dtTable_temp);
                    break;
                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    this.Product_Category_Mast.Visibility = Visibility.Visible;
                    break;
            }

            if (!RefreshData())
            {
                Close();
                return;
            }

            txtCategoryName.Focus();


            // The stored value is compared to "False", so any other stored string, including
            // "True", checks the box; chkContinueSave_Click writes the value back.
            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
            {
                chkContinueSave.IsChecked = false;
            }
            else
            {
                chkContinueSave.IsChecked = true;
            }
            //========================================================

            if (txtLv.Text == "2")
            {
                // The sort field is shown only for third-level categories (lv 2).
                dpSort.Visibility = Visibility.Visible;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

           // The prompt appears only when the dialog was not confirmed, both tables exist and,
           // after AssignData copies the controls in, the temp row's RowState is exactly Modified.
           // Answering No cancels the close. AssignData also writes into m_dtTable, which is not
           // saved here.
           if (DialogResult != true && m_dtTable != null && m_dtTable_temp != null && AssignData() && m_dtTable_temp.Rows[0].RowState == DataRowState.Modified && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Save
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // PreviewKeyDown tunnels down from the window first, so F2 without modifiers
                // triggers Save even while a text box has focus.
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }

        }

        /// <summary>
        /// Without INPUT authority for ProductCategoryManageWindow, the dialog closes right after
        /// it is drawn.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 모든 작업은 Loaded이벤트에서, UI와 관련된 작업은 ContentRendered에서.

            //권한 제어
            if (!GVar.Auth.CheckAuth("ProductCategoryManageWindow", AuthorityType.INPUT, false, true))
            {
                // 메시지 생략, CheckAuth 안으로...
                Close();
                return;
            }
        }
        #endregion

        //-------------------------------------------------------------------

        private bool LoadDataTable(string _code)
        {
            int codeValue;
            // Parsing to int before the value is concatenated into the SQL keeps anything but a
            // number out of the query; a non-numeric code makes Window_Loaded close the window.
            if (!int.TryParse(_code, out codeValue))
                return false;

            // cate_path is empty for lv 0, is cate1_name for lv 1, and is "cate1 > cate2" for
            // deeper levels.
            string strSql = " select a.*, ";

            strSql += " case a.lv when 0 then ";
            strSql += " '' ";
            strSql += " when 1 then ";
            strSql += " a.cate1_name ";
            strSql += " else  ";
            strSql += " concat(a.cate1_name ,' > ',a.cate2_name)  ";
            strSql += " end as cate_path,  ";

            // code2 is split into its three 3-character parts; for "005003002" this gives "005",
            // "003" and "002" (mid starts at position 4).
            strSql += " left(code2,3) as selfcode0, ";
            strSql += " mid(code2,4,3) as selfcode1, ";
            strSql += " right(code2,3) as selfcode2, ";

            strSql += " b.name AS data_updater_name, c.name AS data_creator_name ";
            strSql += " from ((product_category a  ";
            // The inner joins drop any category whose creator or updater code has no employees
            // row, so such a row is not found.
            strSql += " inner join employees b on a.data_updater=b.code) ";
            strSql += " inner join employees c on a.data_creator=c.code) ";

            strSql += " where a.code = " + codeValue;

            m_dtTable = GVar.Db.GetDataTable(strSql);
            // The same query runs a second time, so the temp table is an independent copy whose
            // row state tracks edits separately.
            m_dtTable_temp = GVar.Db.GetDataTable(strSql);

            // Only m_dtTable is checked, and an empty result still returns true.
            if (m_dtTable == null)
                return false;

            return true;
        }

        private bool RefreshData()
        {
            // Assumes a row exists at index 0: the loaded row in EDIT, or the one added by
            // GetNewRow in ADDNEW.
            DataRow row = m_dtTable.Rows[0];

            txtNamePath.Text = row["cate_path"].ToString();
            txtCode0.Text = row["selfcode0"].ToString();
            txtCode1.Text = row["selfcode1"].ToString();
            txtCode2.Text = row["selfcode2"].ToString();
            txtCategoryName.Text = row["NAME"].ToString();
            txtRemark.Text = row["REMARKS"].ToString();
            txtSort.Text = row["sort"].ToString();



            // Level, parent and audit fields are filled only when editing; for a new row they are
            // not taken from this row.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtLv.Text = row["lv"].ToString();
                txtParent_code.Text = row["parent_code"].ToString();
                txtCate1_name.Text = row["cate1_name"].ToString();
                txtCate2_name.Text = row["cate2_name"].ToString();
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                txtDataCreatorName.Text = row["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
            }

         

            return true;
        }

        //삽입
        private bool DbInsert()
        {
            // 등록자,변경자
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            // The name columns come from the employees joins in LoadDataTable; they are set here
            // too so the row matches the current user.
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;



            if (!m_dbObject.InsertRow(m_dtTable.Rows[0]))
                return false;

            // Code is read back from the row after InsertRow, so the caller can see the code of
            // the saved row.
            Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }


        //갱신
        private bool DbUpdate()
        {
            // Only the updater changes, and the creator fields keep their loaded values.
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // True is set only for a new-row dialog in continue-save mode after at least one save,
            // so the caller learns rows were added even though Save kept the window open. Setting
            // it closes a modal dialog and skips the unsaved prompt in Window_Closing.
            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == true.ToString() && m_saveMode == SaveMode.ADDNEW && C_Save_type == true)
            {
                DialogResult = true;
            }

        }

        /// <summary>UI입력데이터를 row에 옮기기</summary>
        private bool AssignData()
        {
            // Both tables must hold a row at index 0.
            DataRow row = m_dtTable.Rows[0];
            DataRow temp_row = m_dtTable_temp.Rows[0];

            // m_saveMode == SaveMode.EDIT 이면 대상 레코드를 불러오므로 code 의 데이터가 있으니,
            // 이번에는 m_saveMode == SaveMode.ADDNEW 일때만 치환해넣어준다.
            if (m_saveMode == SaveMode.ADDNEW)
                if (txtCode.Text == string.Empty)
                    TableBase.ChangedAssign(row, "code", DBNull.Value);
                else
                    TableBase.ChangedAssign(row, "code", int.Parse(this.txtCode.Text));

            // 나머지는 바뀔 가능성이 놓은 필드들


            TableBase.ChangedAssign(row, "code2", txtCode2_Total.Text);

            // An empty parent code leaves the row's parent_code as it is.
            if (txtParent_code.Text != string.Empty)
                TableBase.ChangedAssign(row, "parent_code", int.Parse(txtParent_code.Text));

            TableBase.ChangedAssign(row, "cate1_name", txtCate1_name.Text);
            TableBase.ChangedAssign(row, "cate2_name", txtCate2_name.Text);
            // txtLv must hold an integer here, or int.Parse throws.
            TableBase.ChangedAssign(row, "lv", int.Parse(this.txtLv.Text));

            TableBase.ChangedAssign(row, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(row, "remarks", txtRemark.Text);

            // Only these two fields go to the temp row, which Window_Closing uses for its dirty
            // check.
            TableBase.ChangedAssign(temp_row, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(temp_row, "remarks", txtRemark.Text);
            // sort is stored as the trimmed text.
            TableBase.ChangedAssign(row, "sort", txtSort.Text.Trim());
            return true;

        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // 먼저 포커스 이동을 시켜야 TextChanged이벤트 발생에 대한 이전 컨트롤의 대비가 되므로, 여기에 놔둠.
            if (!btnSave.IsFocused)
                btnSave.Focus();

            

            // A new row first gets its code2 and parent names from Insert_text, then falls through
            // via goto default into the shared assign, validate and save steps.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    if (!Insert_text()) return;

                    goto default;

                case SaveMode.EDIT:
                default:

                    if (!AssignData())
                        return;

                    if (!IsValid())
                        return;

                    bool fOk = false;
                    // The inner switch chooses insert or update; any other mode leaves fOk false
                    // and shows the failure message.
                    switch (m_saveMode)
                    {
                        case SaveMode.ADDNEW:
                            fOk = DbInsert(); break;
                        case SaveMode.EDIT:
                            fOk = DbUpdate(); break;
                    }

                    if (!fOk)
                    {
                        MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                        return;
                    }

                    if (m_saveMode == SaveMode.ADDNEW)
                    {
                        // Reads the saved config, which chkContinueSave_Click keeps in step with
                        // the checkbox.
                        if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                        {
                            C_Save_type = false;
                            DialogResult = true;
                            return;
                        }
                        else
                        {
                            // Continue mode keeps the window open for the next entry. Name and
                            // remark are cleared, and C_Save_type records that a save happened.
                            FloatMsg.Show("자료가 저장되었습니다.", this);
                            txtCategoryName.Text = "";
                            txtRemark.Text = "";
                            txtCategoryName.Focus();
                            C_Save_type = true;
                        }
                    }
                    else
                    {
                        DialogResult = true;
                        return;
                    }

                    break;
            }
        }

        // 저장시 입력 오류 검증
        private bool IsValid()
        {
            // Both modes rely only on the table-level check below.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                case SaveMode.EDIT:
                    break;  // 기본검증만 한다
            }



            // TableBase.IsValidInput에는 정해진 규약이 있다. 해당 규약은 AssignData의 구조를 따르므로,
            // 여기에 넣어서는 안된다. 반드시 AssignData() 이후 또는, 하위 함수여야한다.
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                // '아무 Validation 에러도 없었는데 Validation 만 실패'하는 경우를 피하기 위해 빈 문자열 처리
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                // 에러가 발생한 필드에 포커스 이동. 해당 컨트롤이 Focusable 속성이 
                // True 일 경우에는 컨트롤로 이동시키고, 그렇지 않을 경우 UI 이동없이 메시지박스만 출력
                System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                // Focus moves to the control mapped to the failing field when one exists and can
                // take focus; otherwise only the message is shown.
                if (ctrl != null && ctrl.Focusable)
                    ctrl.Focus();
                return false;
            }
            return true;
        }



        private bool Insert_text()
        {
            string strSql, strSql2, lv;
            string parent_code;
            System.Data.Common.DbDataReader reader = null;


            lv = txtLv.Text;
            int parentCodeValue;
            // A parent code that is not an integer becomes -1. The subqueries below then return no
            // prefix, the LIKE matches nothing, and txtCode2_Total keeps its text.
            parent_code = int.TryParse(txtParent_code.Text, out parentCodeValue) ? parentCodeValue.ToString() : "-1";
            if (lv == "0")
            {
                // A top-level code2 is the next three-digit prefix followed by "000000". If the
                // highest prefix is "004", the result is "005000000" (none: "001000000"). lpad keeps the width at
                // three digits, so prefix 999 plus one gives four digits and breaks the 3+3+3
                // layout.
                strSql = " select concat(lpad(ifnull(max(a.code2), 0) + 1,3,0),'000000') as new_code2 from (";
                strSql += " select left(code2,3) as code2 from product_category";
                strSql += " group by left(code2,3)) as a";


                #region - 검증 -
                if (GVar.Db.ExecuteReader(strSql, out reader))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                #endregion
            }
            else if (lv == "1")
            {
                // The LIKE keeps rows under the parent's 3-digit prefix, including the parent
                // itself with middle "000". With children "005001000" and "005002000" under parent
                // "005000000", the max middle "002" plus one gives "005003000"; with no children
                // the result is "005001000". A middle of 999 exceeds three digits as at level 0.
                strSql = " select concat(MAX(left(code2,3)), lpad(max(mid(code2,4,3)) + 1,3,0),'000') as new_code2 from product_category";
                strSql += " where ";
                strSql += " code2 like concat((select ";
                strSql += " left(code2,3) from product_category ";
                strSql += " where ";
                strSql += " code = " + parent_code;
                strSql += "),'%') ";
                strSql += " group by left(code2,3) ";

                // strSql2 reads the parent's name, which becomes the first-level name.
                strSql2 = " select name from product_category";
                strSql2 += " where ";
                strSql2 += " code = " + parent_code;


                if (GVar.Db.ExecuteReader(strSql, out reader, false))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                if (GVar.Db.ExecuteReader(strSql2, out reader))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = (reader["name"] == DBNull.Value) ? string.Empty : reader["name"].ToString();
                    }
                    reader.Close();
                }
            }
            else if (lv == "2")
            {
                // Same scheme on the parent's first six characters. For parent "005003000" with
                // children up to "005003004" the result is "005003005", and the parent alone gives
                // "005003001".
                strSql = " select concat(MAX(left(code2,6)), lpad(max(right(code2,3)) + 1,3,0)) as new_code2 from product_category";
                strSql += " where ";
                strSql += " code2 like concat((select ";
                strSql += " left(code2,6) from product_category ";
                strSql += " where ";
                strSql += " code = " + parent_code;
                strSql += "),'%') ";
                strSql += " group by left(code2,6) ";

                // b is the parent row and a is that row's own parent, so name1 is the top-level
                // name and name2 is the parent's name.
                strSql2 = " select a.name as name1, b.name2 as name2 from product_category as a,";
                strSql2 += " (select name as name2, parent_code from product_category where ";
                strSql2 += " code = " + parent_code;
                strSql2 += ") as b ";
                strSql2 += " where a.code = b.parent_code";

                if (GVar.Db.ExecuteReader(strSql, out reader, false))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                if (GVar.Db.ExecuteReader(strSql2, out reader))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = (reader["name1"] == DBNull.Value) ? string.Empty : reader["name1"].ToString();
                        txtCate2_name.Text = (reader["name2"] == DBNull.Value) ? string.Empty : reader["name2"].ToString();
                    }
                    reader.Close();
                }
            }

            // Closes the last assigned reader again. For lv values other than 0, 1 and 2, no query
            // runs, reader stays null and code2 is not computed.
            if (reader != null)
                reader.Close();

            return true;
        }


        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so "True" or "False" is stored, matching the strings compared
            // in Window_Loaded and btnSave_Click.
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }


        #endregion -------------------------------------------------------------------
    }
}
