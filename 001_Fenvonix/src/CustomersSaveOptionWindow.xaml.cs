/*
 * Lets a user edit two customer-management settings: the VAT type, chosen by four radio buttons
 * and kept in the shared CustomersManageUC user config, and whether the integrated search ignores
 * spaces, kept through a helper built on the passed-in form config. Window_Loaded runs the common
 * load step and then fills the controls. Save, by button or F2, writes only when IsChanged finds a
 * difference, then sets DialogResult. Otherwise, closing asks for confirmation while unsaved
 * changes remain.
 */
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq.Expressions;
using ZalneVia.DB;

namespace Fenvonix
{
    /// <summary>
    /// CustomersSaveOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomersSaveOptionWindow : Window
    {
        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;
        // The VAT default is read by the customer save windows from the one key CustomersManageUC shares for both modes.
        IConfigManager m_cfgVat = GMod.GetUserConfig("CustomersManageUC", 1);
        RadioButton[] m_VatRadioArr;

        public CustomersSaveOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;

            // IsChanged compares the checked button's Tag with the stored VAT string, so each
            // button's Tag must match a value that can be stored, such as the default "1".
            m_VatRadioArr = new RadioButton[] { radioVat1, radioVat2, radioVat3, radioVat4 };

            Title += "(직원별설정)";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before InitControls, so the
            // controls are never loaded and the checkbox Tag stays null.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }
            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // True DialogResult means a save just happened, and a null Tag means nothing was
            // loaded, where the (bool) cast in IsChanged would throw; both cases close without
            // prompting.
            if (DialogResult != true
                && chkCheckSpace.Tag != null
                && IsChanged()
                && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
            else
            {
                GMod.WindowClosingCommon(this, m_cfgForm);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only F2 with no modifier keys triggers Save; Ctrl+F2 or Shift+F2 passes through.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            if (!SaveSettings())
            {
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            // Setting DialogResult closes the window, and Window_Closing sees true and skips the
            // unsaved-changes prompt.
            DialogResult = true;
        }

        private bool InitControls()
        {
            LoadSettings();
            return true;
        }

        #region [Loading(User Settings)]

        private void LoadSettings()
        {
            m_helper.LoadSettingRadioButton(m_VatRadioArr, "거래처관리설정_VAT구분", "1", m_cfgVat);
            m_helper.LoadSettingCheckBox(chkCheckSpace, "거래처관리_검색시공백무시", false);
        }

        #endregion

        #region [Saving]

        private bool IsChanged()
        {
            // Using the same default "1" as LoadSettings keeps an unset key from counting as
            // changed while the button tagged "1" is checked.
            if (m_cfgVat.GetValue("거래처관리설정_VAT구분", "1") != ControlsUtil.GetCheckedRadioButtonTag(m_VatRadioArr))
            {
                return true;
            }
            // Tag holds the loaded value; IsChecked is bool?, so a null (indeterminate) state also
            // counts as a change.
            if ((bool)this.chkCheckSpace.Tag != this.chkCheckSpace.IsChecked)
            {
                return true;
            }
            return false;
        }

        private bool IsValid()
        {
            // Nothing is checked here, so SaveSettings always goes on to save.
            return true;
        }

        private bool SaveSettings()
        {
            if (!IsValid())
            {
                return false;
            }

            // The VAT value goes to the shared m_cfgVat store, while the checkbox goes to the form
            // config the helper was built with.
            m_helper.SaveSettingRadioButton(m_VatRadioArr, "거래처관리설정_VAT구분", m_cfgVat);
            m_helper.SaveSettingCheckBox(chkCheckSpace, "거래처관리_검색시공백무시");

            return true;
        }

        #endregion

        private void bntCheckSpace_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("거래처관리 화면 통합검색 시 \r\n공백을 무시하고 조회할 수 있는 기능입니다.", "확인");
        }

        private void chkCheckSpace_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#22552");
        }
    }
}
