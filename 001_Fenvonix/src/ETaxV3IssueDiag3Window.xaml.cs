/*
 * Lets the user choose a reason for modifying a tax invoice and returns that choice through
 * m_sOptionCode with DialogResult true. The caller sets m_sOldTaxType and m_sNewTaxType before
 * showing the window; "0" is tax-exempt, and "1" and "2" are the taxable and zero-rated kinds. The
 * first reason blocks any change between "0" and the other two types. The sixth option only shows
 * a message and returns without a result.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using MjWpfForms;
using System;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// 수정사유 선택
    /// </summary>
    public partial class ETaxV3IssueDiag3Window : Window
    {
        ZalneVia.IConfigManager m_cfgForm = null;

        /// <summary>
        /// The output code: the Tag of the chosen radio button, read by the caller after a true
        /// DialogResult.
        /// </summary>
        public string m_sOptionCode { get; set; }
        public string m_sOldTaxType { get; set; }
        public string m_sNewTaxType { get; set; }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        public ETaxV3IssueDiag3Window()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

        }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                Title = Title + "_Test Server";
            }
        }

        // Window_Closing
        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        #region 컨트롤 이벤트
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (rdo1.IsChecked == true)
            {
                // Applies only to the first reason. If the old and new types differ, a change from
                // "0" to anything else is refused, and so is a change from "1" or "2" to "0". For
                // example, old "1" with new "2" passes both checks.
                if (m_sOldTaxType != m_sNewTaxType)   // 과세구분 변경
                {
                    //면세 -> 과세, 영세율 변경
                    if (m_sOldTaxType == @"0" && m_sNewTaxType != @"0")
                    {
                        System.Windows.MessageBox.Show("세금계산서 구분(면세, 과세)를 변경하여 수정계산서를 발행 할 수 없습니다.\n\n변경시 국세청에 접수되지 않으며 [ERR011]오류를 반송합니다.\n\n단, 세금계산서와 영세율 계산서 간에는 변경이 가능합니다.", "확인");
                        return;
                    }

                    //과세, 영세율 -> 면세 변경
                    if (m_sOldTaxType == @"1" || m_sOldTaxType == @"2")
                    {
                        if (m_sNewTaxType == @"0")
                        {
                            System.Windows.MessageBox.Show("세금계산서 구분(면세, 과세)를 변경하여 수정계산서를 발행 할 수 없습니다.\n\n변경시 국세청에 접수되지 않으며 [ERR011]오류를 반송합니다.\n\n단, 세금계산서와 영세율 계산서 간에는 변경이 가능합니다.", "확인");
                            return;
                        }
                    }


                }
                // The reason code is the Tag text of the checked radio button, so the codes are
                // defined in the XAML.
                m_sOptionCode = rdo1.Tag.ToString();
            }
            else if (rdo2.IsChecked == true)
            {
                m_sOptionCode = rdo2.Tag.ToString();
            }
            else if (rdo3.IsChecked == true)
            {
                m_sOptionCode = rdo3.Tag.ToString();
            }
            else if (rdo4.IsChecked == true)
            {
                m_sOptionCode = rdo4.Tag.ToString();
            }
            else if (rdo5.IsChecked == true)
            {
                m_sOptionCode = rdo5.Tag.ToString();
            }
            else if (rdo6.IsChecked == true) // 내국신용장 사후개설
            {
                System.Windows.MessageBox.Show("[내국신용장 사후개설]은 추후 지원예정입니다.", "확인");
                return;
            }

            // If no radio button is checked, m_sOptionCode keeps its previous value, which is null
            // on a new window, so the user is asked to choose.
            if (m_sOptionCode == string.Empty || m_sOptionCode == null)
            {
                System.Windows.MessageBox.Show("수정사유를 선택해주십시요.", "수정사유 선택");
                return;
            }

            this.DialogResult = true;
        }

        #endregion
    }
}
