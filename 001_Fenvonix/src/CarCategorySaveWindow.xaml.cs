/*
 * A dialog that adds or edits one car_category row and saves it through a CarCategoryTable. On
 * load the row is read by Code and copied into the text boxes. On save (the button or F2) a new
 * row first gets its nine-character code2 from its level and parent. The boxes are then copied
 * into the DataRow, validated, and inserted or updated. The "continue save" setting is kept in the
 * per-window user config and decides whether an add closes the dialog or clears the fields for
 * another entry.
 */
using ZalneVia;
using Fenvonix.DbObject;
using MjWpfForms;
using Fenvonix.Modules;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>CarCategorySaveWindow.xaml에 대한 상호 작용 논리</summary>
    public partial class CarCategorySaveWindow : Window
    {
        private const int CODE_MAX_LENGTH = 4;
        /// <summary>
        /// Holds the table's validation rules and its insert and update calls; m_dtTable.Rows[0] is
        /// the row it receives.
        /// </summary>
        private CarCategoryTable m_dbObject;

        /// <summary>
        /// The working copy of the single row that is shown, assigned and saved.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// A second, separate load of the same row; only name and remarks are written to it, so its
        /// RowState tells Window_Closing whether those two fields were edited.
        /// </summary>
        private DataTable m_dtTable_temp;

        /// <summary>
        /// Set true after a successful add while continuous saving is on, so btnClose_Click can
        /// still report success to the caller.
        /// </summary>
        private bool C_Save_type;

        /// <summary>
        /// Key of the row to load, as text; it stays "-1" unless the caller sets it before the
        /// window loads. After an add it holds the code read back from the inserted row.
        /// </summary>
        public string Code { get; set; }

        private IConfigManager m_cfgForm;

        private SaveMode m_saveMode;

        public CarCategorySaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_dbObject = new CarCategoryTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            Code = "-1";
            C_Save_type = false;
        }

        #region 창 핸들러
        /// <summary>
        /// 창이 닫힐 때
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The unsaved-changes prompt applies only when the dialog has not already returned
            // success.
            if (this.DialogResult != true)
            {
                // AssignData runs here as part of the check, pushing the current box values into
                // both rows; it always returns true, so the RowState test decides whether to
                // prompt.
                if (m_dtTable != null && m_dtTable.Rows.Count > 0 && m_dtTable_temp != null && m_dtTable_temp.Rows.Count > 0
                    && AssignData() && m_dtTable_temp.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // This shared close step runs only when the close is not cancelled.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// 창이 열린 후
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared load step comes first; if it fails, nothing is loaded.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            txtCategoryName.MaxLength = 50;
            txtRemark.MaxLength = 100;
            // A non-numeric Code makes the load fail and the window close.
            if (!LoadDataTable(Code))
            {
                this.Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    Product_Category_Mast.Visibility = Visibility.Collapsed;
                    Product_Category_Det.Visibility = Visibility.Visible;
                    chkContinueSave.Visibility = Visibility.Visible;
                    // Both tables get a new row here, before RefreshData reads Rows[0], so an add
                    // edits a fresh row and not the loaded one.
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dbObject.GetNewRow(m_dtTable_temp);
                    break;

                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    // In EDIT no row is added, so RefreshData needs the row loaded by Code to
                    // exist.
                    Product_Category_Mast.Visibility = Visibility.Visible;
                    break;

                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }

            if (!RefreshData())
            {
                this.Close();
                return;
            }

            txtCategoryName.Focus();

            // The setting is stored as the text of a bool, so "False" or a missing value gives
            // unchecked and any other text gives checked.
            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString() )
            {
                chkContinueSave.IsChecked = false;
            }
            else
            {
                chkContinueSave.IsChecked = true;
            }

            // The sort field is shown only for level 2 rows.
            if ( txtLv.Text == "2" )
            {
                dpSort.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 창이 로딩되고 ContentRendered 이벤트 발생할 때
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The rights check uses the management window's name, so users without INPUT rights
            // there see the dialog close right after it renders.
            if (!GVar.Auth.CheckAuth("CarCategoryManageWindow", AuthorityType.INPUT))
            {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// 창에 바로가기 키가 눌릴 때
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F2 without modifiers runs the same handler as clicking Save.
            if (e.Key == System.Windows.Input.Key.F2 && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }
        #endregion

        #region 도우미 함수
        /// <summary>
        /// Parses the key as a long before it is joined into the SQL, so only a number reaches the
        /// query. The same select runs twice to fill two independent tables.
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            long code;
            if (!long.TryParse(_code, out code))
                return false;

            // cate_path is built from the level: empty for level 0, cate1_name for level 1, and
            // "cate1_name > cate2_name" otherwise.
            string sQuery = " select a.*, ";
            sQuery += " case a.lv when 0 then ";
            sQuery += " '' ";
            sQuery += " when 1 then ";
            sQuery += " a.cate1_name ";
            sQuery += " else  ";
            sQuery += " concat(a.cate1_name ,' > ',a.cate2_name)  ";
            sQuery += " end as cate_path,  ";

            // code2 is split into its three three-character segments, for example "005003002"
            // gives "005", "003" and "002".
            sQuery += " left(code2,3) as selfcode0, ";
            sQuery += " mid(code2,4,3) as selfcode1, ";
            sQuery += " right(code2,3) as selfcode2, ";

            sQuery += " b.name AS data_updater_name, c.name AS data_creator_name ";
            sQuery += " from ((car_category a  ";
            sQuery += " left join employees b on a.data_updater=b.code) ";
            sQuery += " left join employees c on a.data_creator=c.code) ";
            sQuery += " where a.code = " + code;

            m_dtTable = GVar.Db.GetDataTable(sQuery, true, false);
            m_dtTable_temp = GVar.Db.GetDataTable(sQuery, true, false);
            // Only a failed query makes the load fail; a key with no row still returns true with
            // an empty table.
            if (m_dtTable == null)
                return false;

            return true;
        }

        private bool RefreshData()
        {
            var drCurr = m_dtTable.Rows[0];

            txtNamePath.Text = drCurr["cate_path"].ToString();
            txtCode0.Text = drCurr["selfcode0"].ToString();
            txtCode1.Text = drCurr["selfcode1"].ToString();
            txtCode2.Text = drCurr["selfcode2"].ToString();
            txtCategoryName.Text = drCurr["name"].ToString();
            txtRemark.Text = drCurr["remarks"].ToString();
            txtSort.Text = drCurr["sort"].ToString();

            // In ADDNEW the level, parent and category name boxes are not overwritten, so they
            // keep whatever they hold when the window loads; Insert_text and AssignData read them
            // later.
            if(m_saveMode != SaveMode.ADDNEW)
            {
                txtLv.Text = drCurr["lv"].ToString();
                txtParent_code.Text = drCurr["parent_code"].ToString();
                txtCate1_name.Text = drCurr["cate1_name"].ToString();
                txtCate2_name.Text = drCurr["cate2_name"].ToString();

                // 수정쪽에 정보 표시
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", drCurr["data_created"]);
                txtDataCreatorName.Text = drCurr["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", drCurr["data_creator"]);

                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", drCurr["data_updated"]);
                txtDataUpdaterName.Text = drCurr["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", drCurr["data_updater"]);
            }
            return true;
        }

        private bool DbInsert()
        {
            // The creator and updater names are joined columns, not car_category columns; they are
            // set so the row matches what a loaded row would show.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true))
                return false;

            // Code takes the row's code value after the insert, so the caller can read the saved
            // key.
            Code = m_dtTable.Rows[0]["code"].ToString();
            return true;
        }

        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        /// <summary>
        /// Turns text into a SQL literal. "12" gives "12", while "" or "abc" gives "NULL", so "code
        /// = NULL" matches no row.
        /// </summary>
        private static string ToSqlNumber(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "NULL";
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog. It is set to true here only after at least
            // one continuous-mode add, so the caller refreshes even though the user closed with
            // Close.
            if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == true.ToString() && m_saveMode == SaveMode.ADDNEW && C_Save_type == true)
                this.DialogResult = true;
        }

        // 현재 보여지고 있는 컨트롤의 값을 DataRow에 할당
        private bool AssignData()
        {
            DataRow drCurr = m_dtTable.Rows[0];
            DataRow drCurr_temp = m_dtTable_temp.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // code is written only in ADDNEW, and an empty box stores DBNull.
                if (txtCode.Text == string.Empty)
                    TableBase.ChangedAssign(drCurr, "code", DBNull.Value);
                else
                    TableBase.ChangedAssign(drCurr, "code", int.Parse(txtCode.Text));
            }
            TableBase.ChangedAssign(drCurr, "code2", txtCode2_Total.Text);

            // An empty parent box leaves the row's existing parent_code as it is.
            if(txtParent_code.Text != string.Empty)
                TableBase.ChangedAssign(drCurr, "parent_code", int.Parse(txtParent_code.Text));

            TableBase.ChangedAssign(drCurr, "cate1_name", txtCate1_name.Text);
            TableBase.ChangedAssign(drCurr, "cate2_name", txtCate2_name.Text);
            // lv must be an integer; the text is parsed with int.Parse.
            TableBase.ChangedAssign(drCurr, "lv", int.Parse(txtLv.Text));

            TableBase.ChangedAssign(drCurr, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(drCurr, "remarks", txtRemark.Text);

            // Only name and remarks go to the comparison row, so only these two fields can trigger
            // the close prompt.
            TableBase.ChangedAssign(drCurr_temp, "name", txtCategoryName.Text);
            TableBase.ChangedAssign(drCurr_temp, "remarks", txtRemark.Text);

            // sort is stored as trimmed text, not parsed.
            TableBase.ChangedAssign(drCurr, "sort", txtSort.Text.Trim());

            return true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!btnSave.IsFocused)
                btnSave.Focus();

            // Each add recomputes code2 and the parent names, so every save in continuous mode
            // gets the next free code.
            if (m_saveMode == SaveMode.ADDNEW && !Insert_text())
                return;

            // Boxes are copied into the row before validation, because IsValid checks the DataRow
            // and not the controls.
            if (!AssignData())
                return;

            if (!IsValid())
                return;

            bool bResult = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bResult = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bResult = DbUpdate();
                    break;
                default:
                    break;
            }

            if (!bResult)
            {
                // One message covers both a failed save and a save with nothing changed.
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                {
                    C_Save_type = false;
                    this.DialogResult = true;
                }
                else
                {
                    FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);
                    // Continuous mode keeps the window open and clears only name and remarks;
                    // level, parent and code boxes keep their values.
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
        }

        private bool IsValid()
        {
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                case SaveMode.EDIT:
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }

            // On failure the table object gives a message and a field name; the control bound to
            // that field name gets focus.
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                var control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (control != null && control.Focusable)
                    control.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills txtCode2_Total with the next code2 for the current level, and fills the parent
        /// category names for levels 1 and 2. It always returns true; a lookup that returns no row
        /// leaves the boxes unchanged.
        /// </summary>
        private bool Insert_text()
        {
            string get_code, get_parentcode;
            System.Data.Common.DbDataReader reader = null;
            get_code = txtLv.Text;
            get_parentcode = ToSqlNumber(txtParent_code.Text);
            string sQuery;

            if (get_code == "0")
            {
                // Top level: the largest first segment plus one, left-padded to 3 digits, followed
                // by "000000". For example, the largest "004" gives "005000000"; on an empty table,
                // "001000000".
                sQuery = " select concat(lpad(ifnull(max(a.code2), 0) + 1,3,0),'000000') as new_code2 from (";
                sQuery += " select left(code2,3) as code2 from car_category";
                sQuery += " group by left(code2,3)) as a";

                if (GVar.Db.ExecuteReader(sQuery, out reader, true))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }
            }
            else if (get_code == "1")
            {
                // Level 1: the parent's first segment plus the largest middle segment under that
                // prefix plus one, then "000". For example, parent "005000000" with child
                // "005002000" gives "005003000"; with no children, the parent's own "000" gives
                // "005001000".
                sQuery = " select concat(MAX(left(code2,3)), lpad(max(mid(code2,4,3)) + 1,3,0),'000') as new_code2 from car_category";
                sQuery += " where ";
                sQuery += " code2 like concat((select ";
                sQuery += " left(code2,3) from car_category ";
                sQuery += " where ";
                sQuery += " code = " + get_parentcode;
                sQuery += "),'%') ";
                sQuery += " group by left(code2,3) ";

                // Reads the parent's name as this row's cate1_name.
                var g_Query = " select name from car_category";
                g_Query += " where ";
                g_Query += " code = " + get_parentcode;

                if (GVar.Db.ExecuteReader(sQuery, out reader, false))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                if (GVar.Db.ExecuteReader(g_Query, out reader, true))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = reader["name"] == DBNull.Value ? string.Empty : reader["name"].ToString();
                    }
                    reader.Close();
                }
            }
            else if (get_code == "2")
            {
                // Level 2: the parent's first six characters plus the largest last segment under
                // them plus one. For example, parent "005003000" with child "005003001" gives
                // "005003002".
                sQuery = " select concat(MAX(left(code2,6)), lpad(max(right(code2,3)) + 1,3,0)) as new_code2 from car_category";
                sQuery += " where ";
                sQuery += " code2 like concat((select ";
                sQuery += " left(code2,6) from car_category ";
                sQuery += " where ";
                sQuery += " code = " + get_parentcode;
                sQuery += "),'%') ";
                sQuery += " group by left(code2,6) ";

                    // Joins the parent to its own parent, giving the grandparent's name as cate1
                    // and the parent's name as cate2.
                    var g_Query = " select a.name as name1, b.name2 as name2 from car_category as a,";
                    g_Query += " (select name as name2, parent_code from car_category where ";
                    g_Query += " code = " + get_parentcode;
                    g_Query += ") as b ";
                    g_Query += " where a.code = b.parent_code"; 


                if (GVar.Db.ExecuteReader(sQuery, out reader, false))
                {
                    if (reader.Read())
                    {
                        txtCode2_Total.Text = reader["new_code2"] == DBNull.Value ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }

                if (GVar.Db.ExecuteReader(g_Query, out reader, true))
                {
                    if (reader.Read())
                    {
                        txtCate1_name.Text = reader["name1"] == DBNull.Value ? string.Empty : reader["name1"].ToString();
                        txtCate2_name.Text = reader["name2"] == DBNull.Value ? string.Empty : reader["name2"].ToString();
                    }
                    reader.Close();
                }
            }

            // After a query, the last reader is closed again here as a final step.
            if (reader != null)
            {
                reader.Close();
            }
            return true;
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves the checkbox at once, so the choice applies to the next save and to later
            // openings of this window.
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }
    }
}
