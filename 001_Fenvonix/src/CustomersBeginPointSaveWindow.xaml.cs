/*
 * Adds or edits one customer point adjustment, or, when Code stays "-1", adds one adjustment for
 * every customer selected in the caller's grid. Window_Loaded fills m_dtTable through
 * LoadDataTable, resets the row for new entries and shows it through RefreshData. btnSave_Click
 * copies the controls back with AssignData, checks the row with IsValid, then calls DbInsert,
 * DbMultiInsert or DbUpdate according to the mode and whether a customer is given. Code, Nidx and
 * m_Grid are read from Window_Loaded onward, so they only take effect if they are assigned before
 * the window loads. After a save they carry the saved keys back to the caller.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fenvonix.DbObject;
using ZalneVia;
using Fenvonix.Modules;
using System.Data.SqlClient;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// CustomersBeginPointSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomersBeginPointSaveWindow : Window
    {
        /// <summary>
        /// In ADDNEW this is the customer code. In EDIT it goes to LoadDataTable, which filters on
        /// b.nidx, so there it holds the adjustment's nidx. "-1" means no single customer, which is
        /// batch mode.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Set by DbInsert to the new row's nidx. After DbMultiInsert it becomes the
        /// comma-separated list of every nidx that was inserted.
        /// </summary>
        public string Nidx;
        /// <summary>
        /// Grid whose selected rows, read as DataRowView with a "code" column, supply the customers
        /// for a batch insert. If it is null, DbMultiInsert fails.
        /// </summary>
        public DevExpress.Xpf.Grid.GridControl m_Grid { get; set; }
        /// <summary>
        /// Validates row 0 and writes it to the database, and reports the failing field and message
        /// back to IsValid.
        /// </summary>
        PointEditTable m_dbObject;
        /// <summary>
        /// Row 0 of this table is the single record that every method reads and writes.
        /// DbMultiInsert reloads it once per customer.
        /// </summary>
        DataTable m_dtTable;
        ZalneVia.IConfigManager m_cfgForm;
        /// <summary>
        /// Picks both the query in LoadDataTable and the save path in btnSave_Click.
        /// </summary>
        SaveMode m_saveMode;

        public CustomersBeginPointSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_dbObject = new PointEditTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

            // "-1" marks batch mode unless the caller assigns a real code before the window loads.
            this.Code = "-1";
            this.Nidx = "-1";
            this.m_Grid = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 화면 설정 정보 불러오기
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            // Only a null table closes the window. An empty table is allowed, and the later steps
            // skip it.
            if (LoadDataTable(Code) == false)
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『조정등록』";

                    // The ADDNEW query left-joins point_edit on nidx = -1, so the adjustment
                    // fields usually come back empty. They are filled with today's date, 0 points
                    // and empty remarks. AcceptChanges then makes these defaults the baseline, so
                    // Window_Closing sees only the user's own edits as Modified.
                    if (m_dtTable != null && m_dtTable.Rows.Count > 0)
                    {
                        // 신규는 현재 날짜 세팅
                        m_dtTable.Rows[0]["dealdate"] = DateTime.Today;
                        m_dtTable.Rows[0]["point"] = 0;
                        m_dtTable.Rows[0]["remarks"] = "";

                        // 수정여부 초기화
                        m_dtTable.Rows[0].AcceptChanges();
                    }

                    break;

                case SaveMode.EDIT:
                    this.Title += "- 『조정수정』";
                    break;
            }

            // 사업장선택
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage &&
                GVar.ConfigDB.AddonCustShare &&
                Code != "-1" &&
                GVar.Db.GetDataRow("SELECT * FROM customers WHERE code = " + GMod.ConvertToInt(Code) + " AND custshare = 1") != null)
            {
                // The office group appears only when both add-ons are on, a single customer is
                // given and that customer has custshare = 1. RefreshData checks this visibility
                // before it fills the office fields.
                gbOfficeInfo.Visibility = Visibility.Visible;

                var param = new OfficesFindWindow.Params("");
                fbOffice.Parms = param;

                // The office can be chosen only for a new adjustment. An edit keeps the office it
                // was stored with.
                if (m_saveMode == SaveMode.ADDNEW)
                    fbOffice.IsEnabled = true;
            }

            // 자료 새로고침
            if (RefreshData() == false)
            {
                Close();
                return;
            }

            txtRemarks.MaxLength = 100;

            txtEditPoint.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //닫기 정책
            //신규입력, 수정일 시에 저장되지 않으면 닫힌다는 메시지 표시
            if (Code != "-1")
            {
                if (this.DialogResult != true)
                {
                    if (AssignData() && m_dtTable != null && m_dtTable.Rows.Count > 0 && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                    {
                        if (ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (this.DialogResult != true)
                {
                    if (IsUpdateYn() == true)
                    {
                        if (ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            

            // 화면 설정 정보 저장하기
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with no modifier key triggers Save. Handled keeps the key from reaching the
            // focused control.
            if (e.Key == Key.F2 && (int)e.KeyboardDevice.Modifiers == 0)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Closes the window after rendering when the user lacks input rights for the point
            // management screen.
            if (GVar.Auth.CheckAuth("CustomersBeginPointManageUC", AuthorityType.INPUT, false, true, true) == false)
            {
                this.Close();
                return;
            }

            // 거래처 없는 신규의 경우
            if(this.Code == "-1")
            {
                // This runs after Window_Loaded, so assigning Title here replaces the mode suffix
                // added there. Batch mode hides the customer group because there is no single
                // customer to show.
                gbCustInfo.Visibility = Visibility.Collapsed;
                Title = "포인트조정(일괄수정)";
            }
            else
            {
                gbCustInfo.Visibility = Visibility.Visible;
                Title = "포인트조정";
            }

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // The status bar shows creator and updater details, so it is hidden for a record
                // that does not exist yet.
                stbStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                stbStatus.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ADDNEW starts from customers and takes ocode and ccode from the customer, so a row
        /// exists even without an adjustment. EDIT starts from point_edit by nidx with inner joins,
        /// so a missing adjustment or customer gives zero rows, not null. Returns false only when
        /// GetDataTable returns null.
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            string sSql = string.Empty;
            if (m_saveMode == SaveMode.ADDNEW)
            {
                sSql = " select ";
                sSql += " a.code, a.code1, a.code2, a.comp_name, a.cur_pt, b.nidx, b.dealdate, a.ocode, a.code as ccode,";
                sSql += " b.point, b.remarks, b.data_creator, e2.name as data_creator_name, b.data_updater, e1.name as data_updater_name, b.data_updated, b.data_created";
                sSql += " , o.comp_name as oname";
                sSql += " from customers as a ";
                sSql += " INNER JOIN offices as o ON a.ocode = o.code";
                sSql += " left join point_edit as b on (a.code = b.ccode and a.ocode = b.ocode AND b.nidx = -1)";
                sSql += " left join employees e1 on b.data_updater = e1.code";
                sSql += " left join employees e2 on b.data_creator = e2.code";
                sSql += " where a.code =" + GMod.ConvertToInt(_code);
            }
            else
            {
                sSql = " select ";
                sSql += " a.code, a.code1, a.code2, a.comp_name, a.cur_pt, b.nidx, b.dealdate, b.ocode, b.ccode,";
                sSql += " b.point, b.remarks, b.data_creator, e2.name as data_creator_name, b.data_updater, e1.name as data_updater_name, b.data_updated, b.data_created";
                sSql += " , o.comp_name as oname";
                sSql += " from point_edit as b ";
                sSql += " INNER JOIN offices as o ON b.ocode = o.code";
                sSql += " inner join customers as a on a.code = b.ccode";
                sSql += " left join employees e1 on b.data_updater = e1.code";
                sSql += " left join employees e2 on b.data_creator = e2.code";
                sSql += " where b.nidx=" + GMod.ConvertToInt(_code);
            }

            m_dtTable = GVar.Db.GetDataTable(sSql, true);
            if (m_dtTable == null)
                return false;

            return true;
        }

        /// <summary>
        /// Copies row 0 into the controls. An empty table leaves the controls untouched, and the
        /// method always returns true.
        /// </summary>
        private bool RefreshData()
        {
            if (m_dtTable == null || m_dtTable.Rows.Count == 0) return true;

            DataRow drRow = m_dtTable.Rows[0];

            this.txtCode.Text = drRow["code1"].ToString();
            this.txtName.Text = drRow["comp_name"].ToString();
            this.txtCurPoint.Text = drRow["cur_pt"].ToString();
            this.dtpDealdate.EditValue = GMod.ConvertToDateTime(drRow["dealdate"]);
            this.txtEditPoint.Text = drRow["point"].ToString();
            this.txtRemarks.Text = drRow["remarks"].ToString();

            // The audit fields are shown only for a stored adjustment. Times use the yyyy-MM-dd
            // HH:mm:ss format.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // 작성일
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", drRow["data_created"]);
                this.txtDataCreatorName.Text = drRow["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", drRow["data_creator"]);
                // 수정일                    
                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", drRow["data_updated"]);
                this.txtDataUpdaterName.Text = drRow["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", drRow["data_updater"]);                
            }

            // 사업장
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage &&                
                gbOfficeInfo.Visibility == Visibility.Visible)
            {
                int iCode = GMod.ConvertToInt(drRow["code"]);
                int iOCode = GMod.ConvertToInt(drRow["ocode"]);
                string sOName = drRow["oname"].ToString();

                this.txtOCode.Text = iOCode.ToString();
                fbOffice.SetTextCode(iOCode, sOName);                

                // The per-office balance is looked up only for a single customer. If no balance
                // row exists, txtCurPointAtOffice keeps its previous text.
                if (Code != "-1")
                {
                    DataRow dr = LoadOfficeCustomerCurrentBalanceRow(iCode, iOCode);
                    if (dr != null)
                    {
                        double dSubPoint = GMod.ConvertToDouble(dr["cur_pt"]);
                        txtCurPointAtOffice.Text = dSubPoint.ToString();
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// A given _point, the computed difference in remaining-balance mode, is stored even when
        /// it is 0. Without one the typed value is stored.
        /// </summary>
        private bool AssignData(double? _point=null)
        {
            if (m_dtTable == null || m_dtTable.Rows.Count == 0) return true;

            DataRow drRow = m_dtTable.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // For a new row nidx is set to DBNull, so the insert does not carry the -1 or a
                // value from the join.
                drRow.ChangedAssign("nidx", DBNull.Value);
            }
            
            drRow.ChangedAssign("dealdate", this.dtpDealdate.EditValue);
            
            if (_point == null)
                drRow.ChangedAssign("point", this.txtEditPoint.Value);
            else
                drRow.ChangedAssign("point", _point);
            
            drRow.ChangedAssign("remarks", this.txtRemarks.Text);

            // Without a chosen office, ocode stays as loaded, which in ADDNEW is the customer's
            // own office.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && !string.IsNullOrEmpty(fbOffice.Code))
            {
                drRow.ChangedAssign("ocode", GMod.ConvertToInt(fbOffice.Code));                
            }
            return true;
        }
        #region 버튼 이벤트
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //저장버튼 클릭시 액션 발동
            if (!btnSave.IsFocused)
                btnSave.Focus();

            if (Code != "-1")
            {
                // In remaining-point mode the typed value is a target balance, and the stored
                // point is the difference. For example, a typed 500 with current points of 320
                // stores 180. In EDIT the customer code comes from the row, because Code holds the
                // nidx there.
                if (chkEditRemainPoint.IsChecked == true)
                {
                    double dCFlag = GMod.ConvertToDouble(this.txtEditPoint.Text) - CustomersTable.GetCurnPoint(m_saveMode == SaveMode.EDIT ? GMod.ConvertToInt(m_dtTable.Rows[0]["code"]) : GMod.ConvertToInt(Code));
                    if (!AssignData(dCFlag)) return;
                }
                else
                {
                    if (!AssignData()) return;
                }
            }
            else
            {
                // In batch mode the real assignment happens per customer inside DbMultiInsert.
                if (!AssignData()) return;
            }

            // 유효성 검사
            if (IsValid() == false) return;


            bool bRetVal = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    if (Code != "-1")
                    {
                        bRetVal = DbInsert();
                    }
                    else
                    {
                        bRetVal = DbMultiInsert();
                    }
                    break;

                case SaveMode.EDIT:
                    bRetVal = DbUpdate();
                    break;
            }

            // A false result covers both "nothing changed" and a failed save, so both show one
            // message. Setting DialogResult to true closes the window and passes the closing
            // check.
            if (bRetVal == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            else
            {
                // 알림창
                FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            }
            // 정상 종료
            DialogResult = true;
        }
        #endregion
        /// <summary>
        /// An empty table passes. On failure the error message is shown if there is one, and focus
        /// goes to the control that matches the failing field name.
        /// </summary>
        bool IsValid()
        {
            if (m_dtTable == null || m_dtTable.Rows.Count == 0) return true;

            if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                System.Windows.Controls.Control ctl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctl != null && ctl.Focusable)
                    ctl.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Stamps the logged-in user as both creator and updater. After the insert it reads code
        /// and nidx back from the row, and DbMultiInsert collects Nidx from there.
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

            // 신규입력된 Code 얻기
            this.Code = m_dtTable.Rows[0]["code"].ToString();
            this.Nidx = m_dtTable.Rows[0]["nidx"].ToString();
            return true;
        }

        /// <summary>
        /// Stamps only the updater. Code then becomes the nidx of the updated row.
        /// </summary>
        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (m_dbObject.UpdateRow(m_dtTable.Rows[0], true) == false)
            {
                return false;
            }
            this.Code = m_dtTable.Rows[0]["nidx"].ToString();
            return true;
        }

        /// <summary>
        /// Builds the customer list from the grid's selected rows. RemoveEmptyEntries drops empty
        /// codes, so an empty selection runs no iterations and returns true with an empty Nidx. A
        /// failure stops the loop, and inserts that already succeeded stay in place.
        /// </summary>
        private bool DbMultiInsert()
        {
            double dCFlag = 0;
            string sNidx = string.Empty;
            bool bRetVal = true;

            if (this.m_Grid == null)
            {
                return false;
            }

            string strCcodes;

            if (this.m_Grid.SelectedItems.Count > 0)
            {
                strCcodes = string.Join(",", m_Grid.SelectedItems.Cast<DataRowView>().Select(item => item["code"].ToString()));
            }
            else
            {
                strCcodes = string.Join(",", m_Grid.SelectedItems.Cast<DataRowView>().Select(row => row["code"].ToString()));
            }
      

            string[] codes = (strCcodes).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double max = codes.Length;

            ProgressDialog prg = new ProgressDialog();
            prg.Show(this.Owner, "포인트 일괄 조정중...", max);
            // 실제 작업처리
            foreach (string code in codes)
            {
                prg.Increase();

                // Each code reloads m_dtTable with that customer's row before AssignData and
                // DbInsert work on Rows[0]. The loop stops at the first load, validation or
                // insert that fails.
                if (LoadDataTable(code) == false || m_dtTable.Rows.Count == 0)
                {
                    bRetVal = false;
                    break;
                }

                // The difference is taken against each customer's own current points, so one typed
                // target gives every customer a different stored point.
                if (chkEditRemainPoint.IsChecked == true) //전체포인트 금액 적용
                {
                    dCFlag = 0;
                    dCFlag = GMod.ConvertToDouble(this.txtEditPoint.Text) - CustomersTable.GetCurnPoint(GMod.ConvertToInt(code));
                    AssignData(dCFlag);
                }
                else
                {
                    AssignData();
                }
                if (IsValid() == false)
                {
                    bRetVal = false;
                    break;
                }

                // 저장
                if (DbInsert() == false)
                {
                    bRetVal = false;
                    break;
                }

                // After inserts with nidx 12 and 13, sNidx is "12, 13, ". TrimEnd below turns it
                // into "12, 13".
                sNidx = sNidx + Nidx + ", ";

            }
            Nidx = sNidx.TrimEnd(new[] { ',', ' ' });


            prg.Close();


            return bRetVal;
        }


        /// <summary>
        /// Returns true when any control differs from the defaults set for a new entry. These
        /// defaults are today's date in yyyy-MM-dd form, 0 points and empty remarks.
        /// </summary>
        private bool IsUpdateYn()
        {
            bool bRetVal = false;

            if (this.dtpDealdate.DateText != DateTime.Now.ToString("yyyy-MM-dd")) bRetVal = true;
            if (GMod.ConvertToDouble(this.txtEditPoint.Text) != 0) bRetVal = true;
            if (string.IsNullOrEmpty(this.txtRemarks.Text) == false) bRetVal = true;

            return bRetVal;
        }

        private void btnEditRemainPointHelp_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute opens the help page with the system's default handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://guide.example/manage/guide_view.php?code=96") { UseShellExecute = true });
        }
        
        /// <summary>
        /// Reads the balance row for one customer at one office. Callers treat null as having no
        /// balance row.
        /// </summary>
        System.Data.DataRow LoadOfficeCustomerCurrentBalanceRow(int _ccode, int _ocode)
        {
            string sSql = "SELECT *";
            sSql += " FROM office_x_customer_current_balance";
            sSql += string.Format(" WHERE ccode = {0} AND ocode = {1}", _ccode, _ocode);

            return GVar.Db.GetDataRow(sSql);
        }

        /// <summary>
        /// After a successful office lookup, the office code is shown. For a single customer, that
        /// customer's balance at the new office is also shown.
        /// </summary>
        private void fbOffice_AfterFind(object sender, bool succ)
        {
            if (succ)
            {
                txtOCode.Text = fbOffice.Code;
                if (Code != "-1")
                {
                    if (m_dtTable == null || m_dtTable.Rows.Count == 0) return;

                    int iCode = GMod.ConvertToInt(m_dtTable.Rows[0]["code"]);
                    int iOCode = GMod.ConvertToInt(fbOffice.Code);

                    DataRow dr = LoadOfficeCustomerCurrentBalanceRow(iCode, iOCode);
                    if (dr != null)
                    {
                        double dSubPoint = GMod.ConvertToDouble(dr["cur_pt"]);
                        txtCurPointAtOffice.Text = dSubPoint.ToString();
                    }
                }
            }
        }

        private void btnOfficeHelp_Click(object sender, RoutedEventArgs e)
        {
            string sInfo = "저장 시 선택 사업장에 잔여포인트도 같이 적용됩니다.";
            // In batch mode an extra line explains which office applies when none is chosen.
            if(Code == "-1")
            {
                sInfo += "\n사업장 미선택 시 각 거래처의 관할 사업장으로 적용됩니다.";
            }
            ZalneVia.MsgBox.ShowInformation(sInfo);
        }
    }
}
