/*
 * Settles one reservation detail line, identified by master midx and detail seq, either by turning
 * it into a service sale slip or by booking it for receipt on a chosen date. On load, window
 * placement is restored from the per-form config. RefreshOrderInfo then reads the reservation
 * master, joined to customer and car, and the detail, joined to fix presets, into m_dtRowMst and
 * m_dtRowDet, which every later step reuses. OK runs IsValid and may write a newly picked car to
 * the master. On the sale path, ExportToSale reuses or creates a sale master and inserts one sale
 * detail, and FixUpdate then records the destination on the reservation detail. The two option
 * checkboxes persist their state to the same config on click.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Editors;
using ZalneVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// ReserveSaveFixDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ReserveSaveFixDialog : Window
    {
        /// <summary>
        /// Per-form user config that supplies window placement and the two checkbox defaults, and
        /// receives checkbox changes.
        /// </summary>
        IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed to SALE in the constructor and passed to the sale table objects and to the sale
        /// screen opened afterwards.
        /// </summary>
        BizMode m_bizMode;

        /// <summary>
        /// Together with m_seq, identifies the reservation detail being settled; every reservation
        /// query in the dialog filters on these two values.
        /// </summary>
        int m_midx;
        int m_seq;
        /// <summary>
        /// Array order matters: btnOK_Click treats checked index 0 (rdoOutType1) as the sale path
        /// and any other index as the receipt path.
        /// </summary>
        RadioButton[] m_rdoOutTypes;

        ReserveMstTable m_dbOrderMst;
        ReserveDetTable m_dbOrderDet;

        /// <summary>
        /// Filled by RefreshOrderInfo during load; the window closes if either row is missing, so
        /// the button handlers can read them without null checks.
        /// </summary>
        DataRow m_dtRowMst;
        DataRow m_dtRowDet;

        public int SubDetailSeq { get; private set; }
        public bool bZeroQty { get; set; }
        public bool ResultJumpToSale { get; private set; }

        /// <summary>
        /// Car code picked in the dialog, set only after the master's car_code was actually changed
        /// and saved; otherwise it stays null.
        /// </summary>
        public string Code { get; private set; }

        public ReserveSaveFixDialog(int _midx, int _seq)
        {
            InitializeComponent();

            m_bizMode = BizMode.SALE;

            m_midx = _midx;
            m_seq = _seq;

            m_dbOrderMst = new ReserveMstTable(GVar.Db);
            m_dbOrderDet = new ReserveDetTable(GVar.Db);

            // The config section is keyed by the runtime type name of this window.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);  
            m_rdoOutTypes = new RadioButton[] { rdoOutType1, rdoOutType2 };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 최초 Load 위치 기억 설정.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // Closing on a failed data load keeps OK from running against missing rows.
            if (!InitControls())
            {
                Close();
                return;
            }
        }

        private bool InitControls()
        {
            if (!RefreshOrderInfo())
            {
                return false;
            }
            else
            {
                dtpDate.ToDay();
                // The click handlers save IsChecked.ToString(), which is "True" or "False", so
                // comparing to "True" restores the saved state; a missing key defaults to checked.
                chkJumpToSale.IsChecked = m_cfgForm.GetValue("정비화면으로이동", "True") =="True"; //초기값 true
                chkInsertProd.IsChecked = m_cfgForm.GetValue("부품자동등록", "True") =="True"; //초기값 true

                // The car number comes from a LEFT join, so it is empty when the reservation has
                // no linked car row. The car picker is then shown, fixed to the reservation's
                // customer, and IsValid demands a selection.
                if (string.IsNullOrEmpty(m_dtRowMst["number"].ToString())) //차량번호가 없을경우
                {
                    CustomerCarFindWindow.Params p = new CustomerCarFindWindow.Params("");
                    p.CCode = m_dtRowMst["ccode"].ToString();
                    p.CustomerName = m_dtRowMst["comp_name"].ToString();
                    p.IsCustFix = true;
                    fbCustomerCar.Parms = p;
                    stp_car.Visibility = System.Windows.Visibility.Visible;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs one query for the master and one for the detail. If either row is missing, it shows
        /// a message with the indices and returns false.
        /// </summary>
        private bool RefreshOrderInfo()
        {
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.Append("select s.*, c.comp_name, c.vattype, cc.number");
            // 주문 마스터 테이블과 거래처 테이블을 조인해 옵니다.
            queryBuilder.AppendFormat(" from {0} s", m_dbOrderMst.TableName);
            // The customer join is inner, so a reservation whose customer row is missing is
            // reported as not found. The car join is optional.
            queryBuilder.Append(" inner join customers c on s.ccode = c.code");
            queryBuilder.Append(" LEFT join customer_car cc on s.car_code = cc.code");

            queryBuilder.AppendFormat(" where s.midx={0}", m_midx);

            m_dtRowMst = GVar.Db.GetDataRow(queryBuilder.ToString());

            if (m_dtRowMst == null)
            {
                MessageBox.Show(string.Format("예약 마스터 자료를 찾을 수 없습니다.\n마스터번호:{0}", m_midx));
                return false;
            }

            queryBuilder.Clear();
            queryBuilder.Append("select s.*, fd.tax_type, fm.comment AS fcomment ");
            queryBuilder.AppendFormat(" from {0} as s", m_dbOrderDet.TableName);
            queryBuilder.Append(" INNER JOIN fix_preset_m as fm ON s.fcode = fm.code");
            // The preset detail is restricted to the login user's office, so a preset with no row
            // for that office makes the detail lookup fail.
            queryBuilder.AppendFormat(" INNER JOIN fix_preset_d as fd ON s.fcode = fd.fcode AND fd.ocode = {0}", GVar.LoginUser.OfficeCode);
            queryBuilder.AppendFormat(" where s.midx={0} and s.seq={1}", m_midx, m_seq);

            m_dtRowDet = GVar.Db.GetDataRow(queryBuilder.ToString());

            if (m_dtRowDet == null)
            {
                MessageBox.Show(string.Format("예약 디테일 자료를 찾을 수 없습니다.\n마스터번호:{0}, 디테일번호:{1}", m_midx, m_seq));
                return false;
            }

            // UI 갱신.
            lblOrder_CustName.Content = m_dtRowMst["comp_name"];
            lblOrder_CarNumber.Content = m_dtRowMst["reserve_number"];
            // IsValid later parses this label text back with Convert.ToDateTime, so the displayed
            // format must stay parsable.
            lblOrder_OrderDate.Content = DateTimeUtil.GetDate(m_dtRowMst["reserve_date"]);
            lblOrder_ProdName.Content = m_dtRowDet["fix_name"];
            lblOrder_Total.Content = ControlsUtil.GetNumComma(m_dtRowDet["gong_amt"]);
            lblOrder_Remarks.Content = m_dtRowDet["remarks"];

            return true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValid())
            {
                return;
            }

            // Runs only when the picker was shown and a car was chosen; a car already linked at
            // reservation time is left alone.
            if (stp_car.Visibility == Visibility.Visible && !string.IsNullOrEmpty(fbCustomerCar.Code))
            {
                int newCarCode = GMod.ConvertToInt(fbCustomerCar.Code);
                int oldCarCode = GMod.ConvertToInt(m_dtRowMst["car_code"].ToString());

                // The master row is written only when the codes differ and ChangedAssign reports
                // the row changed, which avoids a needless update.
                if (newCarCode != oldCarCode &&
                        TableBase.ChangedAssign(m_dtRowMst, "car_code", newCarCode))
                {
                    if (!m_dbOrderMst.UpdateField(m_dtRowMst, "car_code", true))
                    {
                        MessageBox.Show("예약정보의 차량정보 업데이트에 실패했습니다.");
                        return;
                    }
                    // Set only after the database update succeeds, so callers see a code only for
                    // a stored change.
                    Code = fbCustomerCar.Code;
                }
            }

            // -1 marks no sale rows. On the receipt path these values reach FixUpdate unchanged.
            int newSaleMstIndex = -1;
            int newSaleDetIndex = -1;

            if (ControlsUtil.GetRadioButtonCheckedIndex(m_rdoOutTypes) == 0)
            {
                // 정비로 나가기.
                if (!ExportToSale(out newSaleMstIndex, out newSaleDetIndex))
                {
                    return;
                }
                // Runs after the sale rows exist, so the reservation detail is stamped with the
                // new sale master and detail indices and DEST_TO_SALE. A false return leaves the
                // dialog open.
                if (!m_dbOrderDet.FixUpdate(m_dtRowDet, newSaleMstIndex, newSaleDetIndex, (int)DataInputPath.DEST_TO_SALE, "")) 
                {
                    return;
                }
                if (chkJumpToSale.IsChecked == true)
                {
                    MdiChildCommon newWindow = new SaleSaveUC(m_bizMode, newSaleMstIndex);
                    // MdiChildShow returns the window actually shown. When that differs from
                    // newWindow, an already open sale screen was reused, so it is refreshed to the
                    // new master index.
                    MdiChildCommon isShowed = ((MainWindow)Application.Current.MainWindow)
                        .MdiChildShow(newWindow);

                    if (isShowed != null && isShowed != newWindow)
                    {
                        ((SaleSaveUC)isShowed).RefreshDataTable(newSaleMstIndex);
                    }
                }
            }
            else
            {
                //수납으로 나가기.
                string dest_date = dtpDate.DateTime.ToString("yyyy-MM-dd");
                
                if (!m_dbOrderDet.FixUpdate(m_dtRowDet, newSaleMstIndex, newSaleDetIndex, (int)DataInputPath.DEST_TO_RECEIPT, dest_date))
                {
                    return;
                }

            }
            // Setting DialogResult closes the modal dialog with a true result; every failure path
            // above returns before this line.
            DialogResult = true;
        }

        private void rdoOutTypes_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdo = sender as RadioButton;
            if (rdo == null)
            {
                return;
            }
         
            // Checked can fire while InitializeComponent is still building the radio buttons,
            // before the checkbox fields exist.
            if (chkJumpToSale == null)
                    return;
            // Both options only apply to the sale path, so they are hidden for the receipt path.
            // Hidden rather than Collapsed keeps the layout stable.
            if (rdo.Name == "rdoOutType1")
            {
                chkJumpToSale.Visibility = Visibility.Visible;
                chkInsertProd.Visibility = Visibility.Visible;
            }
            else
            {
                chkJumpToSale.Visibility = Visibility.Hidden;
                chkInsertProd.Visibility = Visibility.Hidden;
            }

        }

        private void chkExportToSale_Click(object sender, RoutedEventArgs e)
        {

        }
        private void chkExportToSale_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void chkExportToSale_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private bool IsValid()
        {
            // Because the test is <= 0, a processing date equal to the last closing date is also
            // rejected.
            if (dtpDate.DateTime.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(string.Format("처리일자가 마감된 일자입니다.\n마감일자:{0}",
                    DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)));
                return false;
            }

            // A processing date on the reservation date itself is allowed; only earlier dates
            // fail.
            if (dtpDate.DateTime.CompareTo(Convert.ToDateTime(lblOrder_OrderDate.Content)) < 0)
            {
                MsgBox.ShowInformation(string.Format("처리일자가 예약일자보다 빠릅니다.", 
                    DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)));
                return false;
            }

            string query = string.Format("SELECT * FROM {0} WHERE midx={1} AND seq={2}",
                m_dbOrderDet.TableName, m_midx, m_seq);
            // Re-reads the detail from the database instead of m_dtRowDet, so an export made
            // elsewhere after this dialog loaded is detected; a positive dest_midx means it was
            // already exported.
            int exOut = Convert.ToInt32(GVar.Db.GetDataRow(query)["dest_midx"]);

            if(exOut > 0)
            {
                MsgBox.ShowInformation("다른 자리에서 먼저 해당 자료를 정비 처리 하였습니다.");
                return false;
            }

            //차량번호 유효성 체크
            if (stp_car.Visibility == Visibility.Visible && fbCustomerCar.Code == string.Empty)
            {
                MsgBox.ShowInformation("예약시 등록한 차량번호로 차량정보에 저장된 값이 없습니다.\r\n차량정보를 선택 후 정비처리 해주십시오.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// 예약 정보를 정비 매출로 전표처리 합니다.
        /// </summary>
        private bool ExportToSale(out int saleMstIndex, out int saleDetIndex)
        {
            // Out values start at -1 so that every early false return leaves the sentinel in
            // place.
            saleMstIndex = -1;
            saleDetIndex = -1;

            // 전표 정보가 이미 생성 되었는지를 파악합니다.
            DataRow dtRowSaleMst = GetSaleMidx();

            // A new sale master is created only when GetSaleMidx finds no reusable one for this
            // reservation and date.
            if (dtRowSaleMst == null)
            {
                // 우선 출력용 마스터 데이터를 생성 합니다.
                TableBase dbSaleMst = new SaleMstTable(GVar.Db, m_bizMode);
                DataTable dtSaleMst = GVar.Db.GetEmptyDataTable(dbSaleMst.TableName);
                dtRowSaleMst = dbSaleMst.GetNewRow(dtSaleMst);

                int ccode = GMod.ConvertToInt(m_dtRowMst["ccode"].ToString());
                int carcode = GMod.ConvertToInt(m_dtRowMst["car_code"].ToString());

                // A picked car overrides both the car and the customer: ccode is taken from the
                // car's owner rather than from the reservation.
                if (stp_car.Visibility == Visibility.Visible && fbCustomerCar.Code != string.Empty)
                {
                    carcode = int.Parse(fbCustomerCar.Code);
                    ccode = int.Parse(CustomerCarTable.GetCcode(fbCustomerCar.Code, GVar.Db));
                }

                
                dtRowSaleMst["dealdate"] = dtpDate.DateTime;
                dtRowSaleMst["ccode"] = ccode;
                dtRowSaleMst["car_code"] = carcode;
                dtRowSaleMst["ocode"] = m_dtRowMst["ocode"];
                dtRowSaleMst["input_type"] = DataInputPath.ORDER_DETAIL_TO_SALE;
                dtRowSaleMst["remarks"] = m_dtRowMst["remarks"];
                dtRowSaleMst["data_creator"] = GVar.LoginUser.UserCode;
                dtRowSaleMst["data_updater"] = GVar.LoginUser.UserCode;
                // The car number is looked up from whichever car code was finally chosen.
                dtRowSaleMst["car_number"] = CustomerCarTable.GetName(carcode.ToString(), GVar.Db);
                if (!dbSaleMst.IsValidInput(SaveMode.ADDNEW, dtRowSaleMst))
                {
                    if (dbSaleMst.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(dbSaleMst.LastInvalidErrMessage);
                    }
                    else
                    {
                        MessageBox.Show("알 수 없는 오류 발생!");
                    }
                    return false;
                }

                if (!dbSaleMst.InsertRow(dtRowSaleMst, true))
                {
                    return false;
                }
            }

            // The master index is read from the row in both cases, so a reused row or a freshly
            // inserted row must carry midx; -1 aborts.
            saleMstIndex = (int)dtRowSaleMst["midx"];
            if (saleMstIndex == -1)
            {
                return false;
            }

            TableBase dbSaleDet = null;
            DataTable dtSaleDet = null;
            dbSaleDet = new SaleDetTable(GVar.Db, m_bizMode);
            dtSaleDet = GVar.Db.GetEmptyDataTable(dbSaleDet.TableName);
            var dtRowSaleDet = dbSaleDet.GetNewRow(dtSaleDet);

            //sale_det에 세금계산서 가능여부 수정..220508
            SByte taxMst = Convert.ToSByte(m_dtRowMst["vattype"]);

            //다르면 적용함
            TaxType taxDet = (TaxType)Convert.ToSByte(m_dtRowDet["tax_type"]);
            TaxType saveTaxDet;

            // Only this combination changes the saved tax type: customer vattype 3 with a
            // NORMAL_TAX preset is saved as ZERO_TAX; every other pair keeps the preset's tax
            // type.
            if(taxMst == 3 && taxDet == TaxType.NORMAL_TAX)
                saveTaxDet = TaxType.ZERO_TAX;
            else
                saveTaxDet = taxDet;

            dtRowSaleDet["midx"] = saleMstIndex;
            // saleDetIndex is read back from this row after InsertRow, so whatever seq the insert
            // leaves in the row is what FixUpdate records.
            dtRowSaleDet["seq"] = 0;
            
            dtRowSaleDet["tax_type"] = saveTaxDet;

            // Only price is filled from the reservation's gong_amt; supply, VAT, discount and
            // total start at zero. The cast requires gong_amt to be a double column.
            double sup_amt = 0;
            double vat = 0;
            double dc = 0;
            double tot_amt = 0;
            double price = (double)m_dtRowDet["gong_amt"];

            dtRowSaleDet["fcode"] = m_dtRowDet["fcode"];
            dtRowSaleDet["fname"] = m_dtRowDet["fix_name"];
            dtRowSaleDet["fcomment"] = m_dtRowDet["fcomment"];
            dtRowSaleDet["price"] = price;
            dtRowSaleDet["sup_amt"] = sup_amt;
            dtRowSaleDet["vat"] = vat;
            dtRowSaleDet["dc"] = dc;
            dtRowSaleDet["tot_amt"] = tot_amt;
            dtRowSaleDet["charge_code"] = GVar.LoginUser.UserCode;
            dtRowSaleDet["input_type"] = DataInputPath.ORDER_DETAIL_TO_SALE;
            dtRowSaleDet["data_creator"] = GVar.LoginUser.UserCode;
            dtRowSaleDet["data_updater"] = GVar.LoginUser.UserCode;

            if (!dbSaleDet.IsValidInput(SaveMode.ADDNEW, dtRowSaleDet))
            {
                if (dbSaleDet.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(dbSaleDet.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }
                return false;
            }

            // GetValueOrDefault turns an indeterminate checkbox into false.
            bool check_prod = chkInsertProd.IsChecked.GetValueOrDefault();

            // The detail insert receives the master row and the part-registration flag as extra
            // arguments alongside the new row.
            if (!dbSaleDet.InsertRow(dtRowSaleDet, new object[] { dtRowSaleMst, check_prod }, true, false))
            {
                return false;
            }
            saleDetIndex = (int)dtRowSaleDet["seq"];
            return true;
        }

        /// <summary>
        /// 같은 예약에서 처리일자에 생성된 미수납 정비 매출 마스터 전표를 획득합니다.
        /// </summary>
        private DataRow GetSaleMidx()
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT sm.* ");
            // Finds the sale master that other details of the same reservation were already
            // exported into, so several details on one date share one slip.
            query.Append("FROM reserve_d AS a ");
            query.Append("INNER JOIN sale_d AS sd ON a.dest_midx = sd.midx AND a.dest_seq = sd.seq ");
            query.Append("INNER JOIN sale_m AS sm ON sd.midx = sm.midx");
            query.AppendFormat(" WHERE a.midx = {0}", m_midx);
            // Only masters created from reservation or order details qualify, and receipt_yn = 0
            // excludes slips already received.
            query.AppendFormat(" AND sm.input_type IN ({0}, {1})", (int)DataInputPath.RESERVE_DETAIL_TO_SALE, (int)DataInputPath.ORDER_DETAIL_TO_SALE);
            query.Append(" AND sm.receipt_yn = 0");
            // 전표가 여러 건일 수 있으니 거래일자가 동일하고 1건만 있는 전표가 있는지를 확인 합니다.
            query.AppendFormat(" AND sm.dealdate = '{0}' ",
                dtpDate.DateTime.ToString("yyyy-MM-dd"));

            return GVar.Db.GetDataRow(query.ToString());
        }

        private DataRow GetSaleSameConditions()
        {
            StringBuilder query = new StringBuilder();
            TableBase dbSaleMst = new SaleMstTable(GVar.Db, m_bizMode);
            TableBase dbSaleDet = new SaleDetTable(GVar.Db, m_bizMode);

            query.Append("SELECT MAX(m.midx)");
            query.AppendFormat(" FROM {0} m", dbSaleMst.TableName);
            query.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx", dbSaleDet.TableName);
            query.AppendFormat(" WHERE m.dealdate = '{0}'", dtpDate.DateText);
            query.AppendFormat(" AND m.ccode = {0}", m_dtRowMst["ccode"]);
            query.AppendFormat(" AND d.gcode = {0}", m_dtRowMst["gcode"]);
            query.AppendFormat(" AND m.ocode = {0}", m_dtRowMst["ocode"]);
            query.AppendFormat(" AND m.input_type IN ({0}, {1})", (int)DataInputPath.RESERVE_DETAIL_TO_SALE, (int)DataInputPath.ORDER_DETAIL_TO_SALE);
            query.Append(" AND m.receipt_yn = 0");

            Object value = GVar.Db.ExecuteScalarObject(query.ToString());

            if (value == null || value == DBNull.Value || (int)value == 0)
            {
                return null;
            }

            query.Clear();

            query.AppendFormat("SELECT * FROM {0}", dbSaleMst.TableName);
            query.AppendFormat(" WHERE midx = {0}", value);

            return GVar.Db.GetDataRow(query.ToString());
        }

        private void chkJumpToSale_Click(object sender, RoutedEventArgs e)
        {
            // Saved on Click rather than Checked, so the value assigned in InitControls is not
            // written back; InitControls reads this string on the next open.
            m_cfgForm.SetValue("정비화면으로이동", chkJumpToSale.IsChecked.ToString());
        }

        private void chkInsertProd_Click(object sender, RoutedEventArgs e)
        {
            // Stored the same way as the jump option, as "True" or "False", and read by
            // InitControls with a checked default.
            m_cfgForm.SetValue("부품자동등록", chkInsertProd.IsChecked.ToString());
        }
    }
}
