/*
 * A dialog that reports one repair job and its parts to an external reporting API through
 * ModMolitApi. The constructor stores the sale_d key (midx, seq). Window_Loaded loads the parts
 * table and the job row, checks the office fields, and decides from molit_resultcode whether this
 * is a first report. Save and Cancel call SendMolit with an update code (N, U, R or D). SendMolit
 * writes the form values into the job row, calls the API, parses its JSON reply, saves the result,
 * and on success fills the public properties and returns true so DialogResult can close the
 * window. The flags _isFirstSend, _isKmInputError and _savedKm carry over between repeated Save
 * attempts in one window.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

using ZalneVia;
using MjWpfForms;

using Newtonsoft.Json.Linq;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;

namespace Fenvonix.View
{
    /// <summary>
    /// 업무의 정비내용을 국토부 발급시스템에 신고하기위한 기능이다.
    /// </summary>
    public partial class SendMolitWindow : Window
    {
        /// <summary>code_dictionary 분류번호 (GMod.GetCodeDictionary)</summary>
        static class Code
        {
            /// <summary>16.구분 (부품 상태)</summary>
            public const int PSTATE = 16;
        }

        /// <summary>
        /// This holds the per-user settings loaded for this window type's name; the same object is
        /// passed to the shared load and closing helpers.
        /// </summary>
        IConfigManager m_cfgForm;

        /// <summary>
        /// These six properties are set only at the end of a successful SendMolit, so a caller
        /// should read them only after DialogResult is true.
        /// </summary>
        public string ImprmnNo { get; set; }
        public string ResultCode { get; set; }
        public string ResultDetail { get; set; }
        public string ReceptUpdSn { get; set; }
        public string UpdCode { get; set; }
        public string UpdReason { get; set; }

        /// <summary>
        /// m_midx and m_seq are the key of the sale_d row; they drive both load queries, the imprmn
        /// number and the result update.
        /// </summary>
        int m_midx;
        int m_seq;

        SaleDetTable m_dbDetObject;

        /// <summary>
        /// This joined job row is also the payload sent to the API. SendMolit overwrites its km,
        /// update code and reason before sending, so it can differ from the database until the
        /// result is saved.
        /// </summary>
        DataRow m_saleRow;
        /// <summary>
        /// These are the parts rows sent with the report and shown in dataGrid1.
        /// </summary>
        DataTable m_saleProdTable;

        //국토부 발급필수
        bool _isFirstSend;
        //Km입력쪽 에러
        bool _isKmInputError;
        //처음 신고 전 저장된 km
        string _savedKm;

        /// <summary>
        /// _isFirstSend and _isKmInputError are set in Window_Loaded and SendMolit, not here.
        /// _savedKm stays null until the first SendMolit call.
        /// </summary>
        public SendMolitWindow(int _midx, int _seq)
        {
            InitializeComponent();

            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            this.m_midx = _midx;
            this.m_seq = _seq;

            m_dbDetObject = new SaleDetTable(GVar.Db, BizMode.SALE);
        }

        #region EventHandler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared load check runs first; if either it or LoadData fails, the window closes
            // before any control is filled.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }
            if (LoadData(m_midx, m_seq) == false)
            {
                this.Close();
                return;
            }

            this.cmbColPState.ItemsSource = GMod.GetCodeDictionary(Code.PSTATE);
            
            _isKmInputError = false;

            // 처음발송은 molit_resultcode가 null
            if (m_saleRow["molit_resultcode"] == DBNull.Value)
            {
                // A first report has nothing to change or delete yet, so the update-reason group
                // and the delete (Cancel) button are hidden.
                gpUpd.Visibility = Visibility.Collapsed;
                btnCancel.Visibility = Visibility.Collapsed;

                _isFirstSend = true;
            }
            else {
                _isFirstSend = false;

            }

            // RefreshData reads m_saleRow, so it must run after LoadData has succeeded.
            RefreshData();
        }

        private bool LoadData(int _midx, int _seq)
        {
            //-- 부품리스트, 국토부 신고 부품추가 20180902
            string query = "SELECT dp.*, p.code1 as pcode1, mwi.work_id as molit_work_id";
            // Because these are inner joins, a part whose product has no matching molit_work_id
            // row is left out. If no parts remain, the window closes.
            query += " FROM sale_d_prod dp";
            query += " INNER JOIN product_m p ON dp.pcode = p.code";
            query += " INNER JOIN molit_work_id mwi ON p.molit_work_id_code = mwi.code";
            query += string.Format(" WHERE dp.midx = {0} AND dp.seq = {1}", _midx, _seq);

            // Any earlier table is disposed before the reload replaces it.
            if (m_saleProdTable != null) { m_saleProdTable.Dispose(); }
            m_saleProdTable = GVar.Db.GetDataTable(query);

            if (m_saleProdTable == null || m_saleProdTable.Rows.Count == 0)
            {
                MsgBox.ShowInformation("신고할 수 있는 부품이 없습니다.");
                return false;
            }

            //-- 정비내용
            query = "SELECT";
            query += " cc.number as car_number";
            query += " , o.imprmn_entnum, o.telno1, o.comp_name";
            query += " , m.dealdate, m.dlivydate, m.km, m.add_repair_yn";
            query += " , d.midx, d.seq, d.fname, d.fcomment, d.completedate, d.acdntat";
            query += " , d.molit_imprmn_no, d.molit_resultcode, d.molit_resultdetail, d.molit_recept_upd_sn, d.molit_upd_code, d.molit_upd_reason";
            query += " , m.charge_code, e.name as charge_name";
            query += " FROM sale_m m";
            // Inner joins here require the car, office, sale detail and employee rows to exist; if
            // any is missing, no row comes back and the "no repair content" message is shown.
            query += " INNER JOIN customer_car cc ON m.car_code = cc.code";
            query += " INNER JOIN offices o ON m.ocode = o.code";
            query += " INNER JOIN sale_d d ON m.midx = d.midx";
            query += " INNER JOIN employees e ON m.charge_code = e.code";
            query += string.Format(" WHERE d.midx = {0} AND d.seq = {1}", _midx, _seq);

            if (m_saleRow != null) { m_saleRow = null; }
            m_saleRow = GVar.Db.GetDataRow(query);

            if (m_saleRow == null)
            {
                MsgBox.ShowInformation("신고할 정비내용이 없습니다.");
                return false;
            }
            // The office's repair-business number, phone and name are checked in that order, and
            // only the first one missing is reported.
            if (string.IsNullOrEmpty(m_saleRow["imprmn_entnum"].ToString()))
            {
                MsgBox.ShowInformation("사업장관리에서 사업장에 정비업체번호를 먼저 입력해주세요.");
                return false;
            }
            if (string.IsNullOrEmpty(m_saleRow["telno1"].ToString()))
            {
                MsgBox.ShowInformation("사업장관리에서 사업장에 회사전화1를 먼저 입력해주세요.");
                return false;
            }
            if (string.IsNullOrEmpty(m_saleRow["comp_name"].ToString()))
            {
                MsgBox.ShowInformation("사업장관리에서 사업장에 사업장명을 먼저 입력해주세요.");
                return false;
            }

            return true;
        }

        private void RefreshData()
        {
            txtCarNumber.Text = m_saleRow["car_number"].ToString();
            // The three dates are reformatted to yyyy-MM-dd through the shared GMod converter.
            txtDealdate.Text = GMod.ConvertToDateTimeString(m_saleRow["dealdate"].ToString(), "yyyy-MM-dd");
            txtCompletedate.Text = GMod.ConvertToDateTimeString(m_saleRow["completedate"].ToString(), "yyyy-MM-dd");
            txtDlivydate.Text = GMod.ConvertToDateTimeString(m_saleRow["dlivydate"].ToString(), "yyyy-MM-dd");
            txtChargeName.Text = m_saleRow["charge_name"].ToString();
            txtTelno.Text = m_saleRow["telno1"].ToString();
            txtKm.Text = m_saleRow["km"].ToString();
            txtFixTitle.Text = m_saleRow["fname"].ToString();
            // The grid binds directly to m_saleProdTable, so it shows the same rows that SendMolit
            // sends.
            dataGrid1.ItemsSource = m_saleProdTable;

            txtMolitUpdReason.Text = m_saleRow["molit_upd_reason"].ToString();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown catches F2 before child controls can handle it. Marking it handled
            // stops it from reaching them after Save runs.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                this.btnSave.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This runs after Loaded, so the data has already been loaded when either missing
        /// permission closes the window.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //권한체크
            if (GVar.Auth.CheckAuth("Sale_Enable_MOLIT", AuthorityType.VIEW_OR_USE, false, true, true) == false) { this.Close(); return; }
            //해당업무 입력권한
            if (GVar.Auth.CheckAuth("SaleSaveUC", AuthorityType.INPUT, false, true, true) == false) { this.Close(); return; }
        }

        /// <summary>
        /// D requests deletion of an earlier report; this button is visible only when a result code
        /// already exists.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //D:삭제
            if (SendMolit("D") == false) { return; }

            this.DialogResult = true;
        }

        /// <summary>
        /// For example, a first report gives N and a later change gives U. Both turn into R after a
        /// km error in this session on a first report, or when the stored result is MSG60007.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //N: 신규, U: 수정, R: 재발송
            string updcode = _isFirstSend ? "N" : "U";

            //KM 누락에러 발생했지만 최초신고일때는 재전송
            if (_isKmInputError && _isFirstSend) { updcode = "R"; }
            //KM 누락에러 발생했을때 재전송
            if (m_saleRow["molit_resultcode"] != DBNull.Value && m_saleRow["molit_resultcode"].ToString() == "MSG60007") { updcode = "R"; }

            // On failure the window stays open; after a km error, focus goes to the km box so the
            // user can fill it in and press Save again.
            if (SendMolit(updcode) == false)
            {
                if (_isKmInputError) { this.txtKm.Focus(); }
                return;
            }

            this.DialogResult = true;
        }

        #endregion

        /// <summary>
        /// Returns true only when the API reports MSG50000 and the result has been saved. Every
        /// other path shows a message and returns false.
        /// </summary>
        private bool SendMolit(string _updcode)
        {
            //국토부발급번호 없으면 생성
            if (_isFirstSend && _isKmInputError == false)
            {
                // A new number is created only on a first report with no km error; a resend after
                // a km error reuses the number already stored in m_saleRow.
                m_saleRow["molit_imprmn_no"] = Fenvonix.BaseClasses.ModMolitApi.CreatedImprmnNo(m_midx, m_seq);
            }

            // _savedKm is captured only on the first call, so later attempts still compare against
            // the km loaded from the database.
            if (_savedKm == null) { _savedKm = m_saleRow["km"].ToString(); }
            // An empty km box is sent as DBNull; any other text is converted to a double.
            m_saleRow["km"] = string.IsNullOrEmpty(txtKm.Text) ? (object)DBNull.Value : GMod.ConvertToDouble(txtKm.Text);
            m_saleRow["molit_upd_code"] = _updcode;
            m_saleRow["molit_upd_reason"] = txtMolitUpdReason.Text;

            //국토부 API 신고호출
            string resultmessage = string.Empty;
            // When the call itself fails, resultmessage holds error text rather than JSON, so it
            // is shown to the user and parsing is skipped.
            if (Fenvonix.BaseClasses.ModMolitApi.SendVhcleImprmnHist(m_saleRow, m_saleProdTable, out resultmessage) == false)
            {
                MsgBox.ShowInformation(resultmessage);
                return false;
            }

            //내역파싱
            JObject jobject = JObject.Parse(resultmessage);
            // The JSON reply must contain resultcode, resultdetail and rceptupdsn; the ToString
            // calls are made on each of these keys.
            var resultcode = jobject["resultcode"].ToString();
            var resultmessage_ = jobject["resultdetail"].ToString();
            var recept_upd_sn = jobject["rceptupdsn"].ToString();

            //국토부발급번호
            var imprmn_no = m_saleRow["molit_imprmn_no"].ToString();

            //신고변경사유
            var updreasonstring = txtMolitUpdReason.Text;

            //해당 json 결과
            if (resultcode != "MSG50000")
            {

                //정비내용-차량km누락 에러발생시 실패일때 업데이트 시키고 알림후 km입력창으로 포커스
                if (resultcode == "MSG60007")
                {
                    // Setting this flag makes the next Save send R, skip creating a new number,
                    // and move focus to the km box. The km-missing result is also saved so that a
                    // later session sees MSG60007.
                    _isKmInputError = true;

                    //국토부 신고업데이트 20180903
                    if (m_dbDetObject.UpdateMolitResult(m_midx, m_seq, imprmn_no, resultcode, resultmessage_, recept_upd_sn, _updcode, updreasonstring) == false)
                    {
                        MsgBox.ShowInformation("국토부신고 정보를 업데이트할 수 없습니다.");
                        return false;
                    }
                }

                // Storing the code in the row means the next Save in this window no longer treats
                // the row as having no result.
                m_saleRow["molit_resultcode"] = resultcode;
                MsgBox.ShowInformation(resultmessage_);
                return false;
            }

            //국토부 신고업데이트 20180903
            if (m_dbDetObject.UpdateMolitResult(m_midx, m_seq, imprmn_no, resultcode, resultmessage_, recept_upd_sn, _updcode, updreasonstring) == false)
            {
                MsgBox.ShowInformation("국토부신고 정보를 업데이트할 수 없습니다.");
                return false;
            }

            //km변경시
            if (_savedKm != txtKm.Text)
            {
                // sale_m is updated only after success and only when the km text differs from the
                // first-loaded value, e.g. "120000" loaded and "125000" typed.
                var query = string.Format("UPDATE sale_m SET km = {0} WHERE midx = {1}", GMod.ConvertToDouble(txtKm.Text), m_midx);
                GVar.Db.ExecuteNonQuery(query);
            }

            // These values are exposed only after every step above has succeeded, so the caller
            // never sees a partial result.
            this.ImprmnNo = imprmn_no;
            this.ResultCode = resultcode;
            this.ResultDetail = resultmessage_;
            this.ReceptUpdSn = recept_upd_sn;
            this.UpdCode = _updcode;
            this.UpdReason = updreasonstring;

            return true;
        }
    }
}
