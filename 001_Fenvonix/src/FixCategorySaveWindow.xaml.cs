/*
 * Runs a dialog that adds or edits one row of the fix_category table, a tree up to three levels
 * deep keyed by a nine-character code2. Window_Loaded loads the row into two DataTables, prepares
 * a new row in add mode, and fills the text boxes. Saving goes through btnSave_Click. In add mode,
 * Insert_text first works out the next code2 and the parent names. AssignData then copies the text
 * boxes into the row, IsValid checks it, and DbInsert or DbUpdate writes it. The second table is a
 * baseline that Window_Closing uses to warn about unsaved name or remark edits.
 */
using ZalneVia;
using MjWpfControls;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.Modules;
using MjWpfForms;
using Fenvonix.DbObject;

namespace Fenvonix
{
    /// <summary>
    /// FixCategorySaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixCategorySaveWindow : Window
    {
        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// The row key to load; it starts at "-1" and, after each successful insert, holds the code
        /// read back from the inserted row.
        /// </summary>
        public string Code { get; set; }

        private FixCategoryTable m_dbObject;
        private DataTable m_dtTable;
        /// <summary>
        /// Loaded by the same query as m_dtTable, but AssignData writes only name and remarks into
        /// it, so it serves just to detect unsaved edits on close.
        /// </summary>
        private DataTable m_dtTable_temp;
        /// <summary>
        /// True once a record has been saved while continue-save is on, so that btnClose can still
        /// return DialogResult true.
        /// </summary>
        private Boolean C_Save_type;        //신규 저장후 창을 닫을지 말지 결정 하는 체크속성

        private IConfigManager m_cfgForm;   //현재 폼의 환경변수저장형태.

        private SaveMode m_saveMode;

        public FixCategorySaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();
            m_saveMode = _saveMode;

            m_dbObject = new FixCategoryTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1); // 폼환경변수파일 초기화

            Code = "-1";

            C_Save_type = false;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The steps run in a fixed order: the row must be loaded and, in add mode, a new row
            // prepared before RefreshData reads Rows[0].
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
                Close(); return;
            }

            txtCategoryName.MaxLength = 50;

            txtRemark.MaxLength = 100;

            //변수들 초기값 셋팅
            if (!LoadDataTable(Code)) {
                Close(); return;
            }



            switch (m_saveMode) {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    Fix_Category_Mast.Visibility = Visibility.Collapsed;
                    Fix_Category_Det.Visibility = Visibility.Visible;

                    chkContinueSave.Visibility = Visibility.Visible;

                    // Both tables get a new row so that the close check compares against a blank
                    // baseline in add mode.
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dbObject.GetNewRow(m_dtTable_temp);
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    Fix_Category_Mast.Visibility = Visibility.Visible;
                    break;
            }

            if (!RefreshData()) {
                Close(); return;
            }

            txtCategoryName.Focus();


            //폼환경변수값으로 신규등록후 계속등록 체크박스 체크여부 상태 변경
            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString()) {
                chkContinueSave.IsChecked = false;
            } else {
                chkContinueSave.IsChecked = true;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The warning appears only when the dialog did not succeed and the baseline row turns
            // Modified after AssignData copies name and remarks into it. Answering No cancels the
            // close and also skips the common closing step.
            if (this.DialogResult != true && m_dtTable_temp != null && m_dtTable_temp.Rows.Count > 0)
                if (AssignData() == true)
                    if (m_dtTable_temp.Rows[0].RowState == DataRowState.Modified)
                        if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No) {
                            e.Cancel = true; return;
                        }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 - 저장
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 화면보기 권한 체크
            if (!GVar.Auth.CheckAuth("FixCategoryManageWindow", AuthorityType.INPUT, false, true, true))
            { Close(); return; }
        }

        private bool LoadDataTable(string _code)
        {
            int code;
            // A non-numeric code returns false before any SQL is built, and the caller then closes
            // the window.
            if (!int.TryParse(_code, out code)) return false;

            string strSql = " select a.*, ";
            // cate_path is empty at level 0, the level-1 name at level 1, and "level1 > level2"
            // deeper.
            strSql += " case a.lv when 0 then ";
            strSql += " '' ";
            strSql += " when 1 then ";
            strSql += " a.cate1_name ";
            strSql += " else  ";
            strSql += " concat(a.cate1_name ,' > ',a.cate2_name)  ";
            strSql += " end as cate_path,  ";

            // Splits code2 into three three-character segments, so "003005001" gives "003", "005"
            // and "001".
            strSql += " left(code2,3) as selfcode0, ";
            strSql += " mid(code2,4,3) as selfcode1, ";
            strSql += " right(code2,3) as selfcode2, ";

            strSql += " b.name AS data_updater_name, c.name AS data_creator_name ";

            strSql += " from ((fix_category a  ";
            strSql += " left join employees b on a.data_updater=b.code) ";
            strSql += " left join employees c on a.data_creator=c.code) ";
            strSql += " where a.code = " + code;


            m_dtTable = GVar.Db.GetDataTable(strSql, true, false);
            m_dtTable_temp = GVar.Db.GetDataTable(strSql, true, false);

            // Only the first table is null-checked, and the second is assumed to load whenever the
            // first does.
            if (m_dtTable == null) return false;


            return true;
        }

        private bool RefreshData()
        {
            // Assumes the table has at least one row, whether loaded or added by GetNewRow.
            DataRow dr = m_dtTable.Rows[0];

            txtNamePath.Text = dr["cate_path"].ToString();

            txtCode0.Text = dr["selfcode0"].ToString();
            txtCode1.Text = dr["selfcode1"].ToString();
            txtCode2.Text = dr["selfcode2"].ToString();

            txtCategoryName.Text = dr["name"].ToString();

            txtRemark.Text = dr["remarks"].ToString();

            // In add mode the level, parent and audit boxes keep their existing contents, and
            // Insert_text later reads txtLv and txtParent_code from them.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtLv.Text = dr["lv"].ToString();

                txtParent_code.Text = dr["parent_code"].ToString();

                txtCate1_name.Text = dr["cate1_name"].ToString();
                txtCate2_name.Text = dr["cate2_name"].ToString();
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }




            return true;
        }

        private bool DbInsert()
        {
            // The *_name values are columns from the employee joins; setting them keeps the local
            // row consistent with the user IDs written beside them.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;

            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;



            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true)) return false;

            // Code is updated from the inserted row, so the caller can read the new key once the
            // dialog closes.
            Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            //저장이 완료되었다고 임시로 알려주자.

            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == true.ToString())  //계속 작성 체크박스의 폼환경변수 상태가 체크일때
            {
                if (m_saveMode == SaveMode.ADDNEW)                //등록폼이면?
                {
                    if (C_Save_type == true)
                        this.DialogResult = true;
                }

            }

        }

         
        private bool AssignData()
        {
            var drMine = m_dtTable.Rows[0];
            var drTemp = m_dtTable_temp.Rows[0];

                
            if (m_saveMode == SaveMode.ADDNEW)
               
            { 
                // The code field is set only in add mode; an empty box stores DBNull.
                if (txtCode.Text == string.Empty)
                    TableBase.ChangedAssign(drMine, "code", DBNull.Value);

                else TableBase.ChangedAssign(drMine, "code", int.Parse(txtCode.Text));
            }
                                                 
            TableBase.ChangedAssign(drMine, "code2", txtCode2_Total.Text);
            
            // An empty parent box leaves the row's existing parent_code untouched instead of
            // clearing it.
            if (txtParent_code.Text != string.Empty)
                TableBase.ChangedAssign(drMine, "parent_code", int.Parse(txtParent_code.Text));

            TableBase.ChangedAssign(drMine, "cate1_name", txtCate1_name.Text);
            TableBase.ChangedAssign(drMine, "cate2_name", txtCate2_name.Text);
            // int.Parse throws FormatException if txtLv is empty or not a number, because no
            // TryParse guards it.
            TableBase.ChangedAssign(drMine, "lv", int.Parse(txtLv.Text));
            TableBase.ChangedAssign(drMine, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(drMine, "remarks", txtRemark.Text);
          

            // Only these two fields are mirrored, so only name and remark edits trigger the
            // unsaved-changes prompt.
            TableBase.ChangedAssign(drTemp, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(drTemp, "remarks", txtRemark.Text);

            return true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (btnSave.IsFocused == false)
                btnSave.Focus();

           


            switch (m_saveMode){ 
                case SaveMode.ADDNEW:
                    // Add mode first generates code2 and the parent names into the text boxes,
                    // then falls through to the same assign, validate and save steps as edit mode.
                    if (!Insert_text()) return;
                    goto default;
                default:

                    if (!AssignData())
                        return;

                    if (!IsValid())
                        return;

                    bool saveSucc = false;
                    // Any mode other than ADDNEW or EDIT leaves saveSucc false and ends at the
                    // failure message.
                    switch (m_saveMode) {
                        case SaveMode.ADDNEW:
                            saveSucc = DbInsert();
                            break;
                        case SaveMode.EDIT:
                            saveSucc = DbUpdate();
                            break;
                    }


                    if (!saveSucc)
                    {
                        MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                        return;
                    }

                    if (m_saveMode == SaveMode.ADDNEW)                //등록폼이면?
                    {
                        // The decision reads the stored setting, not the checkbox;
                        // chkContinueSave_Click keeps the two in step.
                        if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())  //계속 작성 체크박스의 폼환경변수 상태가 체크가 아닐때
                        {
                            C_Save_type = false;
                            //창 닫아
                            this.DialogResult = true;
                        }
                        else
                        {
                            //창이 안닫혀지게함.
                            FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);

                            // Only name and remarks are cleared, so the level, parent and code
                            // boxes stay in place for the next entry under the same parent.
                            txtCategoryName.Text = "";
                            txtRemark.Text = "";

                            txtCategoryName.Focus();

                            C_Save_type = true;
                        }
                    }
                    else
                    {
                        this.DialogResult = true;
                    }
                    break;
            }
        }

        private bool IsValid()
        {
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                // An empty message suppresses the box, but focus still moves to the control
                // matching LastInvalidErrField when one is found and can take focus.
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }
                Control control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (control != null && control.Focusable)
                {
                    control.Focus();
                }

                return false;
            }

            return true;
        }
        private bool Insert_text()
        {
            string szlv = txtLv.Text;
            int parentCode;
            // A parent box that does not parse becomes the SQL literal NULL. "code = NULL" matches
            // no row, so the generated code2 query returns nothing and the text boxes keep their
            // previous values.
            string szparent_code = int.TryParse(txtParent_code.Text, out parentCode) ? parentCode.ToString() : "NULL";
            var reader = (System.Data.Common.DbDataReader)null;

            if (szlv == "0")
            {
                // The new top-level code2 is one more than the highest three-digit prefix,
                // zero-padded, followed by "000000". A prefix of "004" gives "005000000"; with no
                // rows, "001000000".
                string strSql =  " select concat(lpad(ifnull(max(a.code2), 0) + 1,3,0),'000000') as new_code2 from (";
                strSql += " select left(code2,3) as code2 from fix_category";
                strSql += " group by left(code2,3)) as a";



                if (GVar.Db.ExecuteReader(strSql, out reader, true)) {
                    if (reader.Read()) {
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }

                    reader.Close();
                }

            }
            else if (szlv == "1")
            {
                       // The LIKE on the parent's three-digit prefix also matches the parent row,
                       // whose middle segment is "000". Under parent "003000000" with children up
                       // to "003004000", max(mid) is "004", giving "003005000"; with no children
                       // it gives "003001000".
                       string strSql = " select concat(MAX(left(code2,3)), lpad(max(mid(code2,4,3)) + 1,3,0),'000') as new_code2 from fix_category";
                       strSql += " where ";
                       strSql += " code2 like concat((select ";
                       strSql += " left(code2,3) from fix_category ";
                       strSql += " where ";
                       strSql += " code = " + szparent_code;
                       strSql += "),'%') ";
                       strSql += " group by left(code2,3) ";

                       // Level-1 rows take their level-1 name from the parent's name.
                       string strSql2 = " select name from fix_category";
                       strSql2 += " where ";
                       strSql2 += " code = " + szparent_code;
                
                
                if(GVar.Db.ExecuteReader(strSql, out reader, false)) {
                    if (reader.Read())
                    { 
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                if (GVar.Db.ExecuteReader(strSql2, out reader, true))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = reader["name"] == DBNull.Value ? string.Empty : reader["name"].ToString();
                    }
                    reader.Close();
                }
            }
            else if (szlv == "2")
            {
                // Same scheme one level deeper: parent "003005000" matches its own "000" tail, so
                // the first child is "003005001", and after "003005007" comes "003005008".
                string strSql = " select concat(MAX(left(code2,6)), lpad(max(right(code2,3)) + 1,3,0)) as new_code2 from fix_category";
                strSql += " where ";
                strSql += " code2 like concat((select ";
                strSql += " left(code2,6) from fix_category ";
                strSql += " where ";
                strSql += " code = " + szparent_code;
                strSql += "),'%') ";
                strSql += " group by left(code2,6) ";

                // The self-join gets the grandparent's name as name1 and the parent's name as
                // name2, filling both path names for a level-2 row.
                string strSql2 = " select a.name as name1, b.name2 as name2 from fix_category as a,";
                strSql2 += " (select name as name2, parent_code from fix_category where ";
                strSql2 += " code = " + szparent_code;
                strSql2 += ") as b ";
                strSql2 += " where a.code = b.parent_code";


                if (GVar.Db.ExecuteReader(strSql, out reader, false))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }


                if (GVar.Db.ExecuteReader(strSql2, out reader, true))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = reader["name1"] == DBNull.Value ? string.Empty : reader["name1"].ToString();
                        txtCate2_name.Text = reader["name2"] == DBNull.Value ? string.Empty : reader["name2"].ToString();
                    }
                    reader.Close();
                }
            }

            // Each branch already closes its readers; this closes the last one again if a branch
            // left it open. Any level other than 0, 1 or 2 changes nothing and still returns true.
            if (reader != null) reader.Close();
            return true;
        }
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            //체크상태에 따른 폼환경변수 값변경.(체크상태 true, false)
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }
    }
}
