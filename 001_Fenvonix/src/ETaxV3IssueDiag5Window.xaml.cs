/*
 * Dialog for entering an amended electronic tax invoice from a DataTable of invoice lines, with
 * the layout and rules chosen by a change-reason code of "01" to "04". On load, the first row
 * fills the supplier, receiver and total fields, the table is bound to the grid, and every row's
 * current values are fixed as the baseline. Grid edits recompute line amounts and totals in place.
 * The confirm button copies the header fields back into every row, runs the local and shared
 * checks, and sets DialogResult to true only if at least one row differs from the baseline. The
 * caller then reads the same table it passed in.
 */
using ZalneVia;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MjWpfControls;
using DevExpress.Data;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using System.Linq.Expressions;
using Microsoft.Win32;

namespace Fenvonix
{
    /// <summary>
    /// ETaxV3IssueDiag5Window.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ETaxV3IssueDiag5Window : Window
    {
        /// <summary>
        /// Form settings are looked up by this window's type name, and the grid settings by the
        /// form config's ID, so both must be loaded before Window_Loaded hands m_cfgForm to the
        /// shared load and close helpers.
        /// </summary>
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        /// <summary>
        /// The caller's table is edited in place: it is bound to the grid, edited through header
        /// fields and grid cells, and read back by the caller after DialogResult is set.
        /// </summary>
        DataTable m_dtTable;

        /// <summary>
        /// Set in RefreshSheet from the first row: true when qty × price differs from sup_amt,
        /// which CellValueChanged_Amount treats as a VAT-inclusive line amount.
        /// </summary>
        bool m_bVatType = false;

        // 계산서 구분 변경 체크
        int m_iETaxType;
        /// <summary>
        /// Change-reason code ("01" to "04") that picks the labels, read-only fields, row add and
        /// delete, sign rules and write-date handling throughout the window.
        /// </summary>
        string m_sETaxType;

        /// <summary>
        /// Only read here, as the second table passed to ETAX_V3_Data2_Validation, so the caller
        /// must assign it before confirming.
        /// </summary>
        public DataTable m_dtTable_Back { get; set; }

        // ------------------------------------------------------------
        public ETaxV3IssueDiag5Window(DataTable _m_dtTable, string _sETaxType)
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The table and code are only stored here, because the controls they fill are set up
            // later, in Window_Loaded.
            m_dtTable = _m_dtTable;
            m_sETaxType = _sETaxType;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before any control is filled or the
            // table is read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // Layout is set by reason code before the data arrives, so RefreshSheet can later
            // overwrite fields that InitLoad left editable.
            InitLoad();


            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                Title += "_Test Server";
            }

            // 그리드 초기화
            InitSpread();

            // A null table leaves the window open but empty, with RefreshSheet and the baseline
            // step both skipped.
            if (m_dtTable == null)
            {
                MessageBox.Show("데이터조회시 오류가 발생하였습니다!", "확인");
                return;
            }

            RefreshSheet();

            // 조회한 데이터를 변경 전 상태로 확정
            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                // This runs after RefreshSheet, which for codes "02" to "04" writes dealdate into
                // every row. Accepting here makes those writes part of the baseline, so only the
                // user's later edits leave a row Modified, which is the test btnSelect_Click uses.
                m_dtTable.Rows[i].AcceptChanges();
            }
        }

        /// <summary>
        /// Sets titles, guidance labels, visible panels and read-only fields per reason code. A
        /// code outside "01" to "04" matches no case and leaves the XAML defaults.
        /// </summary>
        void InitLoad()
        {
            // 수정 사유
            switch (m_sETaxType)
            {
                // Correction of errors: the receiver fields stay editable, and the separate
                // receiver-name text box is hidden.
                case "01":  // 착오정정
                    Title = "기재사항 착오 수정분 입력(수정전자세금계산서)";
                    lab_Title1.Content = "※ 여기서 수정한 내용은 매출전표에 자동반영되지 않기 때문에";
                    lab_Title2.Content = "   금액변동시 매출전표는 직접수정하셔야 합니다.";
                    lab_Title3.Content = "   당초 세금계산서 작성일을 기재하는 것이 원칙이며, 정정 사유 중 ";
                    lab_Title4.Content = "   작성일자를 잘못 기재한 경우만 올바른 작성일자로 수정 가능합니다.";
                    
                    lab_Title1.Visibility = Visibility.Visible;
                    lab_Title2.Visibility = Visibility.Visible;
                    lab_Title3.Visibility = Visibility.Visible;
                    lab_Title4.Visibility = Visibility.Visible;

                    dck_bigo1.Visibility = Visibility.Visible;
                    dck_bigo2.Visibility = Visibility.Collapsed;
                    txt_c_comp_name.Visibility = Visibility.Collapsed;
                    break;
                // Change in supply value: receiver identity fields and the header remarks are
                // locked, so only amounts and dates can change.
                case "02":  // 공급 가액 변동 분
                    Title = "공급가액 변동 수정분 입력(수정전자세금계산서)";
                    lab_Title1.Content = "※ 여기서 수정한 내용은 매출전표에 자동반영되지 않기 때문에";
                    lab_Title2.Content = "   금액변동시 매출전표는 직접수정하셔야 합니다.";
                    lab_Title3.Content = "※ 당초 발금한 금액의 증감이 발행한 경우에 사용하며 ";
                    lab_Title4.Content = "   증감시킬 금액에 대해 정(+) 또는 부(-)의 수정세금계산서가 발행합니다.";

                    lab_Title1.Visibility = Visibility.Visible;
                    lab_Title2.Visibility = Visibility.Visible;
                    lab_Title3.Visibility = Visibility.Visible;
                    lab_Title4.Visibility = Visibility.Visible;
                    lab_Title5.Visibility = Visibility.Visible;
                    lab_Title6.Visibility = Visibility.Visible;
                    // These same seven fields are locked in cases "02", "03" and "04".
                    txt_c_comp_sn.IsReadOnly = true;
                    txt_c_ceo_name.IsReadOnly = true;
                    txt_c_sub_comp_sn.IsReadOnly = true;
                    txt_c_addr.IsReadOnly = true;
                    txt_c_biz_status.IsReadOnly = true;
                    txt_c_biz_item.IsReadOnly = true;
                    txt_remarks_m.IsReadOnly = true;

                    dck_bigo1.Visibility = Visibility.Visible;
                    dck_bigo2.Visibility = Visibility.Collapsed;
                    txt_c_comp_name.Visibility = Visibility.Visible;
                    break;
                // Return of goods: the second remarks panel is shown instead of the first. This is
                // also the only code for which btnAdd_Click, btnDel_Click and the negative-sign
                // rules in GridColumn_Validate apply.
                case "03":  // 재화 환입 분
                    Title = "재화환입 수정분 입력(수정전자세금계산서)";
                    lab_Title1.Content = "※ 반품된 금액만큼만 부(-)의 수정분(직접입력)을 발행합니다.";
                    lab_Title2.Content = "※ 환입된 날의 다음달 10일까지가 발급기한입니다.";
                    lab_Title3.Content = "   발급기한의 경과 시 가산세 대상이 될 수 있습니다.";

                    lab_Title1.Visibility = Visibility.Visible;
                    lab_Title2.Visibility = Visibility.Visible;
                    lab_Title3.Visibility = Visibility.Visible;
                    txt_c_comp_sn.IsReadOnly = true;
                    txt_c_ceo_name.IsReadOnly = true;
                    txt_c_sub_comp_sn.IsReadOnly = true;
                    txt_c_addr.IsReadOnly = true;
                    txt_c_biz_status.IsReadOnly = true;
                    txt_c_biz_item.IsReadOnly = true;
                    txt_remarks_m.IsReadOnly = true;

                    dck_bigo1.Visibility = Visibility.Collapsed;
                    dck_bigo2.Visibility = Visibility.Visible;
                    txt_c_comp_name.Visibility = Visibility.Visible;
                    break;
                // Contract cancellation: besides locking the receiver fields, the invoice-kind and
                // collection combos are disabled, so those header values stay as loaded.
                case "04":  // 계약의 해제 분
                    Title = "계약의 해제 수정분 입력(수정전자세금계산서)";
                    lab_Title1.Content = "※ 당초세금계산서 금액 만큼의 부(-)의 수정분을 발행합니다.";
                    lab_Title2.Content = "※ 계약해제일의 다음달 10일까지가 발급기한입니다.";
                    lab_Title3.Content = "   발급기한의 경과 시 가산세 대상이 될 수 있습니다.";

                    lab_Title1.Visibility = Visibility.Visible;
                    lab_Title2.Visibility = Visibility.Visible;
                    lab_Title3.Visibility = Visibility.Visible;
                    txt_c_comp_sn.IsReadOnly = true;
                    txt_c_ceo_name.IsReadOnly = true;
                    txt_c_sub_comp_sn.IsReadOnly = true;
                    txt_c_addr.IsReadOnly = true;
                    txt_c_biz_status.IsReadOnly = true;
                    txt_c_biz_item.IsReadOnly = true;
                    txt_remarks_m.IsReadOnly = true;

                    dck_bigo1.Visibility = Visibility.Visible;
                    dck_bigo2.Visibility = Visibility.Collapsed;

                    for (int i = 0; i < dataGrid1.Columns.Count; i++)
                    {
                        // Every grid column's AllowEditing is reset to DefaultBoolean.Default,
                        // whatever the XAML set.
                        dataGrid1.Columns[i].AllowEditing = DevExpress.Utils.DefaultBoolean.Default;
                    }

                    cmbType.IsEnabled = false;
                    cmbrecved_yn.IsEnabled = false;
                    txt_c_comp_name.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void InitSpread()
        {
            // 그리드 초기화
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Customized, MjDataGrid.CustomSummaryType.None, true);
            // Decimal places for quantity and money columns come from the database options, so the
            // grid shows the same precision as the rest of the program.
            dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptPriceDecNum);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// 화면 리프레시
        /// </summary>
        void RefreshSheet()
        {
            // For a supply-value change, each row's amounts and price are zeroed and the zeros
            // accepted as the baseline. The user then types only the increase or decrease, and any
            // amount entered marks the row Modified.
            if(m_sETaxType == "02")
            {
                for (int i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    DataRow _dr = m_dtTable.Rows[i];
                    _dr["sup_amt_sum"] = 0;
                    _dr["vat_sum"] = 0;
                    _dr["price"] = 0;
                    _dr["sup_amt"] = 0;
                    _dr["vat"] = 0;
                    _dr.AcceptChanges();
                }
            }
            dataGrid1.ItemsSource = m_dtTable;
            // Only row 0 supplies the header values. AssignData later copies the header back into
            // every row, so all rows share it.
            DataRow _dr1 = m_dtTable.Rows[0];

            // 공급자 인적사항
            txt_o_comp_sn.Text = _dr1["o_comp_sn"].ToString();
            txt_o_comp_name.Text = _dr1["o_comp_name"].ToString();
            txt_o_ceo_name.Text = _dr1["o_ceo_name"].ToString();
            txt_o_sub_comp_sn.Text = _dr1["o_sub_comp_sn"].ToString();
            txt_o_addr.Text = _dr1["o_addr"].ToString();
            txt_o_biz_status.Text = _dr1["o_biz_status"].ToString();
            txt_o_biz_item.Text = _dr1["o_biz_item"].ToString();

            // 공급받는자
            txt_c_comp_sn.Text = _dr1["c_comp_sn"].ToString();
            txt_c_comp_name.Text = _dr1["c_comp_name"].ToString();
            txt_c_ceo_name.Text = _dr1["c_ceo_name"].ToString();
            txt_c_sub_comp_sn.Text = _dr1["c_sub_comp"].ToString();
            txt_c_addr.Text = _dr1["c_addr"].ToString();
            txt_c_biz_status.Text = _dr1["c_biz_status"].ToString();
            txt_c_biz_item.Text = _dr1["c_biz_item"].ToString();

            txt_c_tax_charge_email.Text = _dr1["c_tax_charge_email"].ToString();
            txt_c_tax_charge_email2.Text = _dr1["c_tax_charge_email2"].ToString();

            // 합계
            if (m_sETaxType == "02" || m_sETaxType == "03" || m_sETaxType == "04")
            {
                // For codes "02" to "04", the write date starts as today and is copied into every
                // row's dealdate. Code "01" keeps the original write date.
                dtpwritedate.ToDay();

                foreach (DataRow _dr in m_dtTable.Rows)
                {
                    _dr["dealdate"] = dtpwritedate.EditValue;
                }
            }
            else
            {
                dtpwritedate.EditValue = GMod.ConvertToDateTime(_dr1["writedate"]);
            }
            txt_sup_amt_sum.Text = _dr1["sup_amt_sum"].ToString();
            txt_vat_sum.Text = _dr1["vat_sum"].ToString();
            txt_remarks_m.Text = _dr1["remarks_m"].ToString();

            // 계산서 구분
            if (_dr1["tax_type_real"].ToString() == "00") // 세금계산서
            {
                cmbType.SelectedIndex = 0;
            }
            else if (_dr1["tax_type_real"].ToString() == "01") // 계산서
            {
                cmbType.SelectedIndex = 1;
            }
            else if (_dr1["tax_type_real"].ToString() == "02") // 영세율 계산서
            {
                cmbType.SelectedIndex = 2;
            }
            // 계산서 구분 (세금,영세율,계산서)
            m_iETaxType = cmbType.SelectedIndex;

            string _search = string.Empty;

            // 수정 사유
            _search = string.Empty;
            // The row's own change-reason code is shown as text only. A code outside "01" to "06"
            // leaves the field empty.
            switch(_dr1["changereason"].ToString())
            {
                case "01":
                    _search = "기재사항 착오";
                    break;
                case "02":
                    _search = "공급가액 변동";
                    break;
                case "03":
                    _search = "재화환입";
                    break;
                case "04":
                    _search = "계약의 해제";
                    break;
                case "05":
                    _search = "내국신용장 개설";
                    break;
                case "06":
                    _search = "이중발행 정정";
                    break;
            }
            txt_changereason.Text = _search;

            // 그리드 합계
            txt_sum_total.Text = (double.Parse(_dr1["sup_amt_sum"].ToString()) + double.Parse(_dr1["vat_sum"].ToString())).ToString();

            // 수금여부
            _search = string.Empty;
            // recved_yn "00" maps to index 0 and "01" to index 1. Other values leave the combo
            // unchanged, and AssignData then writes "01" for any index other than 0.
            switch(_dr1["recved_yn"].ToString())
            {
                case "00":
                    cmbrecved_yn.SelectedIndex = 0;
                    break;
                case "01":
                    cmbrecved_yn.SelectedIndex = 1;
                    break;
            }

            m_bVatType = true;
            // Example: qty 2, price 11000 and sup_amt 20000 give 22000 ≠ 20000, so the flag is
            // true. For code "02", price and sup_amt were just zeroed, so qty × 0 equals 0 and the
            // flag is false.
            if (double.Parse(_dr1["qty"].ToString()) * double.Parse(_dr1["price"].ToString())
                 != double.Parse(_dr1["sup_amt"].ToString()))
            {
                m_bVatType = true;
            }
            else
            {
                m_bVatType = false;
            }

            // seq becomes the table key. btnAdd_Click assigns it as row count + 1, and
            // btnDel_Click deletes by seq value.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "seq");
        }

        /// <summary>
        /// 수정 계산서 발행 전 유효성 체크 후 발행
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            bool _bChanged = false;

            if (cmbType.SelectedIndex < 0)
            {
                MessageBox.Show("계산서 구분이 선택되지 않았습니다");
                return;
            }

            // 1.면세, 과세 수정 체크
            if (m_iETaxType != cmbType.SelectedIndex)
            {
                // Index 0 cannot change to 1 or 2, and 1 or 2 cannot change to 0, so the only
                // changes that get past these checks are between 1 and 2.
                if (m_iETaxType == 0 && cmbType.SelectedIndex != 0) // 세금계산서가 과세/영세로 변경할 수 없음
                {
                    MessageBox.Show("세금계산서 구분(면세, 과세)를 변경하여"
                                    + " 수정계산서를 발행 할 수 없습니다."
                                    + "\n\n변경시 국세청에 접수되지 않으며 [ERR011]오류를 반송합니다."
                                    + "\n\n단, 세금계산서와 영세율 계산서 간에는 변경이 가능합니다.");
                    return;
                }
                else if ((m_iETaxType == 1 || m_iETaxType == 2) && cmbType.SelectedIndex == 0)
                {
                    MessageBox.Show("세금계산서 구분(면세, 과세)를 변경하여"
                                    + " 수정계산서를 발행 할 수 없습니다."
                                    + "\n\n변경시 국세청에 접수되지 않으며 [ERR011]오류를 반송합니다."
                                    + "\n\n단, 세금계산서와 영세율 계산서 간에는 변경이 가능합니다.");
                    return;
                }
                // When switching to index 1, every row must carry a non-zero VAT. The first zero
                // row stops the whole confirm.
                if (cmbType.SelectedIndex == 1)
                {
                    for (int i = 0; i < m_dtTable.Rows.Count; i++)
                    {
                        if (double.Parse(m_dtTable.Rows[i]["vat"].ToString()) == 0)
                        {
                            MessageBox.Show("부가세 항목에 0인 데이터가 있습니다."
                                        + "\n\n세금계산서 구분이 과세인 경우 부가세가 0은 입력 될 수 없습니다."
                                        + "\n\n확인 후 다시 시도하여 주십시오.");
                            return;
                        }
                    }
                }
            }

            // 2.작성일자가 발급기한(익월 10일)을 경과했는지 경고창으로 확인시킴
            if (m_sETaxType == "02" || m_sETaxType == "03" || m_sETaxType == "04")
            {
                string _msg = string.Empty;
                string _SysDate = string.Empty;

                switch (m_sETaxType)
                {
                    case "02" :
                        _msg = "변동사유 발생일의 ";
                        break;
                    case "03":
                        _msg = "환입된 날의 ";
                        break;
                    case "04":
                        _msg = "계약해제일의 ";
                        break;
                }

                DateTime _dtsysdate = System.DateTime.Now;
                DateTime _dtdecidedate = Convert.ToDateTime(dtpwritedate.EditValue);
                
                _SysDate = _dtsysdate.ToString("yyyyMMdd");

                if (_dtdecidedate.ToString("yyyyMMdd").Substring(0, 6) != _SysDate.Substring(0, 6))
                {
                    if (_dtdecidedate.ToString("yyyyMM") == _dtsysdate.AddMonths(-1).ToString("yyyyMM") && _dtsysdate.Day > 10)
                    {
                        MessageBox.Show(_msg + "작성일자가 익월 10일을 경과했기 때문에" +
                        "\n가산세 대상이 될 수도 있습니다." +
                        "\n(10일이 휴일일 경우 다음날까지)");
                    }
                }
            }

            // Header fields are copied into the rows before the Modified scan below, so the values
            // AssignData writes are part of the state that scan checks.
            if (!AssignData()) return;
            if (!IsValidInPut()) return;

            //3. 수정여부 체크
            if (m_sETaxType != "03")
            {
                for (int i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    // Relies on the AcceptChanges in Window_Loaded and in RefreshSheet having made
                    // the loaded state Unchanged, so one edited row is enough to proceed.
                    if (m_dtTable.Rows[i].RowState == DataRowState.Modified)
                    {
                        _bChanged = true;
                        break;
                    }
                }
                
            }
            else // 재화환입 분일 경우 강제로 _bChanged True로// 환입분은 수정된 데이터가 없기 때문에
            {
                // Return-of-goods rows are new lines added and accepted by btnAdd_Click, so they
                // would never appear Modified. The check is forced to pass instead.
                _bChanged = true;
            }

            if (!_bChanged)
            {
                MessageBox.Show("수정된 내용이 없습니다.\n내용 수정후 확인을 클릭해 주십시오.", "확인");
                return;
            }

            // 세금계산서/영세율/계산서 구분
            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                DataRow _dr = m_dtTable.Rows[i];

                // The combo index becomes the four-character tax_type code on each row ("0401",
                // "0201" or "0202"), in addition to the two-character tax_type_real that
                // AssignData wrote.
                if (cmbType.SelectedIndex == 0) // 세금계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type", "0401");
                }
                else if (cmbType.SelectedIndex == 1) // 계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type", "0201");
                }
                else if (cmbType.SelectedIndex == 2) // 영세율 계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type", "0202");
                }
            }

            // ----------------------------------------------------------------------------------
            // 전자세금계산서 V3
            if (!ModETax_OpenNet.ETAX_V3_Data_Validation(m_dtTable)) return; // 데이터 Validation
            // The shared validation runs after all local checks and assignments, so it sees the
            // final row values. Either failure leaves the dialog open.
            if (!ModETax_OpenNet.ETAX_V3_Data2_Validation(m_dtTable, m_dtTable_Back)) return; // 데이타 Validation 2

            // "입력한 내용대로 수정계산서를 발행 하시겠습니까?
            if (MsgBox.ShowYesNo("입력한 내용대로 수정계산서를 발행하시겠습니까?", "") ==
                               MessageBoxResult.No)
            {
                return;
            }
            // ----------------------------------------------------------------------------------

            DialogResult = true;
        }

        // 데이터 할당
        bool AssignData()
        {
            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                DataRow _dr = m_dtTable.Rows[i];

                TableBase.ChangedAssign(_dr, "c_tax_charge_email", txt_c_tax_charge_email.Text);
                TableBase.ChangedAssign(_dr, "c_tax_charge_email2", txt_c_tax_charge_email2.Text);

                string _comp_sn = txt_c_comp_sn.Text;
                // Hyphens are removed before storing, so "123-45-67890" is stored as "1234567890".
                _comp_sn = _comp_sn.Replace("-", "");

                TableBase.ChangedAssign(_dr, "c_comp_sn", _comp_sn);
                TableBase.ChangedAssign(_dr, "c_comp_name", txt_c_comp_name.Text);
                TableBase.ChangedAssign(_dr, "c_ceo_name", txt_c_ceo_name.Text);
                TableBase.ChangedAssign(_dr, "c_sub_comp", txt_c_sub_comp_sn.Text);
                TableBase.ChangedAssign(_dr, "c_addr", txt_c_addr.Text);
                TableBase.ChangedAssign(_dr, "c_biz_status", txt_c_biz_status.Text);
                TableBase.ChangedAssign(_dr, "c_biz_item", txt_c_biz_item.Text);
                TableBase.ChangedAssign(_dr, "writedate", dtpwritedate.EditValue);
                // The sums are taken from the numeric editors' Value, which Cal_SumAmount kept in
                // step with the grid through their Text.
                TableBase.ChangedAssign(_dr, "sup_amt_sum", txt_sup_amt_sum.Value);
                TableBase.ChangedAssign(_dr, "vat_sum", txt_vat_sum.Value);
                TableBase.ChangedAssign(_dr, "remarks_m", txt_remarks_m.Text);

                //계산서 구분
                if (cmbType.SelectedIndex == 0) // 세금계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type_real", "00");
                }
                else if (cmbType.SelectedIndex == 1) // 계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type_real", "01");
                }
                else if (cmbType.SelectedIndex == 2) // 영세율 계산서
                {
                    TableBase.ChangedAssign(_dr, "tax_type_real", "02");
                }

                // 수금여부
                if (cmbrecved_yn.SelectedIndex == 0) //미수금
                {
                    TableBase.ChangedAssign(_dr, "recved_yn", "00");
                }
                else
                {
                    TableBase.ChangedAssign(_dr, "recved_yn", "01");
                }

                

            }

            return true;
        }

        /// <summary>
        /// Stops at the first row whose pname is empty, so only one message is shown however many
        /// rows are blank.
        /// </summary>
        bool IsValidInPut()
        {
            bool _result = true;

            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                if(m_dtTable.Rows[i]["pname"].ToString() == "")
                {
                    MessageBox.Show("품목명이 등록되지 않은 행이 있습니다.!\n확인하여 주십시오.", "확인");
                    _result = false;
                    break;
                }
            }
            

            return _result;
        }

        private void dataview_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // The DevExpress row handle is converted to the list index first, so the edited
            // DataRow is found correctly even when the grid is sorted.
            DataRow _dr = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)];

            // Both values are boxed objects, so this is a reference comparison.
            if (e.OldValue == e.Value) return;

            switch (e.Column.Name)
            {
                case "col_pname":
                    break;

                case "col_qty":
                    // A quantity edit offers to recompute only when a price is already set, and
                    // the user may decline.
                    if (double.Parse(_dr["price"].ToString()) != 0)
                    {
                        if (MessageBox.Show("공급가와 부가세를 자동계산하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            CellValueChanged_Amount(_dr);
                            Cal_SumAmount();
                        }
                    }
                    break;

                case "col_price":
                    // A price edit recomputes without asking, provided the quantity is not 0.
                    if (double.Parse(_dr["qty"].ToString()) != 0)
                    {
                        CellValueChanged_Amount(_dr);
                        Cal_SumAmount();
                    }
                    break;

                case "col_sup_amt":

                    // For indices 0 and 2, a typed supply amount only refreshes the totals. For
                    // index 1, the user is asked whether to derive the VAT from it, and the totals
                    // are refreshed either way.
                    if (cmbType.SelectedIndex == 0 || cmbType.SelectedIndex == 2)
                    {
                        Cal_SumAmount();
                    }
                    else
                    {
                        if (MessageBox.Show("부가세를 자동계산하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            CellValueChanged_Vat(_dr);
                        }

                        Cal_SumAmount();
                    }
                    break;

                case "col_vat":
                    Cal_SumAmount();
                    break;
            }
        }

        /// <summary>
        /// 부가세를 계산합니다.
        /// </summary>
        /// <param name="_dtRow"></param>
        private void CellValueChanged_Vat(DataRow _dtRow)
        {
            double _nValue = 0;
            double _nSell_Sup_amt = double.Parse(_dtRow["sup_amt"].ToString());

            if (cmbType.SelectedIndex == 0 || cmbType.SelectedIndex == 2)
            {
                _nValue = 0;
            }
            else
            {
                _nValue = FnPrice.CalcVatExcluding(_nSell_Sup_amt);
            }

            _dtRow["vat"] = _nValue;
        }

        /// <summary>
        /// 공급가액을 계산합니다.
        /// </summary>
        /// <param name="_dtRow"></param>
        private void CellValueChanged_Amount(DataRow _dtRow)
        {
            double _nSell_Amt = 0;
            double _nSell_Sup_amt = 0;
            double _nVat = 0;
            double _qty = double.Parse(_dtRow["qty"].ToString());
            double _price = double.Parse(_dtRow["price"].ToString());

            _nSell_Amt = Math.Round(_qty * _price);

            if (_nSell_Amt == 0) return;

            // For indices 0 and 2, the whole amount becomes supply and VAT is 0. Otherwise,
            // m_bVatType picks between splitting a VAT-inclusive total with FnPrice.CalcSupply and
            // adding VAT on top with CalcVatExcluding.
            if (cmbType.SelectedIndex == 0 || cmbType.SelectedIndex == 2)
            {
                _nSell_Sup_amt = _nSell_Amt;
                _nVat = 0;
            }
            else if (m_bVatType)
            {
                _nSell_Sup_amt = FnPrice.CalcSupply(_nSell_Amt);
                // VAT is the remainder of the split, so sup_amt + vat always equals the rounded
                // amount, for example 11000 split into CalcSupply(11000) and 11000 minus that.
                _nVat = _nSell_Amt - _nSell_Sup_amt;
            }
            else
            {
                _nSell_Sup_amt = _nSell_Amt;
                _nVat = FnPrice.CalcVatExcluding(_nSell_Sup_amt);
            }

            _dtRow["sup_amt"] = _nSell_Sup_amt;
            _dtRow["vat"] = _nVat;
        }

        /// <summary>
        /// 합계를 계산합니다.
        /// </summary>
        private void Cal_SumAmount()
        {
            // DataTable.Compute sums the column over the table's rows, so the header totals are
            // rebuilt from the grid rather than adjusted by the changed cell.
            txt_sup_amt_sum.Text = m_dtTable.Compute("Sum(sup_amt)", "").ToString();
            txt_vat_sum.Text = m_dtTable.Compute("Sum(vat)", "").ToString();
            // The grand total is re-parsed from the two text boxes just written, so it equals
            // their displayed sum.
            txt_sum_total.Text = (double.Parse(txt_sup_amt_sum.Text.ToString()) + double.Parse(txt_vat_sum.Text.ToString())).ToString();

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// A cleared date is replaced with 1900-01-01 so that EditValue is never null when it is
        /// copied into rows or converted in btnSelect_Click.
        /// </summary>
        private void dtpwritedate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (dtpwritedate.EditValue == null)
            {
                dtpwritedate.EditValue = new DateTime(1900, 1, 1, 0, 0, 0);
            }

            // For codes "02" to "04", every row's dealdate follows the write date. Because the
            // baseline was accepted at load, a date change after that marks the rows Modified.
            if(m_sETaxType == "02" || m_sETaxType == "03" || m_sETaxType == "04")
            {
                foreach (DataRow _dr in m_dtTable.Rows)
                {
                    _dr["dealdate"] = dtpwritedate.EditValue;
                }
            }
        }
        
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Adding rows is allowed only for return of goods.
            if (m_sETaxType != "03") return;

            // The new seq is the row count + 1, so with rows 1, 2 and 3 the new row gets 4. This
            // assumes seq values run 1..n with no gaps, since seq is the primary key.
            int _iSeq = m_dtTable.Rows.Count;
            DataRow _drNew;
            // Header and party columns are copied from row 0, so the new line belongs to the same
            // invoice. Line columns start empty or at 0.
            DataRow _drSetting = m_dtTable.Rows[0];

            _drNew = m_dtTable.NewRow();
            _drNew["midx"] = _drSetting["midx"];
            _drNew["pubcode"] = _drSetting["pubcode"];
            _drNew["writedate"] = _drSetting["writedate"];
            _drNew["changereason"] = _drSetting["changereason"];
            _drNew["changebillappv"] = _drSetting["changebillappv"];
            _drNew["changebilldate"] = _drSetting["changebilldate"];
            _drNew["tax_type"] = _drSetting["tax_type"];
            _drNew["tax_type_real"] = _drSetting["tax_type_real"];
            _drNew["recved_yn"] = _drSetting["recved_yn"];
            _drNew["remarks_m"] = _drSetting["remarks_m"];
            _drNew["sup_amt_sum"] = _drSetting["sup_amt_sum"];
            _drNew["vat_sum"] = _drSetting["vat_sum"];
            _drNew["apptaxcode"] = _drSetting["apptaxcode"];
            _drNew["changereason"] = _drSetting["changereason"];

            _drNew["o_comp_sn"] = _drSetting["o_comp_sn"];
            _drNew["o_sub_comp_sn"] = _drSetting["o_sub_comp_sn"];
            _drNew["o_ceo_name"] = _drSetting["o_ceo_name"];
            _drNew["o_comp_name"] = _drSetting["o_comp_name"];
            _drNew["o_biz_status"] = _drSetting["o_biz_status"];
            _drNew["o_biz_item"] = _drSetting["o_biz_item"];
            _drNew["o_addr"] = _drSetting["o_addr"];

            _drNew["o_tax_charge_name"] = _drSetting["o_tax_charge_name"];
            _drNew["o_tax_charge_hpno"] = _drSetting["o_tax_charge_hpno"];
            _drNew["o_tax_charge_email"] = _drSetting["o_tax_charge_email"];

            _drNew["c_comp_sn"] = _drSetting["c_comp_sn"];
            _drNew["c_sub_comp"] = _drSetting["c_sub_comp"];
            _drNew["c_ceo_name"] = _drSetting["c_ceo_name"];
            _drNew["c_comp_name"] = _drSetting["c_comp_name"];
            _drNew["c_biz_status"] = _drSetting["c_biz_status"];
            _drNew["c_biz_item"] = _drSetting["c_biz_item"].ToString();
            _drNew["c_addr"] = _drSetting["c_addr"];
            _drNew["c_tax_charge_name"] = _drSetting["c_tax_charge_name"];
            _drNew["c_tax_charge_hpno"] = _drSetting["c_tax_charge_hpno"];
            _drNew["c_tax_charge_email"] = _drSetting["c_tax_charge_email"];

            _drNew["c_tax_charge_name2"] = _drSetting["c_tax_charge_name2"];
            _drNew["c_tax_charge_hpno2"] = _drSetting["c_tax_charge_hpno2"];
            _drNew["c_tax_charge_email2"] = _drSetting["c_tax_charge_email2"];

            _drNew["seq"] = _iSeq + 1;
            _drNew["dealdate"] = _drSetting["dealdate"];
            _drNew["pname"] = "";
            _drNew["pnorm"] = "";
            _drNew["unit"] = "";
            _drNew["qty"] = 0;
            _drNew["price"] = 0;
            _drNew["sup_amt"] = 0;
            _drNew["vat"] = 0;
            _drNew["remarks_d"] = "";

            m_dtTable.Rows.Add(_drNew);
            // The row is accepted at once, so it starts Unchanged. For code "03" that does not
            // matter, because btnSelect_Click forces the changed flag. Its empty pname still
            // blocks confirm through IsValidInPut until the user fills it.
            _drNew.AcceptChanges();
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (m_sETaxType != "03") return;

            // At least one row is always kept, because RefreshSheet, btnAdd_Click and AssignData
            // all depend on the table having rows.
            if (m_dtTable.Rows.Count == 1)
            {
                MessageBox.Show("더이상 행을 삭제 할 수 없습니다.", "확인");
                return;
            }

            // The seq to delete is read from the last row in the collection, whatever grid row is
            // selected.
            int _iSeq = int.Parse(m_dtTable.Rows[m_dtTable.Rows.Count - 1]["seq"].ToString());
            GVar.Db.DataRowDelete(m_dtTable, _iSeq);
        }

        /// <summary>
        /// Per-cell entry check. pname may never be blank. For code "03", qty, sup_amt and vat must
        /// not be positive (0 passes), price must not be negative, and blank is rejected. Other
        /// codes skip the sign rules.
        /// </summary>
        private void GridColumn_Validate(object sender, GridCellValidationEventArgs e)
        {
            bool _bResult = true;
            string _sValue = (e.Value == null) ? string.Empty : e.Value.ToString();

            switch (e.Column.FieldName)
            {
                case "pname":
                    if (_sValue == "")
                    {
                        MessageBox.Show("품목/규격에 공백을 입력 할 수 없습니다.", "확인");
                        _bResult = false;
                    }
                    break;

                case "qty":
                    // Example: for code "03", a qty of 5 is rejected, while -5 and 0 are accepted.
                    if (m_sETaxType == "03" && (_sValue == "" || double.Parse(_sValue) > 0))
                    {
                        MessageBox.Show("수량은 (-) 수량만 가능합니다.", "확인");
                        _bResult = false;
                    }
                    break;

                case "price":
                    if (m_sETaxType == "03" && (_sValue == "" || double.Parse(_sValue) < 0))
                    {
                        MessageBox.Show("단가는 (+) 금액만 가능합니다.", "확인");
                        _bResult = false;
                    }
                    break;

                case "sup_amt":
                    if (m_sETaxType == "03" && (_sValue == "" || double.Parse(_sValue) > 0))
                    {
                        MessageBox.Show("공급가액은 (-) 금액만 가능합니다.", "확인");
                        _bResult = false;
                    }
                    break;

                case "vat":
                    if (m_sETaxType == "03" && (_sValue == "" || double.Parse(_sValue) > 0))
                    {
                        MessageBox.Show("부가세는 (-) 금액만 가능합니다.", "확인");
                        _bResult = false;
                    }
                    break;
                default:
                    break;
            }

            // 유효성 체크가 실패한 경우, 자유로이 이동하지 못하도록 처리
            if (!_bResult)
            {
                // On failure the editor is closed, and if the user pressed Enter, the focus stays
                // on the same cell instead of moving on.
                dataGrid1.View.HideEditor();
                if (dataGrid1.IsEnterKeyPressed)
                {
                    dataGrid1.StayCurrentCell(e);
                }
            }
        }

        private void dataview_GotFocus(object sender, RoutedEventArgs e)
        {
            // With a single row, the editor opens as soon as the grid takes focus, so the user can
            // type right away.
            if (m_dtTable != null && m_dtTable.Rows.Count == 1 && dataview.ActiveEditor == null)
            {
                dataview.ShowEditor();
            }
        }

        /// <summary>
        /// 에디터가 활성화 되었을 때, 자동으로 에디팅 전체 선택
        /// </summary>
        private void dataview_ShownEditor(object sender, EditorEventArgs e)
        {
            DataRowView _drView = (DataRowView)e.Row;

            this.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                // 에디터가 커서 포커스를 받은 경우, 모든 문자 선택
                // ShownEditor 이벤트가 발생하고 약간의 Delay 이후에 에디터에 포커스가 갑니다.
                // 그래서, BeginInvoke로 delegate 실행했습니다.
                e.Editor.SelectAll();
            }));
        }
    }
}
