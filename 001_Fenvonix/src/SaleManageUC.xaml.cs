/*
 * Shows sale detail lines for a date range, with optional office, customer, car, slip-type and
 * report-state filters, in dataGrid1, and acts on the rows a user picks. RefreshSheet rebuilds the
 * query into m_dtTable, keyed by (midx, seq). The bulk send handlers filter the selection, then
 * SendMolit posts each row through ModMolitApi. SendMolit writes results to the database and back
 * into m_dtTable, and collects failures in m_dtTable_Err for one dialog. Other handlers open the
 * receipt list, tax panel or sale entry panel for the chosen rows. Loaded must run before any
 * send, since it creates m_dtTable_Err, and a query must run before sending, since rows are found
 * by key in m_dtTable.
 */
using System;
using System.Windows.Controls;
using ZalneVia;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using System.Windows;
using System.Data;
using MjWpfControls;
using MjWpfForms;
using System.Windows.Input;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Fenvonix.BaseClasses;
using System.Linq;

namespace Fenvonix
{
    /// <summary>
    /// SaleManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleManageUC : MdiChildCommon
    {
        /// <summary>
        /// Per-form user settings, loaded by type name. They back LoadedCommon and ClosingCommon,
        /// and store the saved slip-type and report-state filter choices under their two keys.
        /// </summary>
        private ZalneVia.IConfigManager    m_cfgForm;
        /// <summary>
        /// Grid layout settings, looked up by the form config's ID and passed to SetMjStyle.
        /// </summary>
        private ZalneVia.IConfigManager    m_cfgGrid;
        /// <summary>
        /// Sale detail table object, created for BizMode.SALE. SendMolit uses it to store each
        /// report result (UpdateMolitResult).
        /// </summary>
        private SaleDetTable            m_detDbObject;
                
        /// <summary>
        /// Search parameters shared with the customer finder box. Its Ocode is changed when the
        /// office combo changes, and then the object is assigned to the finder again.
        /// </summary>
        private CustomersFindWindow.Params      m_custParam;
        /// <summary>
        /// Same role as m_custParam, for the car finder box.
        /// </summary>
        private CustomerCarFindWindow.Params    m_carParam;

        /// <summary>
        /// Result of the last RefreshSheet query and the grid's ItemsSource. It is null until the
        /// first query, and each query disposes and replaces it. Its primary key (midx, seq) lets
        /// SendMolit find the grid row for each sent record.
        /// </summary>
        private DataTable                       m_dtTable;
        /// <summary>
        /// Per-batch error list shown by ShowErrDataTable. SendMolit clears it at the start of
        /// every batch, and SetErrDataTable adds one row per failed record to its "midx" and "msg"
        /// columns.
        /// </summary>
        private DataTable                       m_dtTable_Err;

        public SaleManageUC()
        {
            InitializeComponent();

            //--- 환경설정 정보가져오기
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            // Depends on m_cfgForm from the line above, because the grid config is keyed by the
            // form config's ID.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // Created here rather than on load so it exists before any handler can fire.
            m_detDbObject = new SaleDetTable(GVar.Db, BizMode.SALE);
        }

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes and the controls and grid are never
            // set up.
            if (!LoadedCommon(m_cfgForm))
            {
                Close();
                return;
            }

            // Copy gives this screen its own empty error table, so the rows SetErrDataTable adds
            // do not go into the table GetErrEmptyTable returns.
            m_dtTable_Err = GMod.GetErrEmptyTable().Copy();

            InitControls();
            InitSpread();
        }

        private void InitControls()
        {
            // The office list gets an "ALL" top item and preselects the login user's office.
            // RefreshSheet treats index 0 as no office filter.
            FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            // Code dictionary 26 fills both this filter combo and the grid's slip-type column
            // below, so filter values and column display share one code set.
            FillComboBoxUtil.Fill(cmbFixSlipType, GMod.GetCodeDictionary_Dt(26), FillComboBoxUtil.TopItemType.ALL);
            
            //--- DevExpress.ComboBoxEdit    
            cmbColSlipType.ItemsSource = GMod.GetCodeDictionary(26);
            // The creator and updater columns both use one employee list.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);  // 등록직원
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);  // 수정직원
            cmbColTaxType.ItemsSource = GMod.GetCodeDictionary(4);
            
            //--- 기본값 설정          
            cmbFixSlipType.SelectedValue = Convert.ToSByte(m_cfgForm.GetValue("정비내역_정비구분", "-1"));
            // Restores the report-state filter index saved by cmbUpdCodeType_SelectionChanged. 0
            // means no filter; 1 to 3 map to the conditions built in RefreshSheet.
            cmbUpdCodeType.SelectedIndex = GMod.ConvertToInt(m_cfgForm.GetValue("정비내역_국토부신고여부", "0"));
            // The search range starts as today only.
            dtpDate.ToDay();

            // Customer search is limited to sale customers of the login office and allows
            // multi-select. A multi-select result comes back as ResultMutiCode, which RefreshSheet
            // reads first.
            m_custParam = new CustomersFindWindow.Params("");
            m_custParam.BizMode = BizMode.SALE;
            m_custParam.Ocode = GVar.LoginUser.OfficeCode;
            m_custParam.IsAllowMultiSelect = true;
            fbCustomers.Parms = m_custParam;

            // Car search is limited to the login office, also with multi-select.
            m_carParam = new CustomerCarFindWindow.Params("");
            m_carParam.Ocode = GVar.LoginUser.OfficeCode;
            m_carParam.IsAllowMultiSelect = true;
            fbCustomerCar.Parms = m_carParam;
        }

        private void InitSpread()
        {
            // Applies the saved grid style in detail-view mode. The column formats and summaries
            // below are added on top of it.
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DETAIL_VIEW);
            // Each numeric column takes its decimal places from the database config: quantities
            // use OptQtyDecNum, unit prices OptPriceDecNum, amounts OptAmtDecNum. The prod_
            // columns are per-line sums over parts from the dp subquery in RefreshSheet.
            this.dataGrid1.SetColumnTypeNumber("molit_prod_cnt", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            
            this.dataGrid1.SetColumnTypeNumber("prod_price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.SetColumnTypeNumber("prod_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.SetColumnTypeNumber("prod_sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("prod_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("prod_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("prod_tot_amt", GVar.ConfigDB.OptAmtDecNum);

            // Grand-total footer sums for the same columns, with the same decimal settings.
            this.dataGrid1.AddTotalSummary("price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.AddTotalSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("prod_price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.AddTotalSummary("prod_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.AddTotalSummary("prod_sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("prod_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("prod_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("prod_tot_amt", GVar.ConfigDB.OptAmtDecNum);

            // Group summaries, so each grid grouping shows its own subtotals for these columns.
            this.dataGrid1.AddGroupSummary("price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.AddGroupSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("prod_price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.AddGroupSummary("prod_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.AddGroupSummary("prod_sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("prod_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("prod_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("prod_tot_amt", GVar.ConfigDB.OptAmtDecNum);
        }

        /// <summary>
        /// Saves form settings and the grid layout when the panel closes, so the next open restores
        /// them.
        /// </summary>
        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            ClosingCommon(m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// Keyboard shortcuts, each acting only with no modifier keys: F5 queries, F10 prints the
        /// deal receipt, F11 opens the tax panel, and Escape closes the panel.
        /// </summary>
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F10:
                // WPF reports F10 as Key.System with the real key in SystemKey, so both cases test
                // SystemKey.
                case Key.System:
                    if (e.SystemKey == Key.F10 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrintDeal);
                        e.Handled = true;
                    }                    
                    break;
                case Key.F11:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrintTax);
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    {
                        // While a grid cell editor is open, Escape is left unhandled so the editor
                        // can cancel its edit instead of closing the panel.
                        if (dataGrid1.View.ActiveEditor != null)
                            return;

                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            ControlsUtil.PerformClick(btnClose); e.Handled = true;
                        }
                        break;
                    }
            }
        }

        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // Runs after load. Without view permission the panel closes; otherwise it runs the
            // first query.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                Close();
                return;
            }

            ControlsUtil.PerformClick(btnQuery);
        }

        private void btnPrintDeal_Click(object sender, RoutedEventArgs e)
        {
            // Row handles of the selection. Negative handles belong to group rows and are
            // unselected in the loop.
            int[] selRowHandles = this.dataGrid1.GetSelectedRowHandles();

            if (selRowHandles.Length == 0) return;

            // -1 means no customer seen yet. The first real row's ccode becomes selectCcode. Any
            // later row with a different ccode stops the action and clears the selection. Example:
            // selected rows with ccode 5, 5, 7 give the message on the third row.
            int selectCcode = -1;
            int currentCcode = -1;
            
            foreach (int nRow in selRowHandles)
            {
                if (nRow < 0)
                {
                    this.dataGrid1.UnselectItem(nRow);
                    continue;
                }

                DataRowView drv = this.dataGrid1.GetRow(nRow) as DataRowView;

                currentCcode = GMod.ConvertToInt(drv.Row["ccode"]);

                if (selectCcode != currentCcode)
                {
                    if (selectCcode != -1)
                    {
                        MsgBox.ShowInformation("한명의 고객만 선택해주세요.");
                        this.dataGrid1.UnselectAll();
                        return;
                    }

                    selectCcode = currentCcode;                    
                }
            }

            DateTime minDate;
            DateTime maxDate;
            
            // The receipt list gets the dealdate range of the chosen rows. When some rows have
            // receipt_yn set, only those rows count toward the range.
            MinMaxDateSelectedRows(out minDate, out maxDate);

            // Opens the receipt list for the single customer and that date range as a new MDI
            // child.
            WorkReceiptListManageUC wrUC = new WorkReceiptListManageUC(selectCcode, minDate, maxDate);
            MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            mw.MdiChildShow(wrUC);
        }

        private void btnPrintTax_Click(object sender, RoutedEventArgs e)
        {
            // The customer office comes from the customer finder first, and from the car finder
            // only when no customer is chosen. With neither, or no matching record, code and name
            // stay empty.
            string sOfficeCode = string.Empty;
            string sOfficeName = string.Empty;
            DataRow drOffice = null;

            if (!string.IsNullOrEmpty(fbCustomers.Code))
            {
                drOffice = CustomerOfficesTable.GetDataToCustomer(GVar.Db, fbCustomers.Code);
            }
            else if (!string.IsNullOrEmpty(fbCustomerCar.Code))
            {
                drOffice = CustomerOfficesTable.GetDataToCustomerCar(GVar.Db, fbCustomerCar.Code);
            }

            if (drOffice != null)
            {
                sOfficeCode = drOffice["code"].ToString();
                sOfficeName = drOffice["comp_name"].ToString();
            }

           // -1 means no row was picked. nadjMidx holds the row's taxno, with 0 when it has none.
           int nsaleMidx = -1;
            int nadjMidx = 0;
            string sdealdate = string.Empty;
            string edealdate = string.Empty;
            
            // With no selection the focused row is used; with one selected row, that row. With
            // several, only a dealdate range is built and nsaleMidx stays -1.
            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                DataRowView drv = (DataRowView)this.dataGrid1.GetFocusedRow();
                if (drv != null && drv["midx"] != DBNull.Value)
                {
                    nsaleMidx = (int)(drv["midx"]);
                    nadjMidx = drv["taxno"] == DBNull.Value ? 0 : (int)(drv["taxno"]);
                }
            }
            else if (this.dataGrid1.SelectedItems.Count == 1)
            {
                foreach (DataRowView drv in this.dataGrid1.SelectedItems)
                {
                    if (drv != null && drv["midx"] != DBNull.Value)
                    {
                        nsaleMidx = (int)(drv["midx"]);
                        nadjMidx = drv["taxno"] == DBNull.Value ? 0 : (int)(drv["taxno"]);
                    }
                }
            }
            else if (this.dataGrid1.SelectedItems.Count > 1)
            {
                foreach (DataRowView drv in this.dataGrid1.SelectedItems)
                {
                    if (drv != null && drv["midx"] != DBNull.Value)
                    {
                        // sdealdate is set from the first qualifying row only, and edealdate is
                        // overwritten on each row. So the range comes from the first and last rows
                        // in selection order, not from a scan for the earliest and latest.
                        if (sdealdate == string.Empty)
                        {
                            sdealdate = Convert.ToDateTime(drv["dealdate"].ToString()).ToString("yyyy-MM-dd");
                        }

                        edealdate = Convert.ToDateTime(drv["dealdate"].ToString()).ToString("yyyy-MM-dd");
                    }
                }
                // Removing the dashes from "yyyy-MM-dd" gives an eight-digit number that orders
                // the same way as the date. If the first row's number is larger than the last
                // row's, the two strings are swapped so the start is not after the end.
                if (sdealdate != string.Empty && edealdate != string.Empty && double.Parse(sdealdate.Replace("-","")) > double.Parse(edealdate.Replace("-", "")))
                {
                    string tmpChange = sdealdate;
                    sdealdate = edealdate;
                    edealdate = tmpChange;
                }
            }
            
            // Reuses an already open tax panel, found by its tag name. When the row has a taxno,
            // that number is passed as the second argument with the flag true. Otherwise midx is
            // passed twice, together with the date range.
            MdiChildCommon panel = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleTaxManageUC_");

            if (panel != null)
            {
                if (nadjMidx > 0)
                {
                    ((SaleTaxManageUC)(panel)).SetResult(nsaleMidx, nadjMidx, true, false, true, sOfficeCode, sOfficeName,true);
                    return;
                }
                ((SaleTaxManageUC)(panel)).SetResult(nsaleMidx, nsaleMidx, false, false, true , sOfficeCode, sOfficeName, true, sdealdate, edealdate);
                return;
            }

            // No tax panel is open, so one is created from its type name and shown before
            // SetResult is called. The calls below pass false as the last flag, where the
            // open-panel branch passes true.
            panel = Activator.CreateInstance(Type.GetType("Fenvonix.SaleTaxManageUC")) as MdiChildCommon;
            ((MainWindow)Application.Current.MainWindow).MdiChildShow(panel);

            if (nadjMidx > 0)
            {
                ((SaleTaxManageUC)(panel)).SetResult(nsaleMidx, nadjMidx, true, false, true, sOfficeCode, sOfficeName, false);
                return;
            }
            ((SaleTaxManageUC)(panel)).SetResult(nsaleMidx, nsaleMidx, false, false, true, sOfficeCode, sOfficeName, false, sdealdate, edealdate);
        }

        private void btnSendMolit_Click(object sender, RoutedEventArgs e)
        {
            // m_dtTable is null before the first query, so this check also blocks sends before any
            // query.
            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                MsgBox.ShowInformation("조회를 먼저 해주세요.");
                return;
            }
            int[] rowHandels = this.dataGrid1.GetSelectedRowHandles();
            if (rowHandels == null || rowHandels.Length == 0)
            {
                MsgBox.ShowInformation("자료 선택을 먼저 해주세요.");
                return;
            }
            // 그룹행 제외.
            rowHandels = rowHandels.Where(handle => handle >= 0).ToArray();
            // Rows that already have an update code, that have no reportable parts, or that fail
            // IsValaidMolitSend are unselected without a message. What stays selected is what gets
            // sent.
            foreach (int handel in rowHandels)
            {

                DataRowView drv = this.dataGrid1.GetRow(handel) as DataRowView;
                if (drv.Row["molit_upd_code"] != DBNull.Value)
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }
                if (drv.Row["molit_prod_cnt"].ToString() == "0")
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }
                    
                if (!IsValaidMolitSend(drv.Row, false))
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }
            }


            // The selection is read again because UnselectItem in the loop changed it.
            rowHandels = this.dataGrid1.GetSelectedRowHandles().Where(handle => handle >= 0).ToArray();
            if (rowHandels == null || rowHandels.Length == 0)
            {
                MsgBox.ShowInformation("미신고 자료 또는 신고가 가능한 자료만 선택 해주세요.");
                return;
            }

            rowHandels = rowHandels.Where(handle => handle >= 0).ToArray();
            // "N" is the update code for a new report. GetMolitDatas changes it to "R" for rows
            // whose earlier result was MSG60007.
            SendMolit(rowHandels, "N");
        }

        private void btnSendMolit_Del_Click(object sender, RoutedEventArgs e)
        {
            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                MsgBox.ShowInformation("조회를 먼저 해주세요.");
                return;
            }

            int[] rowHandels = this.dataGrid1.GetSelectedRowHandles();
            if (rowHandels == null || rowHandels.Length == 0)
            {
                MsgBox.ShowInformation("자료 선택을 먼저 해주세요.");
                return;
            }
            // Group rows have negative handles and carry no data row, so they are dropped before
            // GetRow is called.
            rowHandels = rowHandels.Where(handle => handle >= 0).ToArray();

            //제외
            foreach (int handel in rowHandels)
            {
                DataRowView drv = this.dataGrid1.GetRow(handel) as DataRowView;
                // Only rows that were reported already and not cancelled can be cancelled: no
                // update code, zero reportable parts, code "D", or failed validation unselect the
                // row.
                if (drv.Row["molit_upd_code"] == DBNull.Value)
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }
                if (drv.Row["molit_prod_cnt"].ToString() == "0")
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }

                if (drv.Row["molit_upd_code"].ToString() == "D")
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }

                if (!IsValaidMolitSend(drv.Row, false))
                {
                    this.dataGrid1.UnselectItem(handel);
                    continue;
                }
            }

            // The selection is read again after the unselects above. The count in the confirm
            // prompt is the number of rows actually sent.
            rowHandels = this.dataGrid1.GetSelectedRowHandles();
            rowHandels = rowHandels.Where(handle => handle >= 0).ToArray();
            if (rowHandels == null || rowHandels.Length == 0)
            {
                MsgBox.ShowInformation("신고한 자료만 선택을 해주세요.");
                return;
            }
            if (MsgBox.ShowYesNo(string.Format("정말로 {0}건의 국토부신고를 일괄로 취소할까요?", rowHandels.Length), "국토부신고취소") == MessageBoxResult.No)
                return;
            string updReason = string.Empty;
            // The typed reason goes into each sent row's molit_upd_reason. The send continues even
            // if the box returns the empty default.
            updReason = InputBox.Show(this.Owner, "삭제 경정사유를 입력해주세요.", updReason, "정비삭제신고");

            SendMolit(rowHandels, "D", updReason);
        }

        //-----------------------------------------------
        // 일괄로 국토부신고
        private bool SendMolit(int[] rowhandels, string _updCode, string updReason= "")
        {
            // Each batch starts with an empty error list. Every record either succeeds or adds one
            // error row, so the dialog at the end lists only this batch.
            m_dtTable_Err.Clear();
            // One send row is built per grid handle, already carrying its update code and reason.
            DataTable vtSendDatas = GetMolitDatas(rowhandels, _updCode, updReason);
            DataTable vtProd;
            int midx;
            int seq;
            string resultStr = string.Empty;

            string resultcode;
            string resultdetail;
            string updsn;
            string molitUpdReason = string.Empty;
            int nSuccCnt = 0;

            foreach (DataRow drSend in vtSendDatas.Rows)
            {
                //api로 국토부신고할 대상데이터에 해당하는 부품
                midx = GMod.ConvertToInt(drSend["midx"]);
                seq = GMod.ConvertToInt(drSend["seq"]);
                // Loads the parts of this line that have a work id. A line with none is logged and
                // skipped before any number is created or anything is sent.
                vtProd = GetMolitProdDatas(midx, seq);
                if (vtProd == null || vtProd.Rows.Count == 0)
                {
                    SetErrDataTable(drSend, "국토부신고 가능한 부품이 없습니다.");
                    continue;
                }

                //---성공한 건이 실패하면 -> 다시 성공처리하면 중복된 고유번호 처리안됨.
                if (drSend["molit_imprmn_no"] == DBNull.Value)
                {
                    // The generated number is stored on the send row, so it goes out with the
                    // request and is saved with the result.
                    drSend["molit_imprmn_no"] = ModMolitApi.CreatedImprmnNo(midx, seq);
                }

                //---국토부단말기로 출고데이터를 일괄 신고(성공)
                if (!ModMolitApi.SendVhcleImprmnHist(drSend, vtProd, out resultStr))
                {
                    // On a failed send, resultStr holds the failure text, which goes into the
                    // error list.
                    SetErrDataTable(drSend, resultStr);
                    continue;
                }

                // Finds the grid row by the (midx, seq) primary key set in RefreshSheet, to show
                // the new state without a requery. If no row is found, only the database is
                // updated.
                DataRow dr = m_dtTable.Rows.Find(new object[] { midx, seq });
                // A successful send returns JSON, from which the result code, the detail text and
                // the receipt update serial are read.
                JObject jo = JObject.Parse(resultStr);
                resultcode = jo["resultcode"].ToString(); //처리결과코드
                resultdetail = jo["resultdetail"].ToString(); //처리결과상세내용
                updsn = jo["rceptupdsn"].ToString(); //접수경정일련번호

                string imprmnNo = drSend["molit_imprmn_no"].ToString();
                string updCode = drSend["molit_upd_code"].ToString();
                molitUpdReason = drSend["molit_upd_reason"].ToString();

                // MSG50000 is counted as success. MSG60007 is still stored and shown in the grid,
                // but it is also logged as an error and not counted, so the batch reports as
                // incomplete. Any other code only logs resultdetail.
                switch (resultcode)
                {
                    case "MSG50000":         // 저장 성공
                        {

                            // If saving the result to the database fails, the grid row is left
                            // unchanged and the record is logged as an error.
                            if (!m_detDbObject.UpdateMolitResult(midx, seq, imprmnNo, resultcode, resultdetail, updsn, updCode, molitUpdReason))
                            {
                                SetErrDataTable(drSend, "국토부신고정보를 저장하지 못했습니다.");
                                continue;
                            }
                            if (dr != null)
                            {
                                dr["molit_yn"] = true;
                                dr["molit_imprmn_no"] = imprmnNo;
                                dr["molit_resultcode"] = resultcode;
                                dr["molit_resultdetail"] = resultdetail;
                                dr["molit_recept_upd_sn"] = updsn;
                                dr["molit_upd_code"] = updCode;
                                dr["molit_upd_reason"] = molitUpdReason;
                            }
                            nSuccCnt += 1;
                        }
                        break;
                    case "MSG60007":
                        if (!m_detDbObject.UpdateMolitResult(midx, seq, imprmnNo, resultcode, resultdetail, updsn, updCode, molitUpdReason))
                        {
                            SetErrDataTable(drSend, "주행거리 오류 국토부신고 정보를 업데이트하지 못했습니다.");
                            continue;
                        }
                        if (dr != null)
                        {
                            dr["molit_yn"] = true;
                            dr["molit_imprmn_no"] = imprmnNo;
                            dr["molit_resultcode"] = resultcode;
                            dr["molit_resultdetail"] = resultdetail;
                            dr["molit_recept_upd_sn"] = updsn;
                            dr["molit_upd_code"] = updCode;
                            dr["molit_upd_reason"] = molitUpdReason;
                        }
                        SetErrDataTable(drSend, resultdetail);
                        break;
                    default:
                        SetErrDataTable(drSend, resultdetail);
                        break;
                }
            }//----------------

            // Every record that was not counted added an error row. Example: 5 send rows with 3
            // successes opens the error dialog headed "5건 중 3건 성공" and returns false. Only a full
            // success shows the short floating message.
            if (nSuccCnt != vtSendDatas.Rows.Count)
            {
                ShowErrDataTable("※ 처리대상 " + vtSendDatas.Rows.Count.ToString() + "건 중 " + nSuccCnt.ToString() + "건 성공");
                return false;
            }
            
            FloatMsg.Show("※ 처리대상 " + vtSendDatas.Rows.Count.ToString() + "건 중 " + nSuccCnt.ToString() + "건 성공", this,false,1000);
            return true;
        }

        private DataTable GetMolitDatas(int[] rowhandles, string _updCode, string _updReason="")
        {
            //정적으로 스키마 불러오기
            DataTable vtReturn = ModMolitApi.GetMolitDatasEmpty();
            vtReturn.Columns.Add("dealnum", typeof(string));
            vtReturn.Columns.Add("midx", typeof(int));
            vtReturn.Columns.Add("seq", typeof(int));

            // Handles must be non-negative data-row handles; callers filter out group rows before
            // calling.
            foreach (int nR in rowhandles)
            {
                DataRowView drv = this.dataGrid1.GetRow(nR) as DataRowView;
                DataRow dr = vtReturn.NewRow();
                dr["dealnum"] = drv.Row["dealnum"];
                dr["midx"] = drv.Row["midx"];
                dr["seq"] = drv.Row["seq"];
                dr["imprmn_entnum"] = drv.Row["imprmn_entnum"];
                dr["molit_imprmn_no"] = drv.Row["molit_imprmn_no"];
                dr["car_number"] = drv.Row["car_number"];
                dr["dealdate"] = drv.Row["dealdate"];
                dr["completedate"] = drv.Row["completedate"];
                dr["dlivydate"] = drv.Row["dlivydate"];
                // Office phone, line charge name and office name are copied from the grid's
                // aliased columns (o_telno1, m_charge_name, o_comp_name) into the send schema's
                // plain names.
                dr["telno1"] = drv.Row["o_telno1"];
                dr["charge_name"] = drv.Row["m_charge_name"];
                dr["km"] = drv.Row["km"];
                dr["add_repair_yn"] = drv.Row["add_repair_yn"];


                // 이미 신고한 데이터가 경정사항이 있을수도 있으니..
                if (_updCode != "D" && drv.Row["molit_resultcode"] != DBNull.Value && drv.Row["molit_resultcode"].ToString() == "MSG60007")
                {
                    dr["molit_upd_code"] = "R";
                }
                else
                {
                    dr["molit_upd_code"] = _updCode;
                }

                dr["molit_upd_reason"] = _updReason;
                dr["comp_name"] = drv.Row["o_comp_name"];
                dr["acdntat"] = drv.Row["acdntat"];

                vtReturn.Rows.Add(dr);
            }
            return vtReturn;
        }

        private DataTable GetMolitProdDatas(int _midx, int _seq)
        {
            // Returns pstate and work id for each part of one sale line. The inner joins keep only
            // parts whose product has a work id code, which matches how molit_prod_cnt is counted
            // in RefreshSheet.
            string strSql = "SELECT ";
            strSql += "dp.pstate, mwi.work_id as molit_work_id";
            strSql += " FROM sale_m m";
            strSql += " INNER JOIN sale_d d ON m.midx = d.midx";
            strSql += " INNER JOIN sale_d_prod dp ON d.midx = dp.midx AND d.seq = dp.seq";
            strSql += " INNER JOIN product_m p ON dp.pcode = p.code";
            strSql += " INNER JOIN molit_work_id mwi ON p.molit_work_id_code = mwi.code";
            strSql += string.Format(" WHERE d.midx = {0} AND d.seq = {1}", _midx, _seq);
            DataTable dt = GVar.Db.GetDataTable(strSql, true);
            // Returns null for both an empty result and a null result, so SendMolit needs only one
            // check.
            return dt == null || dt.Rows.Count == 0 ? null : dt;
        }
        
        private void ShowErrDataTable(string _sMsg)
        {
            // Shows the batch's error rows and the totals message in a modal dialog owned by the
            // panel's owner window.
            new SLinkerErrDialog(18)
            {
                m_dtTable = m_dtTable_Err,
                m_TotalMsg = _sMsg,
                Owner = this.Owner,
            }.ShowDialog();
        }

        private void SetErrDataTable( DataRow _nRow, string _sMsg)
        {
            // Each error row labels the record by its formatted dealnum followed by (midx, seq).
            DataRow dr = m_dtTable_Err.NewRow();

            string dealnum = _nRow["dealnum"].ToString();
            // Splits dealnum into its first 6 characters, the next 4 and the rest, joined by
            // dashes. Example: "1234561234123" with midx 10 and seq 2 gives "123456-1234-123 (10,
            // 2)". A dealnum shorter than 10 characters makes Substring throw.
            dr["midx"] = dealnum.Substring(0, 6) + "-" + dealnum.Substring(6, 4) + "-" + dealnum.Substring(10) + string.Format(" ({0}, {1})", _nRow["midx"], _nRow["seq"]);
            dr["msg"] = _sMsg;
            m_dtTable_Err.Rows.Add(dr);
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the separate "(GV)PrintYn" permission. Without it, a message is shown
            // and nothing prints.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            // Prints the grid in landscape, with the panel title and the login office name in the
            // header.
            MjDataGridPrintContent mjprint = new MjDataGridPrintContent();
            mjprint.Header.Title = this.Title;
            mjprint.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            mjprint.IsLandscape = true;
            this.dataGrid1.PrintDialog(mjprint);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid as it is currently shown.
            GMod.ExportToExcel(this.dataGrid1);      
        }

        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means the combo is getting its first value during setup, so no
            // requery happens then.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // A customer or car chosen for the old office is cleared together with the shown rows,
            // since it may not belong to the new office.
            if (fbCustomers.Code != string.Empty)
            {
                fbCustomers.Text = string.Empty;
                m_dtTable.Clear();
            }

            if (fbCustomerCar.Code != string.Empty)
            {
                fbCustomerCar.Text = string.Empty;
                m_dtTable.Clear();
            }

            // Both finders are limited to the newly chosen office, and the params are assigned
            // again so the finder boxes use the new Ocode. The value is parsed as an int.
            m_custParam.Ocode = int.Parse(cmbOffice.SelectedValue.ToString());
            fbCustomers.Parms = m_custParam;

            m_carParam.Ocode = int.Parse(cmbOffice.SelectedValue.ToString());
            fbCustomerCar.Parms = m_carParam;
            
            ControlsUtil.PerformClick(btnQuery);
        }


        /// <summary>
        /// Skips the setup selection. Later changes are saved under the same key that InitControls
        /// reads, then the grid is requeried.
        /// </summary>
        private void cmbFixSlipType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            
            m_cfgForm.SetValue("정비내역_정비구분", this.cmbFixSlipType.SelectedValue.ToString());            
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Saves the report-state index under the key InitControls restores, then requeries.
        /// </summary>
        private void cmbUpdCodeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            
            m_cfgForm.SetValue("정비내역_국토부신고여부", this.cmbUpdCodeType.SelectedIndex.ToString());
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Any finished customer search requeries, whether or not it found a match.
        /// </summary>
        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Same as the customer finder: requery after every car search.
        /// </summary>
        private void fbCustomerCar_AfterFind(object sender, bool succ)
        {
            ControlsUtil.PerformClick(btnQuery);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Every filter change and shortcut comes through this button to RefreshSheet.
            RefreshSheet();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs the Closing handler, which saves settings and layout.
            Close();
        }

        // 그리드 행의 신고 버튼으로 개별 국토부신고
        private void btnMolit_Click(object sender, RoutedEventArgs e)
        {
            // Single-row reporting needs the "Sale_Enable_MOLIT" permission and uses the focused
            // row. Failed validation shows its message, because the default _isShowMsg is true.
            if (!GVar.Auth.CheckAuth("Sale_Enable_MOLIT", AuthorityType.VIEW_OR_USE))
            {
                return;
            }

            DataRowView drv = (DataRowView)this.dataGrid1.GetFocusedRow();

            if (drv == null)
            {
                return;
            }

            DataRow dr = drv.Row;

            if (!IsValaidMolitSend(dr))
            {
                return;
            }

            // A direct unboxing cast, so midx and seq must hold ints.
            int midx = (int)(dr["midx"]);
            int seq = (int)(dr["seq"]);

            // The report window is modal. Only a true dialog result copies its outcome back into
            // the grid row, so the row shows the new state without a requery.
            View.SendMolitWindow wnd = new View.SendMolitWindow(midx, seq);
            wnd.Owner = this.Owner;

            bool? bres = wnd.ShowDialog();

            if (bres == true)
            {
                dr["molit_yn"] = true;
                dr["molit_imprmn_no"] = wnd.ImprmnNo;
                dr["molit_resultcode"] = wnd.ResultCode;
                dr["molit_resultdetail"] = wnd.ResultDetail;
                dr["molit_recept_upd_sn"] = wnd.ReceptUpdSn;
                dr["molit_upd_code"] = wnd.UpdCode;
                dr["molit_upd_reason"] = wnd.UpdReason;
            }
        }

        private bool IsValaidMolitSend(DataRow _dtRow, bool _isShowMsg = true)
        {
            // Checks run in order, and the first failure's message is the one returned. Bulk sends
            // pass false, so invalid rows are dropped silently. Any exception raised here,
            // including a failed conversion, is caught and gives false.
            try
            {
                if (string.IsNullOrEmpty(_dtRow["imprmn_entnum"].ToString()))
                {
                    throw new Exception("사업장관리에서 사업장에 정비업체번호를 먼저 입력해주세요.");
                }

                if (string.IsNullOrEmpty(_dtRow["o_telno1"].ToString()))
                {
                    throw new Exception("사업장관리에서 사업장에 회사전화1를 먼저 입력해주세요.");
                }

                if (string.IsNullOrEmpty(_dtRow["o_comp_name"].ToString()))
                {
                    throw new Exception("사업장관리에서 사업장에 사업장명을 먼저 입력해주세요.");
                }

                if (_dtRow["dealdate"] ==DBNull.Value)
                {
                    throw new Exception("의뢰일자를 입력해주세요.");
                }

                if (_dtRow["dlivydate"] == DBNull.Value)
                {
                    throw new Exception("출고일자를 입력해주세요.");
                }

                // km fails both when null and when its text is "0".
                if (_dtRow["km"] == DBNull.Value || _dtRow["km"].ToString() == "0")
                {
                    throw new Exception("주행거리를 입력해주세요.");
                }

                // Only slip_type 1 can be reported.
                if (Convert.ToSByte(_dtRow["slip_type"]) != 1)
                {
                    throw new Exception("정비완료 상태로 변경해주세요.");
                }

                if (_dtRow["completedate"] == DBNull.Value)
                {
                    throw new Exception("정비완료일자를 입력해주세요.");
                }

                //dp2.molit_prod_cnt
                if(GMod.ConvertToInt(_dtRow["molit_prod_cnt"]) == 0)
                {
                    throw new Exception("신고 가능한 정비부품이 없습니다.");
                }

                return true;
            }
            catch (Exception ex)
            {
                if (_isShowMsg)
                {
                    MsgBox.ShowInformation(ex.Message);
                }
                return false;
            }
        }

        private void RefreshSheet()
        {
            // Built once and used three times: in both aggregate subqueries and in the outer
            // query. This keeps the per-line sums limited to the same filtered sale lines.
            string strWhere = " WHERE ";
            strWhere += $"m.dealdate BETWEEN '{dtpDate.SelectedDate1}' AND '{dtpDate.SelectedDate2}'";

            if (cmbOffice.SelectedIndex > 0)
            {
                strWhere += $" AND m.ocode = {cmbOffice.SelectedValue}";
            }

            // A multi-select result comes first. ResultMutiCode is appended right after the column
            // name, so it must supply its own operator and values. A single code becomes an
            // equality test.
            if (!string.IsNullOrEmpty(fbCustomers.ResultMutiCode))
            {
                strWhere += " AND m.ccode " + fbCustomers.ResultMutiCode;
            }
            else if (!string.IsNullOrEmpty(fbCustomers.Code))
            {
                strWhere += " AND m.ccode = " + GMod.ConvertToInt(fbCustomers.Code);
            }

            if (!string.IsNullOrEmpty(fbCustomerCar.ResultMutiCode))
            {
                strWhere += " AND m.car_code " + fbCustomerCar.ResultMutiCode;
            }
            else if (!string.IsNullOrEmpty(fbCustomerCar.Code))
            {
                strWhere += " AND m.car_code = " + GMod.ConvertToInt(fbCustomerCar.Code);
            }

            // Index 0 is the "ALL" item, so only a real slip type adds a condition.
            if (this.cmbFixSlipType.SelectedIndex > 0)
            {
                strWhere += $" AND d.slip_type = {cmbFixSlipType.SelectedValue}";
            }

            if (cmbUpdCodeType.SelectedIndex > 0)
            {
                // 1 means not reported (no update code), 2 means reported and not cancelled, 3
                // means cancelled ("D").
                switch (cmbUpdCodeType.SelectedIndex)
                {
                    case 1:
                        strWhere += " AND d.molit_upd_code IS NULL";
                        break;
                    case 2:
                        strWhere += " AND d.molit_upd_code IS NOT NULL AND d.molit_upd_code <> 'D'";
                        break;
                    case 3:
                        strWhere += " AND d.molit_upd_code = 'D'";
                        break;
                }
            }

            string strSql = "SELECT ";
            strSql += "m.midx, d.seq, m.dealdate, m.dealseq, m.dealnum, m.ocode, m.ccode, c.comp_name as cname, m.car_code, cc.number as car_number, cc.name as car_name, m.km";
            strSql += ", m.receipt_yn, m.receipt_date, m.remarks as m_remarks, m.dlivydate, m.add_repair_yn, m.charge_code as m_charge_code, e.name as m_charge_name";
            strSql += ", d.slip_type, d.input_type, d.fcode, d.fname, d.fcomment, d.tax_type, d.price, d.sup_amt, d.vat, d.dc, d.tot_amt, d.charge_code, e2.name as charge_name, d.completedate, d.acdntat";
            // molit_yn is derived from whether a result code exists; SendMolit and btnMolit_Click
            // set it on the grid row directly.
            strSql += ", (d.molit_resultcode IS NOT NULL) as molit_yn, d.molit_imprmn_no, d.molit_resultcode, d.molit_resultdetail, d.molit_recept_upd_sn, d.molit_upd_code, d.molit_upd_reason";
            strSql += ", d.remarks, d.taxno";
            // IFNULL turns the part sums and part count to 0 for lines with no parts, because both
            // subqueries are LEFT JOINed.
            strSql += ", IFNULL(dp.prod_qty, 0) as prod_qty, IFNULL(dp.prod_price, 0) as prod_price, IFNULL(dp.prod_sup_amt, 0) as prod_sup_amt, IFNULL(dp.prod_vat, 0) as prod_vat, IFNULL(dp.prod_dc, 0) as prod_dc, IFNULL(dp.prod_tot_amt, 0) as prod_tot_amt";
            strSql += ", IFNULL(dp2.molit_prod_cnt, 0) as molit_prod_cnt";
            strSql += ", o.comp_name as o_comp_name, o.imprmn_entnum, o.telno1 as o_telno1";
            strSql += ", d.data_created, d.data_creator, d.data_updated, d.data_updater";
            strSql += ", c.cust_ocode, co.comp_name as cust_oname";
            strSql += " FROM sale_m m ";
            strSql += " INNER JOIN sale_d d ON m.midx = d.midx";

            // (col_prod_qty ... col_prod_tot_amt) 부품 수량, 단가 그룹화 - 2018.1.31
            strSql += " LEFT JOIN (";
            // Sums quantity, price and amounts over each line's parts, grouped per (midx, seq), so
            // each grid row has one set of part totals.
            strSql += "SELECT d.midx, d.seq, SUM(dp.qty) as prod_qty, SUM(dp.price) as prod_price, SUM(dp.sup_amt) as prod_sup_amt, SUM(dp.vat) as prod_vat, SUM(dp.dc) AS prod_dc, SUM(dp.tot_amt) as prod_tot_amt";
            strSql += " FROM sale_m m ";
            strSql += " INNER JOIN sale_d d ON m.midx = d.midx";
            strSql += " INNER JOIN sale_d_prod dp ON d.midx = dp.midx AND d.seq = dp.seq";
            strSql += strWhere;
            strSql += " GROUP BY d.midx, d.seq";
            strSql += ") as dp ON d.midx = dp.midx AND d.seq = dp.seq";
            
            strSql += " LEFT JOIN (";
            // Counts only parts whose product has a work id code. The send checks use this count.
            strSql += "SELECT d.midx, d.seq, COUNT(p.molit_work_id_code) as molit_prod_cnt";
            strSql += " FROM sale_m m ";
            strSql += " INNER JOIN sale_d d ON m.midx = d.midx";
            strSql += " INNER JOIN sale_d_prod dp ON d.midx = dp.midx AND d.seq = dp.seq";
            strSql += " INNER JOIN product_m p ON dp.pcode = p.code";
            strSql += strWhere;
            strSql += " AND p.molit_work_id_code IS NOT NULL";
            strSql += " GROUP BY d.midx, d.seq";
            strSql += ") as dp2 ON d.midx = dp2.midx AND d.seq = dp2.seq";

            // 고객, 자동차, 직원, 사업장에 대한 조인 위치부터는 왼쪽 참조만 해도 절대 안바뀜... 더이상 상세 참조안해도 됨 - 2018.1.31
            strSql += " INNER JOIN customers c ON m.ccode = c.code";
            strSql += " INNER JOIN customer_car cc ON m.car_code = cc.code";
            strSql += " INNER JOIN employees e ON m.charge_code = e.code";
            strSql += " INNER JOIN employees e2 ON d.charge_code = e2.code";
            strSql += " INNER JOIN offices o ON m.ocode = o.code";
            strSql += " LEFT JOIN customer_offices co ON c.cust_ocode = co.code";
            strSql += strWhere;
            strSql += " ORDER BY m.dealnum, m.dealdate, m.midx, d.seq";

            // The old table is disposed before the new query result replaces it.
            if (this.m_dtTable != null)
            {
                this.m_dtTable.Dispose();
            }

            this.m_dtTable = GVar.Db.GetDataTable(strSql);

            // The (midx, seq) key lets SendMolit find grid rows with Rows.Find.
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable, "midx", "seq");

            this.dataGrid1.ItemsSource = this.m_dtTable;

            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, false);
            }
            else
            {
                FloatMsg.Show(Properties.Resources.MSG_VIEW_SUCC, false);
            }
        }

        // 일반매출 정비내역으로 이동.
        private void tableView1_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Negative handles are group rows, so double-clicking a group header does nothing.
            if (this.tableView1.FocusedRowHandle < 0)
            {
                return;
            }

            DataRowView drv = this.dataGrid1.GetFocusedRow() as DataRowView;
            if (drv == null)
            {
                return;
            }

            int midx = GMod.ConvertToInt(drv.Row["midx"]);
            int seq = GMod.ConvertToInt(drv.Row["seq"]);

            // Reuses the open sale entry panel and reloads it at this line. If none is open, a new
            // one is created for this line.
            SaleSaveUC saveUC = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleSaveUC_" + BizMode.SALE.ToString()) as SaleSaveUC;
            if (saveUC == null)
            {
                saveUC = new SaleSaveUC(BizMode.SALE, midx, seq);

                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                mw.MdiChildShow(saveUC, false, true);
            }
            else
            {
                saveUC.RefreshDataTable(midx, seq, -1);
            }
        }

        /// <summary>
        /// 영수증을 묶어서 인쇄할때 기준 날짜( 최소, 최대 ) 를 구함. 20160201 추가
        /// </summary>
        private void MinMaxDateSelectedRows(out DateTime _minDate, out DateTime _maxDate)
        {
            // With no selection, the focused row's dealdate is both bounds, or today when no row
            // is focused.
            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                _minDate = this.GetFocusedRowDate();
                _maxDate = _minDate;
                return;
            }

            // Clone copies the schema only. The loop fills it with the selected rows whose
            // receipt_yn is true.
            DataTable tempDataTable = ((DataTable)this.dataGrid1.ItemsSource).Clone();
                      

            foreach (DataRowView currentRow in this.dataGrid1.SelectedItems)
            {
                if (Convert.ToBoolean(currentRow["receipt_yn"]))
                {
                    tempDataTable.ImportRow(currentRow.Row);
                }
            }

            // When no selected row has receipt_yn set, the range is taken over all selected rows
            // instead.
            if (tempDataTable == null || tempDataTable.Rows.Count == 0)
            {
                _minDate = (DateTime)((DataRowView)this.dataGrid1.SelectedItems[0])["dealdate"];
                _maxDate = _minDate;
                // A single pass that keeps the smallest and largest dealdate. A date below the
                // minimum cannot also be above the maximum, so the else-if misses nothing.
                // Example: days 3, 1, 5 give minimum 1 and maximum 5.
                for (int i = 1; i < this.dataGrid1.SelectedItems.Count; i++)
                {
                    DateTime currentDate = (DateTime)((DataRowView)this.dataGrid1.SelectedItems[i])["dealdate"];
                    if (_minDate.CompareTo(currentDate) > 0)
                    {
                        _minDate = currentDate;
                    }
                    else if (_maxDate.CompareTo(currentDate) < 0)
                    {
                        _maxDate = currentDate;
                    }
                }
                return;
            }

            // Same scan as above, over the receipt rows only.
            _minDate = (DateTime)tempDataTable.Rows[0]["dealdate"];
            _maxDate = _minDate;
            for (int i = 1; i < tempDataTable.Rows.Count; i++)
            {
                DateTime currentDate = (DateTime)tempDataTable.Rows[i]["dealdate"];
                if (_minDate.CompareTo(currentDate) > 0)
                {
                    _minDate = currentDate;
                }
                else if (_maxDate.CompareTo(currentDate) < 0)
                {
                    _maxDate = currentDate;
                }
            }
        }

        private DateTime GetFocusedRowDate()
        {
            // Returns the focused row's dealdate, or today's date when no row is focused.
            DataRowView drv = (DataRowView)this.dataGrid1.GetFocusedRow();
            if (drv == null)
            {
                return DateTime.Today;
            }
            return (DateTime)drv["dealdate"];
        }
    }
}
