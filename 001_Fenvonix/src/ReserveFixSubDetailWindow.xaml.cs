/*
 * Shows one reservation detail row (reserve_d, keyed by master and detail number) beside the
 * repair sale slip it points to, and lets the user add or cancel that repair processing.
 * RefreshSheet loads a single joined row into the labels. Window_ContentRendered calls it first
 * and clicks the add button itself when the state name is 신청 or 접수. Adding goes through
 * ReserveSaveFixDialog. Deleting removes the linked sale rows and resets the reservation detail
 * through FixUpdate. A successful add or delete sets m_isDataModified and closes the window, and
 * Window_Closing turns that flag into DialogResult.
 */
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// ReserveFixSubDetailWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ReserveFixSubDetailWindow : Window
    {
        Fenvonix.DbObject.ReserveMstTable        m_dbOrderMst;           // 예약(저장/주문) 마스터 테이블
        Fenvonix.DbObject.ReserveDetTable        m_dbOrderDet;           // 예약(저장/주문) 상세 테이블
        Fenvonix.DbObject.SaleDetTable           m_dbSaleDet;            // 정비전표 상세 테이블
        Fenvonix.DbObject.SaleMstTable           m_dbSaleMst;            // 정비전표 마스터 테이블

        DataTable m_dtTable;                // 상세 데이터베이스
        IConfigManager m_cfgForm;           // 폼 설정관리
        IConfigManager m_cfgGrid;           // 그리드 설정관리

        bool        m_isDataModified;       // 자료수정 변수
        BizMode     m_bizMode;              // 업무 구분모드

        /// <summary>
        /// Together with m_seq, this is the key for every query here: reserve_m/reserve_d midx and
        /// reserve_d seq.
        /// </summary>
        int m_midx;                         // 마스터번호
        int m_seq;                          // 디테일번호

        public bool bZeroQty { get; set; }

        /// <summary>
        /// Set only when the add dialog returns OK with a non-empty Code, so callers see null
        /// otherwise.
        /// </summary>
        public string ResultCarCode
        {
            get; private set;
        }
        #region << ReserveSubDetailWindow >>
        /// <summary>
        /// Builds the table helpers for SALE mode and loads the form config, keyed by the class
        /// name and 1. The grid config is keyed by that form config's ID, so the form config must
        /// be loaded first.
        /// </summary>
        public ReserveFixSubDetailWindow(int _midx, int _seq)
        {
            InitializeComponent();
            m_bizMode = BizMode.SALE;

            m_midx = _midx;
            m_seq = _seq;

            m_dbOrderMst = new Fenvonix.DbObject.ReserveMstTable(GVar.Db);
            m_dbOrderDet = new Fenvonix.DbObject.ReserveDetTable(GVar.Db);
            m_dbSaleDet = new Fenvonix.DbObject.SaleDetTable(GVar.Db, BizMode.SALE);
            m_dbSaleMst = new Fenvonix.DbObject.SaleMstTable(GVar.Db, BizMode.SALE);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }
        #endregion << ReserveSubDetailWindow >>

        #region << 폼로드, 스프레드 초기화 >>

        /// <summary>
        /// 폼 LOAD 이벤트 처리기
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before any data is shown.
            if (!InitControls())
            {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// 폼 컨트롤 초기화
        /// </summary>
        bool InitControls()
        {
            // Only when the shared window setup succeeds does InitSpread run; a false result
            // propagates to Window_Loaded.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                return false;
            }

            InitSpread();

            return true;
        }

        /// <summary>
        /// 스프레드 초기화
        /// </summary>
        void InitSpread()
        {
        }
        #endregion << 폼로드, 스프레드 초기화 >>

        // 데이터를 다시 불러온다.
        void RefreshSheet()
        {
            // Builds one query joining the reservation master and detail with customer, repair
            // category and state name, plus optional links to the sale slip. It then copies the
            // first row's values into the order labels and the repair labels.
            StringBuilder sb = new StringBuilder();

            sb.Append("select c.comp_name, a.reserve_number AS number, a.reserve_date, a.reserve_state, ");
            sb.Append(" fc.name AS fix_name, b.gong_amt, b.remarks, ");
            // ddate picks a date by the detail's link: -1/-1 gives the cancel date, and positive
            // dest_midx and dest_seq (e.g. 120/3) give the sale's dealdate. Anything else, such as
            // 0/0, gives an empty string.
            sb.Append(" CASE WHEN b.dest_midx = -1 AND b.dest_seq = -1 THEN b.cancel_date ");
            sb.Append(" WHEN b.dest_midx >0 AND b.dest_seq >0 THEN sm.dealdate ELSE '' END AS ddate, ");
            sb.Append(" h.name AS state_nm,");
            sb.Append(" b.midx, b.seq, ");

            sb.Append(" c2.comp_name AS fix_comp_name, sm.car_number AS fix_number ");


            sb.Append(" FROM reserve_m AS a ");
            sb.Append(" INNER JOIN reserve_d AS b ON a.midx = b.midx");
            sb.Append(" INNER JOIN customers AS c ON a.ccode = c.code");
            sb.Append(" INNER JOIN fix_category AS fc ON fc.code = b.fcode");
            // The state name comes from the table and filter that GMod supplies for
            // code_dictionary, so the label shows whatever name that lookup returns.
            sb.Append(" INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on a.reserve_state = h.code and h.cate_code = 17" + GMod.GetTransWhr("h"));
            // LEFT JOINs keep the row when no sale is linked; fix_comp_name and fix_number then
            // come back as DB nulls, and ToString on them gives empty text.
            sb.Append(" LEFT JOIN sale_d AS sd ON b.dest_midx = sd.midx AND b.dest_seq = sd.seq ");
            sb.Append(" LEFT JOIN sale_m AS sm ON sd.midx = sm.midx ");
            sb.Append(" LEFT JOIN customers AS c2 ON sm.ccode = c2.code ");


            sb.AppendFormat(" where a.midx={0} and b.seq={1}", m_midx, m_seq);

            m_dtTable = GVar.Db.GetDataTable(sb.ToString(), true, false);

            // On no match the labels keep their previous content and the method returns after the
            // message.
            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show(string.Format("예약 자료를 찾을 수 없습니다.\n마스터번호:{0}, 디테일번호:{1}", m_midx, m_seq));
                return;
            }

            // The key is on seq alone, which fits because the WHERE clause allows one midx/seq
            // pair.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "seq" });

            lblOrder_CustName.Content = m_dtTable.Rows[0]["comp_name"];
            lblOrder_CarNumber.Content = m_dtTable.Rows[0]["number"];
            lblOrder_OrderDate.Content = DateTimeUtil.GetDate(m_dtTable.Rows[0]["reserve_date"]);
            lblOrder_ProdName.Content = m_dtTable.Rows[0]["fix_name"];
            lblOrder_Total.Content = ControlsUtil.GetNumComma(m_dtTable.Rows[0]["gong_amt"]);
            lblOrder_Remarks.Content = m_dtTable.Rows[0]["remarks"];

            lblFix_DealDate.Content = DateTimeUtil.GetDate(m_dtTable.Rows[0]["ddate"]);
            lblFix_CustNm.Content = m_dtTable.Rows[0]["fix_comp_name"].ToString();
            lblFix_CarNumber.Content = m_dtTable.Rows[0]["fix_number"].ToString();
            lblFix_Statenm.Content = m_dtTable.Rows[0]["state_nm"].ToString();
        }

        #region << 서브 디테일 추가/변경/삭제 처리 >>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Spread 자료 표시(Rendered 이벤트타임에서 조회해야 다른 초기화 작업을 가로막지 않음)
            RefreshSheet();
            // 신청 또는 접수상태일때
            if (m_dtTable.Rows.Count > 0)
            {
                // These two state names start the repair entry automatically, so the dialog opens
                // as soon as the window renders.
                if (m_dtTable.Rows[0]["state_nm"].ToString() == "신청" || m_dtTable.Rows[0]["state_nm"].ToString() == "접수")
                {
                    ControlsUtil.PerformClick(btnAdd);  // 정비 버튼 자동클릭
                }
            }
        }

        /// <summary>
        /// 폼 Closing 이벤트 처리기
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            // The owner's ShowDialog gets true only after a completed add or delete.
            DialogResult = m_isDataModified; // 변수가 true 이면 성공으로 폼 결과 처리
        }

        /// <summary>
        /// 폼 컨트롤 키다운 이벤트처리기
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only with no modifier keys. F3 is matched but does nothing and is not
            // marked handled.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        RefreshSheet();
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        // 추가버튼 처리 루틴
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // 상세 해당키 자료 가져오기
            string sql = string.Format("SELECT * FROM {0} WHERE midx={1} AND seq={2}", m_dbOrderDet.TableName, m_midx, m_seq);
            // Reads the current reserve_d row again instead of using m_dtTable, so a link written
            // since the last refresh is seen. A non-zero dest_midx blocks a second add.
            DataRow dr = GVar.Db.GetDataRow(sql);
            // dest_midx가 0 이 아니면 메세지 박스 표시
            if (Convert.ToInt32(dr["dest_midx"]) != 0)
            {
                MsgBox.ShowInformation("이미 처리 완료되어 더이상 처리내역을 [추가]할 수 없습니다.", "");
                return;
            }
            
            // The dialog gets the same keys. Only a true result goes on to record the code and
            // close.
            ReserveSaveFixDialog dlg = new ReserveSaveFixDialog(m_midx, m_seq);
            dlg.Owner = this;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            if (string.IsNullOrEmpty(dlg.Code) == false)
            {
                this.ResultCarCode = dlg.Code;
            }

            // Set before closing so Window_Closing reports success.
            m_isDataModified = true;

            RefreshSheet();
            this.Close();
        }

        /// <summary>
        /// 삭제버튼 이벤트처리기
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // DataDelete may close the window itself; the refresh then runs on the closing window.
            DataDelete();
            RefreshSheet();
        }

        void DataDelete()
        {
            // Uses the label filled by RefreshSheet, so the check follows the last loaded state
            // rather than a fresh query.
            if (lblFix_Statenm.Content.ToString() == "신청" || lblFix_Statenm.Content.ToString() == "접수")
            {
                MessageBox.Show("신청 또는 접수 상태에서는 취소할 수 없습니다.");
                return;
            }
            // 정말 삭제할 것인지를 물어본다.
            if (MsgBox.ShowYesNo("해당 자료를 정말 정비 처리 취소하시겠습니까? \r\n정비처리 된 내역은 정비전표도 같이 삭제 됩니다.", "", false) == MessageBoxResult.No)
            {
                return;
            }

            // Fetches the row fresh, because its dest_midx/dest_seq decide which sale rows go and
            // the row is then passed to FixUpdate.
            DataRow drDelete = GVar.Db.GetDataRow(string.Format("SELECT * from reserve_d WHERE midx = {0} and seq = {1}", m_midx,m_seq));
            // Sale rows are touched only when both links are positive. For example, with dest_midx
            // 120 and dest_seq 3, sale_d (120,3) is deleted, and sale_m 120 is deleted too if it
            // has no sale_d rows left.
            if(GMod.ConvertToInt(drDelete["dest_midx"].ToString()) > 0 && GMod.ConvertToInt(drDelete["dest_seq"].ToString()) > 0)
            {
                m_dbSaleDet.DeleteRow(drDelete["dest_midx"].ToString(), drDelete["dest_seq"].ToString(), false);   // 상세 삭제

                // The master is removed only once no sale_d row with this midx remains, so
                // a failed detail delete keeps the master.
                if (GVar.Db.GetRowCount("sale_d", "midx = " + drDelete["dest_midx"].ToString(), false) == 0)
                {
                    m_dbSaleMst.DeleteRow(drDelete["dest_midx"].ToString(), false);     // 마스터 삭제
                }
            }

            // 삭제 수행
            if (m_dbOrderDet.FixUpdate(drDelete, 0, 0, 1, "NULL") == false)
            {
                // If FixUpdate reports false, the window stays open and the modified flag stays
                // unchanged. Any sale rows removed above stay removed.
                return;
            }

            // Marking the change before closing makes Window_Closing return true to the caller.
            m_isDataModified = true;

            FloatMsg.Show("자료가 삭제되었습니다.", this, false, 1000);
            m_isDataModified = true;
            this.Close();
        }

        /// <summary>
        /// 종료버튼 이벤트처리기
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion << 서브 디테일 추가/변경/삭제 처리 >>

        /// <summary>
        /// 그리드 행 더블클릭 이벤트처리기
        /// </summary>
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
        }
    }
}
