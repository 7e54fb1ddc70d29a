/*
 * Runs a modal options dialog that is shown before a sales tax invoice is issued, cancelled,
 * e-mailed or set up for printing. It reports the chosen action to the caller through M_iResult,
 * DialogResult and the two replacement product name fields. The caller must set the public flags
 * before the window loads, because Window_Loaded and InitMember read them only once to decide
 * which controls are shown and enabled. Options are loaded from the per-PC store (GVar.ConfigPC),
 * the shared store (GVar.ConfigDB), the per-user form config or the application Settings. Many
 * controls write their value back as soon as they change, and Last_Setting saves the rest when the
 * window closes. A list of recently used account texts is kept per login office in numbered config
 * slots, and it can be joined by accounts read from the bankbook table.
 */
using System;
using System.IO;
using System.Data;
using System.Windows;
using System.Drawing.Printing;
using System.Diagnostics;
using System.ComponentModel;
using System.Printing;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Fenvonix.Properties;
using System.Collections.Generic;

namespace Fenvonix
{
    /// <summary>
    /// 세금계산서 출력 팝업창
    /// </summary>
    public partial class SaleTaxPrintWindow : Window
    {
        private SaleTaxTable m_dbObject;
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed in the constructor. Window_Loaded uses it to pick the title suffix, the background
        /// and the visible buttons, and Window_PreviewKeyDown uses it to decide which function keys
        /// may click a button.
        /// </summary>
        private SaleTaxManageUC.PublishMode m_PublishMode;
        /// <summary>
        /// Built on m_cfgForm. Every LoadSetting call has a matching SaveSetting call with the same
        /// key and store, so a value saved from one control is read back by the same control.
        /// </summary>
        private OptionWindowHelper m_help;
        /// <summary>
        /// Filled in InitMember and passed to both the load call and the click-time save calls. The
        /// same array instance must be used for both, so keep its button order unchanged.
        /// </summary>
        private RadioButton[] rDoBillType;
        private RadioButton[] rdoPrnDate;
        private RadioButton[] rdoDealDate;
        /// <summary>
        /// Action code read by the caller: 0 when nothing was chosen, 1 skip printing, 2 paper
        /// print, 3 send to the national tax service, and 5 cancel issuance. The e-mail button sets
        /// 4 without closing the window.
        /// </summary>
        public int M_iResult { get; set; }
        /// <summary>
        /// Read only in the SEND_EMAIL case of Window_Loaded, where it chooses the BUY background
        /// instead of SALE. It has to be set before the window loads.
        /// </summary>
        public bool isPublished = false;
        /// <summary>
        /// When true, the sale remark checkbox is disabled and forced off, and both its load and
        /// its click-time save are skipped, so the stored value stays as it was.
        /// </summary>
        public bool isImmdYn = false;

        /// <summary>
        /// Controls the replacement product name group in PUBLISH and SETUP modes. It also decides
        /// whether Last_Setting writes those names back to the shared store.
        /// </summary>
        public bool m_bSumYN = false;
        /// <summary>
        /// Only a single selected customer can use the sub-business-site code. This flag enables
        /// chkSubSn and txtSubSn and is required before Last_Setting saves the code.
        /// </summary>
        public bool m_bSingleCust = false;

        /// <summary>
        /// These stay empty unless the skip-print or tax-service button copies non-empty text from
        /// txtTaxY or txtTaxN while the feature setting is on. Paper print never fills them.
        /// </summary>
        public string sPname_TaxY = string.Empty;
        public string sPname_TaxN = string.Empty;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_PublishMode">발행모드</param>
        public SaleTaxPrintWindow(SaleTaxManageUC.PublishMode _PublishMode)
        {
            InitializeComponent();
            m_PublishMode = _PublishMode;
            m_dbObject = new SaleTaxTable(GVar.Db);
            // The per-user config is keyed by this window's type name. It holds the office-lock
            // and setting-lock flags and is also passed to WindowLoadedCommon and
            // WindowClosingCommon.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_help = new OptionWindowHelper(m_cfgForm);
        }

        /// <summary>
        /// 창이 열릴때
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sImagePath = string.Empty;
            // Reset so that a window closed without an action button reports 0.
            M_iResult = 0;

            // If the shared load check fails, the window closes before any control is set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { this.Close(); return; }

            switch (this.m_PublishMode)
            {
                case SaleTaxManageUC.PublishMode.PUBLISH:
                    this.Title += @"- 『발행』";

                    ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.SALE, true);

                    //TESMSYS-17 - 설정 > 환경 설정 > 기본  
                    //전자세금계산서만 사용
                    if (GVar.ConfigDB.OptEtaxOnlyYn)
                    {
                        // With the e-invoice-only option on, the paper print and skip-print
                        // buttons are hidden, leaving electronic sending and e-mail.
                        this.btnIgnorePrint.Visibility = Visibility.Collapsed;
                        this.btnPaperPrint.Visibility = Visibility.Collapsed;
                    }
                    else
                    {

                        this.btnIgnorePrint.Visibility = Visibility.Visible; //인쇄안하기
                    }
                    this.btnRecDel.Visibility = Visibility.Collapsed;
                    
                    // The replacement names for taxable and tax-exempt goods are shown only when
                    // the shared setting, which defaults to "True", parses as true. Stored text
                    // that is not True or False makes Convert.ToBoolean throw.
                    if (m_bSumYN)
                    {
                        //2022-12-30, 국세청신고될대체상품명 사용체크 여부
                        if (Convert.ToBoolean(GVar.ConfigDB.GetValue("국세청신고될대체상품명사용", "True")))
                        {
                            gbTaxYN.Visibility = Visibility.Visible;
                            txtTaxY.Text = GVar.ConfigDB.GetValue("국세청신고대체상품명(과세)", "");
                            txtTaxN.Text = GVar.ConfigDB.GetValue("국세청신고대체상품명(면세)", "");
                        }
                        else
                        {
                            // Clearing the boxes here means Last_Setting has nothing to store,
                            // because it checks the same setting before writing.
                            gbTaxYN.Visibility = Visibility.Collapsed;
                            txtTaxY.Text = "";  
                            txtTaxN.Text = "";  
                        }
                    }
                    break;

                case SaleTaxManageUC.PublishMode.CANCEL:
                    this.Title += @"- 『취소』";

                    ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.BUY, true);

                    // Cancel mode shows the cancel-issuance button and hides skip-print and the
                    // card and cash checkboxes, so the tax-service button cannot be disabled
                    // through them.
                    this.btnIgnorePrint.Visibility = Visibility.Collapsed;
                    this.btnRecDel.Visibility = Visibility.Visible;
                    this.chkCard.Visibility = Visibility.Collapsed;
                    this.chkCash.Visibility = Visibility.Collapsed;
                    this.dkp_1.Visibility = Visibility.Collapsed;
                    this.dkp_2.Visibility = Visibility.Collapsed;
                    this.dkp_4.Visibility = Visibility.Collapsed;
                    this.dkp_5.Visibility = Visibility.Collapsed;
                    // Hidden keeps the layout space of dkp_6 and dkp_7, while the panels above are
                    // collapsed.
                    this.dkp_6.Visibility = Visibility.Hidden;
                    this.dkp_7.Visibility = Visibility.Hidden;

                    break;

                case SaleTaxManageUC.PublishMode.SETUP:
                    this.Title += @"- 『인쇄설정』";

                    ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.BOTH, true);

                    // All five action buttons are hidden and no function key acts in this mode, so
                    // the dialog can only close with M_iResult 0, though settings are still saved
                    // on close.
                    this.btnIgnorePrint.Visibility = Visibility.Collapsed;
                    this.btnRecDel.Visibility = Visibility.Collapsed;
                    this.btnPaperPrint.Visibility = Visibility.Collapsed;
                    this.btnNtsPrint.Visibility = Visibility.Collapsed;
                    this.btnEmailPrint.Visibility = Visibility.Collapsed;
                    this.chkCard.Visibility = Visibility.Collapsed;
                    this.chkCash.Visibility = Visibility.Collapsed;
                    this.dkp_1.Visibility = Visibility.Collapsed;
                    this.dkp_2.Visibility = Visibility.Collapsed;
                    this.dkp_8.Visibility = Visibility.Collapsed;
                    this.dkp_9.Visibility = Visibility.Collapsed;
                    this.dkp_10.Visibility = Visibility.Collapsed;
                    this.dkp_4.Visibility = Visibility.Hidden;
                    this.dkp_5.Visibility = Visibility.Hidden;
                    this.dkp_6.Visibility = Visibility.Hidden;
                    this.dkp_7.Visibility = Visibility.Hidden;

                    // 거래명세비고출력체크에따라 2021.12.28
                    if(m_bSumYN)
                    {
                        //2022-12-30, 국세청신고될대체상품명 사용체크 여부
                        if (Convert.ToBoolean(GVar.ConfigDB.GetValue("국세청신고될대체상품명사용", "True")))
                        {
                            gbTaxYN.Visibility = Visibility.Visible;
                            txtTaxY.Text = GVar.ConfigDB.GetValue("국세청신고대체상품명(과세)", "");
                            txtTaxN.Text = GVar.ConfigDB.GetValue("국세청신고대체상품명(면세)", "");
                        }
                        else
                        {
                            gbTaxYN.Visibility = Visibility.Collapsed;
                            txtTaxY.Text = "";
                            txtTaxN.Text = "";
                        }
                    }
                    break;
                case SaleTaxManageUC.PublishMode.SEND_EMAIL:
                    this.Title += @"- 『메일전송』";

                    // The background colour follows isPublished, which the caller must set before
                    // the window loads.
                    if (isPublished) { ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.BUY, true); }
                    else { ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.SALE, true); }

                    this.btnIgnorePrint.Visibility = Visibility.Collapsed;
                    this.btnPaperPrint.Visibility = Visibility.Collapsed;
                    this.btnNtsPrint.Visibility = Visibility.Collapsed;
                    this.btnRecDel.Visibility = Visibility.Collapsed;
                    break;
            }

            // The suffixes show that most options are kept per staff member and the printer choice
            // per PC.
            this.Title += @"(직원별설정)";
            this.cmbPrinter_lb.Content += "\n(PC별설정)";

            // 지정된 DB 사용자만 해당 항목 표시
            if (GVar.Db.DbUser == "dbuser_a" || GVar.Db.DbUser == "dbuser_b" || GVar.Db.DbUser == "dbuser_c")
            {
                // The panel is shown only when the database account name exactly matches one of
                // the three listed names.
                this.dkp_11.Visibility = Visibility.Visible;
            }
            else
            {
                this.dkp_11.Visibility = Visibility.Collapsed;
            }

            // 프린트설정
            SetPrint();

            // 멤버변수
            InitMember();

            // 계좌번호 불러오는 기능 2021.08.23
            LoadRecentBookno();

            // 도장이미지
            Image_Fresh(imgSeal, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", ""));

            // 작성일자
            sImagePath = GVar.ConfigPC.GetValue("세금계산서인쇄_작성일자", "");
            // By now SetPrint, InitMember and LoadRecentBookno have filled the controls, and the
            // seal image has been restored from its saved path. The print date is today when
            // nothing is saved; otherwise it is parsed with Convert.ToDateTime in the current
            // culture, matching the text written by dtpPrndate_EditValueChanged.
            if (sImagePath == "") { this.dtpPrndate.DateTime = System.DateTime.Today; }
            else { this.dtpPrndate.DateTime = Convert.ToDateTime(sImagePath); }

            // 설정잠금
            chkSetLock.IsChecked = bool.Parse(m_cfgForm.GetValue("세금계산서인쇄_설정잠금", Convert.ToString(false)));

            // The lock flag comes from the per-user config through bool.Parse. When it is set, the
            // same six groups that chkSetLock_Click toggles are disabled.
            if(chkSetLock.IsChecked == true)
            {
                gbPrinter.IsEnabled = false;
                gbPubSetting.IsEnabled = false;
                dpPrnDate.IsEnabled = false;
                gbDealDate.IsEnabled = false;
                gbAccount.IsEnabled = false;
                gbTaxYN.IsEnabled = false;
            }
        }

        /// <summary>
        /// 멤버변수 초기화
        /// </summary>
        private void InitMember()
        {
            // 사업장 
            FillComboBoxUtil.Fill(cmbOffice            
                , OfficesTable.GetFillComboBoxData(false, 0)
                , FillComboBoxUtil.TopItemType.NONE
                , null);
            
            //세무구분
            FillComboBoxUtil.Fill(cmbTaxclassification
                                , GetFillComboBoxData()
                                , FillComboBoxUtil.TopItemType.NONE
                                , null);

            // Keys "0" and "1" are the SelectedValue, but the seal kind is loaded and saved by
            // index, so the item order is what is stored.
            List<KeyValuePair<string, string>> itemSours = new List<KeyValuePair<string, string>>();
            itemSours.Add(new KeyValuePair<string, string>("0", @"사업장 도장"));
            itemSours.Add(new KeyValuePair<string, string>("1", @"계산서 도장"));
            cmbSealKind.DisplayMemberPath = "Value";
            cmbSealKind.SelectedValuePath = "Key";
            cmbSealKind.ItemsSource = itemSours;

            cmbFontSize.ItemsSource = null;

            // The sizes run from 7 to 12, with key and text equal. LoadSettingComboBox selects by
            // value with "11" as the default, and only Last_Setting saves the choice, taking it
            // from the combo text.
            List<KeyValuePair<string, string>> itemSours2 = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("7", "7"),
                new KeyValuePair<string, string>("8", "8"),
                new KeyValuePair<string, string>("9", "9"),
                new KeyValuePair<string, string>("10", "10"),
                new KeyValuePair<string, string>("11", "11"),
                new KeyValuePair<string, string>("12", "12")
            };
            cmbFontSize.DisplayMemberPath = "Value";
            cmbFontSize.SelectedValuePath = "Key";
            cmbFontSize.ItemsSource = itemSours2;


            // The seal kind is loaded by index with a default of "0". Whether it can be changed is
            // decided just below from chkSeal.
            m_help.LoadSettingComboBoxIndex(cmbSealKind, "세금계산서인쇄_도장종류", "0", GVar.ConfigPC);

            // 사업장
            if (m_cfgForm.GetValue("세금계산서인쇄_항상로그인사업장", Convert.ToString(false)) == Convert.ToString(false))
            {
                // The per-user office-lock flag decides this. When it is off, the office saved on
                // this PC is selected, falling back to the login office. When it is on, the login
                // office is forced and the combo is locked.
                m_help.LoadSettingComboBox(cmbOffice, "세금계산서인쇄_사업장설정", Convert.ToString(GVar.LoginUser.OfficeCode), GVar.ConfigPC);
                this.cmbOffice.IsEnabled = true;
                chkLoginOCode.IsChecked = false;
            }
            else
            {
                this.cmbOffice.SelectedValue = GVar.LoginUser.OfficeCode;
                this.cmbOffice.IsEnabled = false;
                chkLoginOCode.IsChecked = true;
            }

            // The checkbox is loaded again through the helper with a null store, which is the same
            // store argument chkLoginOCode_Click uses when saving.
            m_help.LoadSettingCheckBox(chkLoginOCode, "세금계산서인쇄_항상로그인사업장", false, null);

            //sms발송
            m_help.LoadSettingCheckBox(chkSMS, "세금계산서인쇄_SMS발송", false, GVar.ConfigPC);

            // 도장인쇄여부
            m_help.LoadSettingCheckBox(chkSeal, "세금계산서인쇄_도장인쇄여부", false, GVar.ConfigPC);
            // The seal kind combo can be used only while seal printing is on, and chkSeal_Click
            // keeps the same rule.
            if (chkSeal.IsChecked == true) { this.cmbSealKind.IsEnabled = true; }
            else { this.cmbSealKind.IsEnabled = false; }

            // 미리보기 생략
            m_help.LoadSettingCheckBox(chkSkipPreview, "세금계산서인쇄_미리보기생략", false, GVar.ConfigPC);

            // 일련번호 인쇄
            m_help.LoadSettingCheckBox(chkPrnSerial, "세금계산서인쇄_일련번호인쇄", false, GVar.ConfigPC);

            // 책번호 인쇄체크 2014.5.14
            m_help.LoadSettingCheckBox(chkPrnBookNo, "세금계산서인쇄_책번호인쇄", false, GVar.ConfigPC);

            // 메일체크
            m_help.LoadSettingCheckBox(chkSelMail, "세금계산서인쇄_메일선택", false, GVar.ConfigPC);

            // 영세적용
            m_help.LoadSettingCheckBox(chkZeroTaxForm, "세금계산서인쇄_영세발행", false, GVar.ConfigPC);

            // 공급자정보인쇄
            m_help.LoadSettingCheckBox(chkCPPrn, "세금계산서인쇄_공급자정보인쇄", false, GVar.ConfigPC);

            // 담당자인쇄
            m_help.LoadSettingCheckBox(chkDamDang, "세금계산서인쇄_담당자인쇄", false, GVar.ConfigPC);

            // 공급받는자확인생략
            m_help.LoadSettingCheckBox(chkDamDangConfirmation, "세금계산서인쇄_공급받는자확인생략", false, GVar.ConfigPC);

            // 전화번호표시
            m_help.LoadSettingCheckBox(chk_Phone, "세금계산서인쇄_공급자", false, GVar.ConfigPC);

            //부가세0표시
            m_help.LoadSettingCheckBox(chkTaxZero, "세금계산서인쇄_부가세0표시", false, GVar.ConfigPC);

            // 하단여백보정
            m_help.LoadSettingCheckBox(chkBottomMagin, "세금계산서인쇄_하단여백보정", false, GVar.ConfigPC);

            // 거래명세비고 표기 여부
            m_help.LoadSettingCheckBox(chkPrintBigo, "세금계산서인쇄_비고표기", false, GVar.ConfigPC);
            // Whether the e-tax remark option is enabled depends only on chkPrintBigo, so the
            // remark option is greyed out, but keeps its own stored state, whenever transaction
            // remarks are not printed.
            if (chkPrintBigo.IsChecked == true) { chkPrintETaxRemarks.IsEnabled = true; }
            else { chkPrintETaxRemarks.IsEnabled = false; }

            //전자세금계산서 비고 표기 여부
            m_help.LoadSettingCheckBox(chkPrintETaxRemarks, "세금계산서인쇄_전자비고표기", false, GVar.ConfigPC);

            // 거래명세날짜 표기 여부
            m_help.LoadSettingCheckBox(chkDetDateExcept, "세금계산서인쇄_거래일자표기안함", false, GVar.ConfigPC);

            //계좌표기
            m_help.LoadSettingCheckBox(chkBigoBankbookYn, "세금계산서인쇄_계좌표기", false, GVar.ConfigPC);
            
            // In immediate mode the sale remark option is forced off, and its stored value is
            // neither read nor changed.
            if(isImmdYn) { this.chkUseSaleBigo.IsEnabled = false; this.chkUseSaleBigo.IsChecked = false; }
            else { this.chkUseSaleBigo.IsEnabled = true; m_help.LoadSettingCheckBox(chkUseSaleBigo, "세금계산서인쇄_매출비고표기", false, GVar.ConfigPC); }

            //공급받는자상호 약칭전송
            m_help.LoadSettingCheckBox(chkPrintETaxCompAliasYn, "세금계산서인쇄_공급받는자약칭전송", false, GVar.ConfigDB);

            // 2014.05.13 
            // 전자세금계산서 품목명 외~몇건으로 표기
            m_help.LoadSettingCheckBox(chkEtaxType, "세금계산서인쇄_외 몇건으로 표기", false, GVar.ConfigPC);

            //작성임의일자 설정
            if (GVar.ConfigPC.GetValue("세금계산서인쇄_작성일자임의지정", false.ToString()) == false.ToString())
            {
                // Both branches load the same checkbox. The stored text only decides whether the
                // date picker starts enabled, and any value other than "False" enables it.
                this.dtpPrndate.IsEnabled = false;
                m_help.LoadSettingCheckBox(chkPrnDateCust, "세금계산서인쇄_작성일자임의지정", false, GVar.ConfigPC);
            }
            else
            {
                this.dtpPrndate.IsEnabled = true;
                m_help.LoadSettingCheckBox(chkPrnDateCust, "세금계산서인쇄_작성일자임의지정", false, GVar.ConfigPC);
            }


            //용지
            m_help.LoadSettingComboBoxIndex(cmbPaperStyle
                , "세금계산서인쇄_용지선택"
                , "0"
                , GVar.ConfigPC);

            // 상품표시 폰트 사이즈 선택
            m_help.LoadSettingComboBox(cmbFontSize
                , "세금계산서인쇄_상품명폰트"
                , "11"
                , GVar.ConfigPC);

            //영수청구 설정
            this.rDoBillType = new RadioButton[] { this.rdoBillType_Charge, this.rdoBillType_Receipt };
            // The bill type radios are loaded with "0" as the default. Both radio click handlers
            // save through this same array.
            m_help.LoadSettingRadioButton(rDoBillType 
                , "세금계산서인쇄_청구/영수rdo"
                , "0"
                , GVar.ConfigPC);

            //작성년월일 설정
            if (rdoPrnDate_Empty.IsChecked == true) 
            { 
                dkp_6.IsEnabled = false; 
            }
            else 
            { 
                dkp_6.IsEnabled = true; 
            }


            this.rdoPrnDate = new RadioButton[] { this.rdoPrnDate_Visible, this.rdoPrnDate_Empty, this.rdoPrnDate_Ym };
            // The print-date radios are loaded with "1" as the default, in the order Visible,
            // Empty, Ym, and the three click handlers save with this same array.
            m_help.LoadSettingRadioButton(rdoPrnDate 
                , "세금계산서인쇄_작성일자rdo"
                , "1"
                , GVar.ConfigPC);

            //기재사항변경 매출등록
                m_help.LoadSettingCheckBox(chkInsMinusSale, "세금계산서인쇄_기재사항정정매출등록", false, GVar.ConfigPC);

            //폐업 및 유령업체 체크 여부 전자세금계산서에서 사용됨.
            m_help.LoadSettingCheckBox(chkCheckCrnYn, "전자세금계산서_폐업자유무확인", false, GVar.ConfigDB);

            //거래일자 설정
            this.rdoDealDate = new RadioButton[] {this.rdoDealDate_Visible, this.rdoDealDate_Empty, this.rdoDealDate_Ym};
            // The deal-date radios follow the same pattern, with the same default and the same
            // button order as the print-date radios.
            m_help.LoadSettingRadioButton(rdoDealDate 
                , "세금계산서인쇄_거래일자rdo"
                , "1"
                , GVar.ConfigPC);


            //위아래
            lbUpDown.Content += " :";
            // The single-side choice is saved by index here, on each user change and again in
            // Last_Setting.
            m_help.LoadSettingComboBoxIndex(cmbUpDown 
                , "세금계산서인쇄_한면만인쇄"
                , "0"
                , GVar.ConfigPC);

            //집계일때 단가표기
            m_help.LoadSettingCheckBox(chkShowSingleProdInfo, "집계발행상품한건수량_단가표기", false, GVar.ConfigPC);

            //우편번호표시
            m_help.LoadSettingCheckBox(chkZipcode, "세금계산서_우편번호생략", false, GVar.ConfigPC);
            

            m_help.LoadSettingComboBoxIndex(cmbForm_email 
                , "세금계산서인쇄_이메일양식선택"
                , "0"
                , GVar.ConfigPC);

            // 세무구분
            m_help.LoadSettingComboBox(cmbTaxclassification
                                        , "세금계산서회계_세무구분(매출)"
                                        , "0"
                                        , GVar.ConfigPC);

            // 3.10.2021 계좌번호 불러오기 기능 추가
            m_help.LoadSettingCheckBox(chkSetBankbook, "은행계좌번호불러오기", false, GVar.ConfigPC);

            // 종사업장 적용
            chkSubSn.IsEnabled = m_bSingleCust;
            // Both sub-business-site controls are usable only for a single customer. The checkbox
            // state is loaded either way, but with several customers both controls stay disabled
            // whatever was saved.
            txtSubSn.IsEnabled = m_bSingleCust;
            m_help.LoadSettingCheckBox(chkSubSn, "세금계산서_종사업장적용", false, GVar.ConfigPC);
            // The code text always comes from the per-PC store. Last_Setting writes it back only
            // for a single customer whose saved apply flag is true.
            txtSubSn.Text = GVar.ConfigPC.GetValue("세금계산서_종사업장코드", "");

            if (m_bSingleCust)
            {
                if (chkSubSn.IsChecked == true) { this.txtSubSn.IsEnabled = true; }
                else { this.txtSubSn.IsEnabled = false; }
            }
            
        }

        /// <summary>
        /// 프린트에 관한 설정
        /// </summary>
        private void SetPrint()
        {
            string sDefaultPrintQueue = string.Empty;

            // The printer list is taken from System.Drawing's installed printers.
            foreach (string printer_ in PrinterSettings.InstalledPrinters) { this.cmbPrint_Setting.Items.Add(printer_); }

            // The default queue name is looked up only when DrivePrintYn allows it; otherwise it
            // stays empty.
            if (GMod.DrivePrintYn())
            {
                sDefaultPrintQueue = (new LocalPrintServer()).DefaultPrintQueue.FullName;
            }
            // A saved printer name takes priority. If the chosen name is not in the list, nothing
            // is selected, which is why the save paths check SelectedItem for null.
            if (Settings.Default.Printer_ETax == "")
            {
                this.cmbPrint_Setting.SelectedItem = sDefaultPrintQueue;
            }
            else
            {
                this.cmbPrint_Setting.SelectedItem = Settings.Default.Printer_ETax;
            }

        }

        #region WINDOW_EVENT

        /// <summary>
        /// 창이 닫힐때
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Settings are saved on every close, whether or not an action was chosen. Last_Setting
            // saves cmbOffice and cmbTaxclassification only when they have a selection.
            Last_Setting();
            // This runs after Last_Setting, with the same per-user config that was used on load.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// 창이 키눌림 확인
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only unmodified F4, F7, F8 and F12 are handled. The key is marked handled even when
            // the current mode does not allow the action, so it does nothing rather than reaching
            // another control.
            switch (e.Key)
            {
                case Key.F4://계산서발행취소
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // F4 acts only in CANCEL mode.
                        if (m_PublishMode == SaleTaxManageUC.PublishMode.CANCEL) ControlsUtil.PerformClick(this.btnRecDel);
                        e.Handled = true;
                    }
                    break;

                case Key.F7://종이인쇄
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // F7 acts in PUBLISH and CANCEL modes, the two modes where the paper print
                        // button can be shown.
                        if (m_PublishMode == SaleTaxManageUC.PublishMode.PUBLISH || m_PublishMode == SaleTaxManageUC.PublishMode.CANCEL)
                            ControlsUtil.PerformClick(this.btnPaperPrint);
                        e.Handled = true;
                    }
                    break;

                case Key.F8://국세청전송
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        if (m_PublishMode == SaleTaxManageUC.PublishMode.PUBLISH || m_PublishMode == SaleTaxManageUC.PublishMode.CANCEL)
                            ControlsUtil.PerformClick(this.btnNtsPrint);
                        e.Handled = true;
                    }
                    break;
                    
                case Key.F12:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // F12 acts only in PUBLISH mode.
                        if (m_PublishMode == SaleTaxManageUC.PublishMode.PUBLISH)
                            ControlsUtil.PerformClick(this.btnIgnorePrint);
                        e.Handled = true;
                    }
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// 창이 랜더링 된후
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Without input rights on the sale tax screen, the dialog closes right after it
            // appears. M_iResult stays 0, and Window_Closing still saves the settings.
            if (!GVar.Auth.CheckAuth("SaleTaxManageUC", AuthorityType.INPUT, false, true, true))
            {
                this.Close(); return;
            }
        }

        /// <summary>
        /// 마지막 셋팅 저장
        /// </summary>
        private void Last_Setting()
        {
            //용지
            GVar.ConfigPC.SetValue("세금계산서인쇄_용지선택", this.cmbPaperStyle.SelectedIndex.ToString());

            //프린트
            if (this.cmbPrint_Setting.SelectedItem != null)
            {
                // The printer is also saved whenever the user changes the selection. Saving it
                // again here covers the first selection, which the selection handler skips.
                Settings.Default.Printer_ETax = this.cmbPrint_Setting.SelectedItem.ToString();
                Settings.Default.Save();
            }

            //사업장
            if (this.cmbOffice.SelectedValue != null)
                GVar.ConfigPC.SetValue("세금계산서인쇄_사업장설정", this.cmbOffice.SelectedValue.ToString());

            //상품명 폰드
            GVar.ConfigPC.SetValue("세금계산서인쇄_상품명폰트", this.cmbFontSize.Text.ToString());

            // 도장종류
            this.m_help.SaveSettingComboBoxIndex(this.cmbSealKind, "세금계산서인쇄_도장종류", GVar.ConfigPC);

            //위아래
            GVar.ConfigPC.SetValue("세금계산서인쇄_한면만인쇄", this.cmbUpDown.SelectedIndex.ToString());

            //이메일 양식 선택
            GVar.ConfigPC.SetValue("세금계산서인쇄_이메일양식선택", this.cmbForm_email.SelectedIndex.ToString());

            //2022-12-30, 국세청신고될대체상품명 사용체크 여부
            if (m_bSumYN)
            {
                // The replacement names are written to the shared store, and only when the group
                // was offered (m_bSumYN) and the feature setting is true.
                if (Convert.ToBoolean(GVar.ConfigDB.GetValue("국세청신고될대체상품명사용", "True")))
                {
                    GVar.ConfigDB.SetValue("국세청신고대체상품명(과세)", txtTaxY.Text);
                    GVar.ConfigDB.SetValue("국세청신고대체상품명(면세)", txtTaxN.Text);
                }
            }

            //세무구분
            if (this.cmbTaxclassification.SelectedValue != null)
                GVar.ConfigPC.SetValue("세금계산서회계_세무구분(매출)", this.cmbTaxclassification.SelectedValue.ToString());

            // 종사업장
            if (m_bSingleCust)
            {
                // The apply flag is read back from the per-PC store, which chkSubSn_Click has
                // already updated. When it was never saved, it defaults to "True".
                if (Convert.ToBoolean(GVar.ConfigPC.GetValue("세금계산서_종사업장적용", "True")))
                {
                    GVar.ConfigPC.SetValue("세금계산서_종사업장코드", this.txtSubSn.Text);
                }
                
            }
        }

        #endregion

        #region BUTTON_EVENT

        /// <summary>
        /// 인쇄안하기
        /// </summary>
        private void btnIgnorePrint_Click(object sender, RoutedEventArgs e)
        {               
            // Each name is copied only if its box is non-empty, so an empty box leaves the field
            // as string.Empty for the caller.
            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("국세청신고될대체상품명사용", "True")))
            {
                if (txtTaxY.Text != "")
                {
                    sPname_TaxY = txtTaxY.Text;
                }
                if (txtTaxN.Text != "")
                {
                    sPname_TaxN = txtTaxN.Text;
                }
            }
            // Setting DialogResult on a window shown with ShowDialog closes it, and Window_Closing
            // then saves the settings.
            M_iResult = 1;
            DialogResult = true;
        }

        /// <summary>
        /// 발행취소 버튼
        /// </summary>
        private void btnRecDel_Click(object sender, RoutedEventArgs e)
        {
            // Code 5 asks the caller to cancel the issued invoice. This button is visible only in
            // CANCEL mode.
            M_iResult = 5;
            DialogResult = true;
        }

        /// <summary>
        /// 종이인쇄 버튼
        /// </summary>
        private void btnPaperPrint_Click(object sender, RoutedEventArgs e)
        {
            // Paper print reports 2 without copying the replacement names.
            M_iResult = 2;

            DialogResult = true;
        }

        /// <summary>
        /// 국세청 인쇄
        /// </summary>
        private void btnNtsPrint_Click(object sender, RoutedEventArgs e)
        {
            // The names are copied the same way as for skip-print, so the caller receives them
            // with code 3.
            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("국세청신고될대체상품명사용", "True")))
            {
                if (txtTaxY.Text != "")
                {
                    sPname_TaxY = txtTaxY.Text;
                }
                if (txtTaxN.Text != "")
                {
                    sPname_TaxN = txtTaxN.Text;
                }
            }
            M_iResult = 3;
            DialogResult = true;
        }

        /// <summary>
        /// 이메일 전송 버튼
        /// </summary>
        private void btnEmailPrint_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open after the message, and M_iResult is left at 4 until another
            // button overwrites it.
            M_iResult = 4;
            MessageBox.Show("현재 사용할 수 없는 기능입니다.", "확인");
        }
        #endregion

    

        #region CHECK_EVENT  
        //SMS체크
        private void chkSMS_Click(object sender, RoutedEventArgs e)
        {
            // Each checkbox handler from here on writes its state straight away, under the same
            // key and store that InitMember loaded it from.
            this.m_help.SaveSettingCheckBox(this.chkSMS, "세금계산서인쇄_SMS발송", GVar.ConfigPC);
        }
        //도장체크
        private void chkSeal_Click(object sender, RoutedEventArgs e)
        {
            // The seal kind combo follows the checkbox, using the same rule as InitMember.
            this.m_help.SaveSettingCheckBox(this.chkSeal, "세금계산서인쇄_도장인쇄여부", GVar.ConfigPC);
            if (this.chkSeal.IsChecked == true) { this.cmbSealKind.IsEnabled = true; }
            else { this.cmbSealKind.IsEnabled = false; }
        }

        //항상로그인사업장 체크
        private void chkLoginOCode_Click(object sender, RoutedEventArgs e)
        {
            // Locking selects the login office, which raises cmbOffice_SelectionChanged. If a
            // previous selection existed, that handler stores the office as this PC's choice.
            this.m_help.SaveSettingCheckBox(this.chkLoginOCode, "세금계산서인쇄_항상로그인사업장", null);
            if (chkLoginOCode.IsChecked == true)
            {
                this.cmbOffice.SelectedValue = GVar.LoginUser.OfficeCode;
                this.cmbOffice.IsEnabled = false;
            }
            else
            {
                this.cmbOffice.IsEnabled = true;
            }
        }

        //전자세금계산서 면세 기본양식 사용
        private void chkFreeTaxForm_Click(object sender, RoutedEventArgs e)
        {
            GVar.ConfigPC.SetValue("세금계산서인쇄_면세양식", this.chkFreeTaxForm.IsChecked.ToString());
            this.m_help.SaveSettingCheckBox(this.chkFreeTaxForm, "세금계산서인쇄_면세양식", GVar.ConfigPC);
        }

        //미리보기 생략
        private void chkSkipPreview_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkSkipPreview, "세금계산서인쇄_미리보기생략", GVar.ConfigPC);
        }

        //일련번호 인쇄
        private void chkPrnSerial_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkPrnSerial, "세금계산서인쇄_일련번호인쇄", GVar.ConfigPC);
        }

        //책번호 인쇄
        private void chkPrnBookNo_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkPrnBookNo, "세금계산서인쇄_책번호인쇄", GVar.ConfigPC);
        }


        //세금계산서 메일발송
        private void chkSelMail_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(chkSelMail, "세금계산서인쇄_메일선택", GVar.ConfigPC);
        }

        //세금계산서 영세발행체크
        private void chkZeroTaxForm_Click(object sender, RoutedEventArgs e)
        {
            // A zero-rated form flag is per PC, like most options in this window.
            this.m_help.SaveSettingCheckBox(this.chkZeroTaxForm, "세금계산서인쇄_영세발행", GVar.ConfigPC);
        }

        //공급자정보인쇄
        private void chkCPPrn_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkCPPrn, "세금계산서인쇄_공급자정보인쇄", GVar.ConfigPC);
        }
        //담당자인쇄
        private void chkDamDang_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkDamDang, "세금계산서인쇄_담당자인쇄", GVar.ConfigPC);
        }

        //공급받는자확인생략
        private void chkDamDangConfirmation_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkDamDangConfirmation, "세금계산서인쇄_공급받는자확인생략", GVar.ConfigPC);
        }

        //전화번호표시체크
        private void chk_Phone_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chk_Phone, "세금계산서인쇄_공급자", GVar.ConfigPC);
        }

        //부가세0표시체크
        private void chkTaxZero_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkTaxZero, "세금계산서인쇄_부가세0표시", GVar.ConfigPC);
        }
        
        //하단여백보정
        private void chkBottomMagin_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkBottomMagin, "세금계산서인쇄_하단여백보정", GVar.ConfigPC);
        }

        //거래명세비고출력체크
        private void chkPrintBigo_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkPrintBigo, "세금계산서인쇄_비고표기", GVar.ConfigPC);
            if (this.chkPrintBigo.IsChecked == true) { this.chkPrintETaxRemarks.IsEnabled = true; }
            else { this.chkPrintETaxRemarks.IsEnabled = false;}
        }

        //거래명세일자출력체크
        private void chkDetDateExcept_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkDetDateExcept, "세금계산서인쇄_거래일자표기안함", GVar.ConfigPC);
        }

        //계좌표기
        private void chkBigoBankbookYn_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkBigoBankbookYn, "세금계산서인쇄_계좌표기", GVar.ConfigPC);
        }

        //매출비고 사용
        private void chkUseSaleBigo_Click(object sender, RoutedEventArgs e)
        {
            if(isImmdYn) { return; }
            // The early return keeps the stored value unchanged while the box is forced off in
            // immediate mode.
            this.m_help.SaveSettingCheckBox(this.chkUseSaleBigo, "세금계산서인쇄_매출비고표기", GVar.ConfigPC);
        }
        //2014.05.13 품목명외~몇건으로 표기
        private void chkEtaxType_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkEtaxType, "세금계산서인쇄_외 몇건으로 표기", GVar.ConfigPC);
        }

        //임의일자 지정
        private void chkPrnDateCust_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingCheckBox(this.chkPrnDateCust, "세금계산서인쇄_작성일자임의지정", GVar.ConfigPC);
            // The date picker can be edited only while a custom print date is chosen.
            if (this.chkPrnDateCust.IsChecked == true) { this.dtpPrndate.IsEnabled = true; }
            else { this.dtpPrndate.IsEnabled = false; }
        }

        //임의일자 지정
        private void chkDealDateCust_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region COMBO_EVNET

        //용지선택
        private void cmbPaperStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when a combo moves from no selection to its first one, as it
            // does while InitMember loads it. So from here on, only later user changes are saved.
            if (e.RemovedItems.Count == 0) { return; }

            this.m_help.SaveSettingComboBoxIndex(this.cmbPaperStyle, "세금계산서인쇄_용지선택", GVar.ConfigPC);
        }
        //위아래인쇄
        private void cmbUpDown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            this.m_help.SaveSettingComboBoxIndex(this.cmbUpDown, "세금계산서인쇄_한면만인쇄", GVar.ConfigPC);
        }
        //도장종류
        private void cmbSealKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            this.m_help.SaveSettingComboBoxIndex(this.cmbSealKind, "세금계산서인쇄_도장종류", GVar.ConfigPC);
        }
        // 프린트
        private void cmbPrint_Setting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The printer is saved in the application Settings rather than a config store,
            // matching what SetPrint reads.
            if (e.RemovedItems.Count == 0) { return; }

            if (this.cmbPrint_Setting.SelectedItem != null)
            {
                Settings.Default.Printer_ETax = this.cmbPrint_Setting.SelectedItem.ToString();
                Settings.Default.Save();
            }
        }

        //사업장
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            // The office is saved by value, in the same way InitMember loads it.
            this.m_help.SaveSettingComboBox(this.cmbOffice, "세금계산서인쇄_사업장설정", GVar.ConfigPC);
        }

        //상품명 폰트 사이즈 선택
        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is saved here. Last_Setting stores the font size from the combo text when
            // the window closes.
            if (e.RemovedItems.Count == 0) { return; }
        }
        
        // 계좌번호 불러오기
        private void cmbBBookNo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Any non-empty text, whether typed or picked, is moved to the front of the recent
            // list. The combo items are not reloaded here, so the new order appears the next time
            // LoadRecentBookno runs.
            if (string.IsNullOrEmpty(this.cmbBBookNo.Text)) return;
            InsertRecentBookno(this.cmbBBookNo.Text);
        }
        /// <summary>
        /// Returns the 0-based index of the first of slots 1 to 11 that is empty or holds the text,
        /// or 11 when none does. For example, with A, B and C stored, "B" gives 1, which is key
        /// suffix 2.
        /// </summary>
        private int FindBooknoSlot(string _sValue)
        {
            int i = 0;
            while (i <= 10)
            {
                string sValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + (i + 1).ToString(), "");
                if (sValue == "" || sValue == _sValue) break;
                i++;
            }
            return i;
        }
        /// <summary>
        /// Moves a text to the front of the per-office recent list (slots 1 to 11). Earlier entries
        /// are pushed down one slot, and an entry pushed past slot 11 is dropped.
        /// </summary>
        private void InsertRecentBookno(string _sValue)
        {
            // Text that is already in slot 1 needs no change.
            if (_sValue == GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_1", "")) return;

            int iOldRowNum = 1;
            int iEmpty = 0;
            string sValue = string.Empty;
            string sOldValue = string.Empty;
            
            // The first pass records the 1-based slot of an existing copy in iEmpty, or leaves it
            // at 0 when there is none. It scans up to the first empty slot.
            sValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + iOldRowNum.ToString(), "");
            while (sValue != "")
            {
                if (sValue == _sValue) { iEmpty = iOldRowNum; break; }
                iOldRowNum++;
                sValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + iOldRowNum.ToString(), "");
            }
            
            iOldRowNum = 1;
            sOldValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_1", "");
            // The second pass copies each slot's old value into the next slot. For example,
            // inserting C into A, B, C writes A to slot 2 and B to slot 3, stops at iEmpty 3, and
            // gives C, A, B. Inserting D shifts all three entries and gives D, A, B, C.
            while (true)
            {
                iOldRowNum++;
                sValue = sOldValue;
                if (sValue == "") break;
                sOldValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + iOldRowNum.ToString(), "");
                GVar.ConfigPC.SetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + iOldRowNum.ToString(), sValue);
                // Stopping at iEmpty overwrites the old copy, so the text is moved rather than
                // duplicated. Stopping at 11 loses the value that was in slot 11.
                if (iOldRowNum == iEmpty) { break; }
                else if (iOldRowNum == 11) { break; }
            }
            // The new text is written last, once slot 1 has already been copied down.
            GVar.ConfigPC.SetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_1", _sValue);
        }
        private void LoadRecentBookno()
        {
            int i;
            string savedList = string.Empty;
            string sql = string.Empty;
            // Items are rebuilt from scratch, so this can be called again after the bank option
            // changes.
            this.cmbBBookNo.Items.Clear();
            
            for (i = 0; ; ++i)
            {
                // Slots are read from 1 upward, stopping at the first empty one or after slot 11
                // (i = 10).
                var sValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + (i + 1).ToString(), "");
                if (sValue == "")
                {
                    break;
                }
                // Saved entries are flagged false, which marks them as deletable by
                // btnDelBankBook_Click.
                this.cmbBBookNo.Items.Add(new BankItem()
                {
                    name = sValue,
                    bankbookYn = false
                });
                // Each saved text becomes an SQL string literal, with backslashes doubled and
                // single quotes doubled. For example, A'1 becomes 'A''1' ,
                savedList = savedList + "'" + sValue.Replace("\\", "\\\\").Replace("'", "''") + "' ,";
                if (i >= 10)
                {
                    break;
                }
            }
            
            // Bank accounts are added only when the stored option text is exactly "True".
            if (GVar.ConfigPC.GetValue("은행계좌번호불러오기", false.ToString()) == true.ToString())
            {
                if (savedList.Length > 0)
                {
                    // Drops the final comma. For example, "'A' ,'B' ," becomes "'A' ,'B' ".
                    savedList = savedList.Substring(0, savedList.Length - 1);
                }
                sql = " SELECT concat(b.bankalias,' ',a.name, ' ', a.acntnumber) AS name FROM bankbook as a  ";
                sql += " INNER JOIN bank as b on a.bankcode = b.code  ";
                // Accounts are limited to the login office, the same office whose slots were read
                // above.
                sql = sql + " WHERE a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
                sql += " AND a.hidden = 0";
                
                if (savedList.Length > 0)
                {
                    // The query builds the same alias, name and number text that is shown in the
                    // combo, so accounts already saved are not listed twice.
                    sql = sql + " AND concat(b.bankalias,' ',a.name, ' ', a.acntnumber) NOT IN ( " + savedList + ")";
                }
                
                sql += " ORDER BY a.nidx ";
                DataTable dataTable = GVar.Db.GetDataTable(sql, true, false);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        // Rows from the bank table are flagged true and come after the saved
                        // entries.
                        this.cmbBBookNo.Items.Add(new BankItem()
                        {
                            name = dataTable.Rows[j]["name"].ToString(),
                            bankbookYn = true
                        });
                    }
                }
            }
            
            // The first entry becomes the selection, which is the most recently used saved text
            // when one exists.
            this.cmbBBookNo.SelectedIndex = 0;
        }
        private void btnDelBankBook_Click(object sender, RoutedEventArgs e)
        {
            // Saved entries are loaded first; their config slot is found by the entry text.
            // Bank-loaded items come after them and are rejected below.
            int selectedIndex = this.cmbBBookNo.SelectedIndex;
            if (selectedIndex == -1) { return; }

            var bank = this.cmbBBookNo.Items[selectedIndex] as BankItem;
            if (bank == null || bank.bankbookYn) 
            { 
                MsgBox.ShowInformation("은행계좌정보에서 불러온 계좌는 삭제할 수 없습니다.", "확인"); 
                return; 
            }

            // The item is removed from the combo first. Its config slot is then found again by its
            // text.
            this.cmbBBookNo.Items.RemoveAt(selectedIndex);

            // 삭제한 ROW 이후의 번호를 하나씩 위로 끌어올림
            for (int i = FindBooknoSlot(bank.name); ; i++)
            {
                // Each later slot moves up by one. For example, deleting B from A, B, C gives i =
                // 1, copies C into slot 2, then finds slot 4 empty and deletes slot 3, leaving A,
                // C.
                var sValue = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + (i + 1 + 1).ToString(), "");
                if (sValue == "")
                {
                    GVar.ConfigPC.DeleteKey("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + (i + 1).ToString());
                    break;
                }
                else
                {
                    GVar.ConfigPC.SetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_" + (i + 1).ToString(), sValue);
                }

                // The loop stops at i = 10, which matches the 11-slot limit used elsewhere.
                if (i >= 10) { break; }
            }

            MessageBox.Show("계좌를 삭제하였습니다.", "확인");
            this.cmbBBookNo.SelectedIndex = 0; 
        }

        #endregion

        #region RADIO_EVENT
        //영수청구 설정
        private void rdoBillType_Charge_Click(object sender, RoutedEventArgs e)
        {
            // Both bill type buttons save the whole array, so the stored value reflects whichever
            // button is now checked.
            this.m_help.SaveSettingRadioButton(this.rDoBillType, "세금계산서인쇄_청구/영수rdo", GVar.ConfigPC);
        }

        private void rdoBillType_Receipt_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rDoBillType, "세금계산서인쇄_청구/영수rdo", GVar.ConfigPC);
        }

        //작성년월일 설정
        private void rdoPrnDate_Empty_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rdoPrnDate, "세금계산서인쇄_작성일자rdo", GVar.ConfigPC);
            // With the empty print date, the panel dkp_6 is disabled. The other two choices enable
            // it again.
            dkp_6.IsEnabled = false;
        }

        private void rdoPrnDate_Visible_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rdoPrnDate, "세금계산서인쇄_작성일자rdo", GVar.ConfigPC);
            dkp_6.IsEnabled = true;
        }
        private void rdoPrnDate_Ym_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rdoPrnDate, "세금계산서인쇄_작성일자rdo", GVar.ConfigPC);
            dkp_6.IsEnabled = true;
        }

        //거래일자 설정
        private void rdoDealDate_Empty_Click(object sender, RoutedEventArgs e)
        {
            // The deal-date buttons only save their state and change no other control.
            this.m_help.SaveSettingRadioButton(this.rdoDealDate, "세금계산서인쇄_거래일자rdo", GVar.ConfigPC);
        }

        private void rdoDealDate_Visible_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rdoDealDate, "세금계산서인쇄_거래일자rdo", GVar.ConfigPC);
            
        }
        private void rdoDealDate_Ym_Click(object sender, RoutedEventArgs e)
        {
            this.m_help.SaveSettingRadioButton(this.rdoDealDate, "세금계산서인쇄_거래일자rdo", GVar.ConfigPC);

        }
        #endregion

        #region LINK

        /// <summary>
        /// 도장 저장
        /// </summary>
        private void btnSeal_Click(object sender, RoutedEventArgs e)
        {
            // The popup decides whether the seal is replaced or deleted, and this window then
            // updates the image and the saved path to match.
            SealSavePopUpWindow newWin = new SealSavePopUpWindow(1);
            newWin.Owner = this;
            newWin.ShowDialog();

            // Cancelling the popup leaves both the image and the saved path unchanged.
            if (newWin.DialogResult == false)
            {
                return;
            }
            else
            {
                // Deleting clears the image and the saved "세금계산서인쇄_도장" path.
                if (newWin.m_DelYn)
                {
                    GVar.ConfigPC.SetValue("세금계산서인쇄_도장", String.Empty);
                    TableBase.BlobToImage(null, imgSeal);
                    imgSeal.Source = null;
                    btnSeal.Tag = String.Empty;
                }
                else
                {
                    // If the file dialog is cancelled, the image is kept and its current path is
                    // written back unchanged.
                    Image_Serch(imgSeal);
                    GVar.ConfigPC.SetValue("세금계산서인쇄_도장", Image_Save_Check(this.imgSeal));
                }

            }
        }

        private void btnSeal_View_Click(object sender, RoutedEventArgs e)
        {
            // Opens the seal file with its associated program, using the image's source text as
            // the path.
            if (this.imgSeal.Source == null) { return; }
            Image_expand(this.imgSeal.Source.ToString());
        }
        /// <summary>
        /// 이미지 갱신
        /// </summary>
        private void Image_Fresh(Image _img, string _data)
        {
            // An empty path leaves the image blank. A non-empty path must be absolute, or new Uri
            // throws UriFormatException.
            if (_data == string.Empty) { return; }

            Uri imgUri = new Uri(_data);
            // A saved path whose file no longer exists is ignored, so the image stays empty.
            if (!File.Exists(imgUri.LocalPath.ToString())) { return; }
            BitmapImage imgSource = new BitmapImage(imgUri);
            _img.Source = imgSource;
        }

        /// <summary>
        /// 이미지 경로확인
        /// </summary>
        private string Image_Save_Check(Image _img)
        {
            // Returns the source's text, which is what Image_Fresh later parses back with new Uri,
            // or an empty string when there is no image.
            return _img.Source == null ? String.Empty : _img.Source.ToString();
        }

        // 이미지 불러오기
        private void Image_Serch(Image _img)
        {
            Microsoft.Win32.OpenFileDialog dlgOpenFolder = new Microsoft.Win32.OpenFileDialog();
            dlgOpenFolder.FileName = "Images";
            dlgOpenFolder.DefaultExt = ".jpg";
            dlgOpenFolder.Filter = "Pictures (*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*png;*bmp";

            Nullable<bool> result = dlgOpenFolder.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                string path = dlgOpenFolder.FileName;

                string destinationFile ="";
                long blockSize = 16 * 1024;
                // A null result means the file could not be read, and the text returned through
                // the out parameter is shown instead.
                if (FileDir.ReadFileAllBytes(path, out destinationFile, blockSize) == null)
                {
                    MessageBox.Show(destinationFile);
                    return;
                }

                BitmapImage bmi = new BitmapImage();
                bmi.BeginInit();
                bmi.UriSource = new Uri(path);
                bmi.EndInit();
                // Freezing makes the bitmap read-only once it has loaded.
                bmi.Freeze();
                _img.Source = bmi;
            }

        }

        // 이미지 보기
        private void Image_expand(string path)
        {
            string execute = @"" + path + @"";
            // Shell execute opens the path with whichever program the system associates with it.
            Process.Start(new ProcessStartInfo(execute) { UseShellExecute = true });
        }

        #endregion

        private void chkCard_Click(object sender, RoutedEventArgs e)
        {
            // The card and cash options exclude each other. While either one is checked, the
            // tax-service button is disabled; unchecking the clicked box enables the button again.
            if (this.chkCard.IsChecked == true)
            {
                this.chkCash.IsChecked = false;
                this.btnNtsPrint.IsEnabled = false;
            }
            else
            {
                this.btnNtsPrint.IsEnabled = true;
            }
        }

        private void chkCash_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkCash.IsChecked == true)
            {
                this.chkCard.IsChecked = false;
                this.btnNtsPrint.IsEnabled = false;
            }
            else
            {
                this.btnNtsPrint.IsEnabled = true;
            }
        }

        private void btnPaperSample_Click(object sender, RoutedEventArgs e)
        {
            // Opens a web page in the default browser through shell execute.
            Process.Start(new ProcessStartInfo("http://paper-shop.example/html/buypaper.php?category_code=07") { UseShellExecute = true });
        }

        private void btnMargin_Click(object sender, RoutedEventArgs e)
        {
            // The margin window is owned by this dialog's owner. Only a confirmed result stores
            // the top and left margin texts as typed.
            SaleTaxMarginWindow win = new SaleTaxMarginWindow("SaleTaxPrintWindow");
            win.Owner = this.Owner;
            if (win.ShowDialog() == true)
            {
                GVar.ConfigPC.SetValue("세금계산서인쇄_위쪽여백", win.txtUpMargin.Text);
                GVar.ConfigPC.SetValue("세금계산서인쇄_왼쪽여백", win.txtLeftMargin.Text);
                FloatMsg.Show("여백이 설정 되었습니다!", this, false, 1000);
            }
        }

        private void dtpPrndate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (this.dtpPrndate.EditValue == null) { return; }

            // The date is stored as EditValue.ToString(), and Window_Loaded reads it back with
            // Convert.ToDateTime, so both use the current culture's date format.
            GVar.ConfigPC.SetValue("세금계산서인쇄_작성일자", this.dtpPrndate.EditValue.ToString());
        }

        private void dtpDealdate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
        }

        // 234770 기재사항변경 신규등록
        private void chkInsMinusSale_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkInsMinusSale, "세금계산서인쇄_기재사항정정매출등록", GVar.ConfigPC);
        }

        /// <summary>
        /// 폐업자 유무 체크 여부
        /// </summary>
        private void chkCheckCrnYn_Click(object sender, RoutedEventArgs e)
        {
            // This option is saved in the shared store, as it was loaded, so it is not a per-PC
            // setting.
            m_help.SaveSettingCheckBox(chkCheckCrnYn, "전자세금계산서_폐업자유무확인", GVar.ConfigDB);
        }

        /// <summary>
        /// 폐업 및 유령업체 체크 여부 사용 여부
        /// </summary>
        private void btnCheckCrnYn_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("해당기능은 전자세금계산서 발행시\n\n공급자/공급받는자 사업장 상태를\n\n국세청홈텍스에 실시간 체크 후 [폐업사업장]\n\n또는 [잘못된 사업장번호] 인 경우\n\n전자세금계산서 발행을 제외하는 기능입니다.\n\n주민등록번호를 통한 사업장 폐업 확인은 불가합니다.\n\n※ 해당기능은 공통 설정 입니다.", "확인");
        }

        private void btnBigoBankbookYn_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("전표비고출력 설정과 같이 체크 시 적용되고,\n\n환경설정 하단에 입력한 계좌번호를 인쇄합니다.", "확인");
        }

        /// <summary>
        /// 2015.04.24 전자세급계산서 비고노출여부
        /// </summary>
        private void chkPrintETaxRemarks_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkPrintETaxRemarks, "세금계산서인쇄_전자비고표기", GVar.ConfigPC);
        }

        #region 집계발행상품한건수량_단가표기
        
        private void chkShowSingleProdInfo_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkShowSingleProdInfo, "집계발행상품한건수량_단가표기", GVar.ConfigPC);
        }

        #endregion

        private void chkZipcode_Click(object sender, RoutedEventArgs e)
        {
            m_help.SaveSettingCheckBox(this.chkZipcode, "세금계산서_우편번호생략", GVar.ConfigPC);
        }

        /// <summary>
        /// 전자세금계산서지원 2015.05.26 공급받는자상호 약칭전송
        /// </summary>
        private void chkPrintETaxCompAliasYn_Click(object sender, RoutedEventArgs e)
        {
            // The alias option is also saved in the shared store.
            m_help.SaveSettingCheckBox(this.chkPrintETaxCompAliasYn, "세금계산서인쇄_공급받는자약칭전송", GVar.ConfigDB);
        }

        /// <summary>
        /// 전자세금계산서 이메일 양식 부분 선택 로직
        /// </summary>
        private void cmbForm_email_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            // The e-mail form is saved by index, as InitMember loads it.
            this.m_help.SaveSettingComboBoxIndex(this.cmbForm_email, "세금계산서인쇄_이메일양식선택", GVar.ConfigPC);
        }
    
        /// <summary>
        /// 세무구분
        /// </summary>
        private void cmbTaxclassification_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            // The tax classification is saved by value from the code_dictionary rows.
            this.m_help.SaveSettingComboBox(this.cmbTaxclassification, "세금계산서회계_세무구분(매출)", GVar.ConfigPC);
        }

        /// <summary>
        /// 세무구분값 가져옴
        /// </summary>
        private static FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            // Loads code_dictionary rows in category 30 with code below 20, ordered by code, for
            // the tax classification combo.
            return new FillComboBoxUtil.FillComboBoxData
            {
                TableName = "code_dictionary",
                ValueField = "code",
                DisplayField = "name",
                SqlWhere = "cate_code = 30 AND (code = 0 OR code < 20)",
                SqlOrderBy = "code",
            };
        }

        /// <summary>
        /// 은행계좌번호 도움말 버튼
        /// </summary>
        private void btnSetBankbookHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("계좌번호 선택시 로그인된 소속 사업장의 \r\n은행 계좌번호를 불러오는 기능입니다. ", "확인");
        }

        private void chkSetBankbook_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#21706");
        }

        /// <summary>
        /// 계좌번호 불러오기
        /// </summary>
        private void chkSetBankbook_Click(object sender, RoutedEventArgs e)
        {
            // The list is reloaded at once, so bank accounts appear or disappear as soon as the
            // option changes.
            m_help.SaveSettingCheckBox(this.chkSetBankbook, "은행계좌번호불러오기", GVar.ConfigPC);
            LoadRecentBookno();
        }

        /// <summary>
        /// 종사업장
        /// </summary>
        private void btnSubSn_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("※ 세금계산서 발행 시 종사업장 코드 적용 안내 \r\n\r\n* 거래처 1건 선택 시 \r\n인쇄 설정에서 '종사업장' 항목 체크 여부에 따라 다르게 반영됩니다.\r\n\r\n- 체크 시 : 환경설정에 등록된 종사업장 번호 적용 \r\n- 체크 해제 시 : 거래처 정보에 등록된 종사업장 번호 적용\r\n\r\n* 여러 거래처 동시 선택 시 \r\n환경설정에 등록된 종사업장 코드는 적용되지 않습니다.", "확인");
        }

        /// <summary>
        /// 종사업장
        /// </summary>
        private void chkSubSn_Click(object sender, RoutedEventArgs e)
        {
            // The code box follows the checkbox. The checkbox itself can be clicked only when
            // m_bSingleCust enabled it.
            this.m_help.SaveSettingCheckBox(this.chkSubSn, "세금계산서_종사업장적용", GVar.ConfigPC);

            // 컨트롤잠금
            if (this.chkSubSn.IsChecked == true) { this.txtSubSn.IsEnabled = true; }
            else { this.txtSubSn.IsEnabled = false; }
        }

        #region 설정잠금
        
        private void chkSetLock_Click(object sender, RoutedEventArgs e)
        {
            // The lock is stored in the per-user config, not the per-PC store, and it switches the
            // same six groups that Window_Loaded disables.
            this.m_cfgForm.SetValue("세금계산서인쇄_설정잠금", this.chkSetLock.IsChecked.ToString());
            if (this.chkSetLock.IsChecked == true)
            {
                this.gbPrinter.IsEnabled = false;
                this.gbPubSetting.IsEnabled = false;
                this.dpPrnDate.IsEnabled = false;
                this.gbDealDate.IsEnabled = false;
                this.gbAccount.IsEnabled = false;
                this.gbTaxYN.IsEnabled = false;
            }
            else
            {
                this.gbPrinter.IsEnabled = true;
                this.gbPubSetting.IsEnabled = true;
                this.dpPrnDate.IsEnabled = true;
                this.gbDealDate.IsEnabled = true;
                this.gbAccount.IsEnabled = true;
                this.gbTaxYN.IsEnabled = true;
            }
            
        }

        #endregion

        /// <summary>
        /// 계좌번호 콤보 항목
        /// </summary>
        public class BankItem
        {
            /// <summary>
            /// Text shown in the combo. For saved entries it is also the value searched for when
            /// the entry is deleted.
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// True for accounts read from the bank table. Those entries cannot be deleted, and
            /// they are never written to the recent slots by deletion.
            /// </summary>
            public bool bankbookYn { get; set; }

            /// <summary>
            /// The combo shows this text and uses it for its Text, which cmbBBookNo_LostFocus
            /// saves.
            /// </summary>
            public override string ToString()
            {
                return name;
            }
        }
    }
}
