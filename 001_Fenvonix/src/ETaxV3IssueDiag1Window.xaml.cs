/*
 * Lets the user choose how an electronic tax invoice is issued and returns that choice to the
 * caller through public properties once DialogResult is true. The caller sets m_iEtaxCnt, m_sComNo
 * and m_sInTaxType before showing the window. The first radio button returns type 0 at once. The
 * other path runs ETaxV3IssueDiag2Window and, if it succeeds, copies its three change values back
 * with type 1.
 */
using ZalneVia;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class ETaxV3IssueDiag1Window : Window
    {
        /// <summary>
        /// Per-window user configuration looked up by this class's name and shared by the common
        /// load and closing routines, so settings read on load are written back on close.
        /// </summary>
        private IConfigManager m_cfgForm;

        #region PROPERTIES

        /// <summary>
        /// Result read by the caller: 0 for the first option, or 1 after the follow-up dialog
        /// succeeds. It is set only on those two success paths.
        /// </summary>
        public int m_iEtaxType { get; set; }

        /// <summary>
        /// Invoice count supplied by the caller. The second option goes ahead only when it is
        /// exactly 1, so a count of 0 or 2 shows the message and leaves this dialog open.
        /// </summary>
        public int m_iEtaxCnt { get; set; }

        public string m_sTaxCngAPPV { get; set; }

        public string m_sTaxCngDate { get; set; }

        public string m_sTaxCngReason { get; set; }

        public string m_sComNo { get; set; }

        public string m_sInTaxType { get; set; }

        #endregion PROPERTIES

        /// <summary>
        /// 생성자
        /// </summary>
        public ETaxV3IssueDiag1Window()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
        }

        /// <summary>
        /// 로드되었을때
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region 로드 공통 설정
            //로드 공통 설정
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }
            #endregion 로드 공통 설정

            //제목 설정
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                this.Title = this.Title + "_Test Server";
            }
        }

        /// <summary>
        /// 닫을 때 이벤트
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            #region 창을 닫을 때 설정 저장
            //창을 닫을 때 설정 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
            #endregion 창을 닫을 때 설정 저장
        }

        /// <summary>
        /// 단축키 이벤트 event
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            //기본세금계산서
            if (rdo1.IsChecked == true)
            {
                m_iEtaxType = 0;
                DialogResult = true;
            }
            //수정세금계산서
            else
            {
                //수정세금계산서는 한번에 1건씩만 가능
                if (m_iEtaxCnt == 1)
                {
                    var diag = new ETaxV3IssueDiag2Window();
                    diag.m_sComNo = m_sComNo;
                    diag.m_sInTaxType = m_sInTaxType;
                    // The follow-up dialog is owned by this dialog's owner rather than by this
                    // window.
                    diag.Owner = Owner;

                    // If the follow-up dialog is cancelled, no result values change and this
                    // dialog stays open so another choice can be made.
                    if (diag.ShowDialog() == true)
                    {
                        m_iEtaxType = 1;
                        m_sTaxCngAPPV = diag.m_sTaxCngAPPV;
                        m_sTaxCngDate = diag.m_sTaxCngDate;
                        m_sTaxCngReason = diag.m_sTaxCngReason;
                        DialogResult = true;
                    }
                }
                else
                {
                    MessageBox.Show("수정세금계산서는 한번에 1건씩만 처리가능합니다.", "확인");
                }
            }
        }
    }
}
