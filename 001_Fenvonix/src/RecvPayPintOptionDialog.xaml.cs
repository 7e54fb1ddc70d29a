/*
 * Holds the slip print options (paper form, printer, margins, seal image, tax type and remark
 * flag) in a per-user config store and edits them in a dialog. The constructor opens a config
 * store whose name includes the business mode. On load the dialog fills the combo boxes and then
 * restores the saved values. On close it writes every control back under the same keys. GetOptions
 * reads those stored keys rather than the controls, using the same defaults as LoadSettings. The
 * seal is kept only as an image URI string, which is restored on open and stored again on close.
 */
namespace Fenvonix
{
    using Fenvonix.BaseClasses;
    using Fenvonix.Modules;
    using DbObject;
    using Microsoft.Win32;
    using ZalneVia;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public partial class RecvPayPintOptionDialog : Window
    {
        /// <summary>
        /// Used only to build the config store name, so each mode keeps its own saved options.
        /// </summary>
        private BizMode m_bizMode;
        private IConfigManager m_cfgForm;
        private OptionWindowHelper m_helper;

        public RecvPayPintOptionDialog(BizMode _bizMode)
        {
            InitializeComponent();

            this.m_bizMode = _bizMode;
            // The store name is the class name, an underscore and the mode's string form, so two
            // modes never share settings.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name + string.Format("_{0}", this.m_bizMode), 1);
            this.m_helper = new OptionWindowHelper(this.m_cfgForm);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load routine reports failure, the window is asked to close.
            if (GMod.WindowLoadedCommon(this, this.m_cfgForm) == false)
            {
                this.Close();
            }

            // The combo items must exist before LoadSettings assigns selections, or the restored
            // values would match nothing.
            InitControls();

            LoadSettings();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, this.m_cfgForm);

            // Runs on every close, cancel included, so edits are kept whether or not Print was
            // pressed.
            SaveSettings();
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F7 with no modifier key acts exactly like clicking Print.
            if (e.Key == System.Windows.Input.Key.F7 && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
            {
                ControlsUtil.PerformClick(this.btnPrint);
                e.Handled = true;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            // Window_Closing still fires, so the options are saved first.
            this.DialogResult = true;
        }

        private void btnAddSeal_Click(object sender, RoutedEventArgs e)
        {
            SealSavePopUpWindow window = new SealSavePopUpWindow(0);
            window.Owner = this;
            window.ShowDialog();

            OpenFileDialog dlg;
            // Only an explicit false from the popup stops here; a true or null result both go on
            // to the file picker.
            if (window.DialogResult != false)
            {
                // When the popup's delete flag is set, the current seal is cleared first.
                // Cancelling the file picker afterwards leaves no seal.
                if (window.m_DelYn != false)
                {
                    TableBase.BlobToImage(null, this.imgSeal);
                    this.imgSeal.Source = null;
                }
                dlg = new OpenFileDialog();
                dlg.FileName = "Images";
                dlg.DefaultExt = ".gif";
                dlg.Filter = "Pictures (*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*png;*bmp";
                if (dlg.ShowDialog() == true)
                {
                    string filepath = dlg.FileName;
                    string mgsStr;
                    // 이미지 파일 용량이 16KB 이하인 파일만 등록이 가능하도록 함.
                    long maxLength = 1024 * 16;
                    // The limit is 16 × 1024 = 16384 bytes. A null result means the read failed or
                    // the file is too large, and the returned message is shown instead.
                    byte[] image = FileDir.ReadFileAllBytes(filepath, out mgsStr, maxLength);
                    if (image == null)
                    {
                        MessageBox.Show(mgsStr);
                        return;
                    }
                    System.Windows.Media.Imaging.BitmapImage bimgsrc = new System.Windows.Media.Imaging.BitmapImage();
                    bimgsrc.BeginInit();
                    // The preview is built from the file path, so this URI is what GetSealImgUri
                    // later stores.
                    bimgsrc.UriSource = new Uri(filepath);
                    bimgsrc.EndInit();
                    // Freezing makes the bitmap immutable once it has loaded from the URI.
                    bimgsrc.Freeze();
                    this.imgSeal.Source = bimgsrc;
                }
                
            }
                             
        }

        /// <summary>
        /// The paper-form and tax-type combos bind Value as display text and Key as the stored
        /// value, so saved settings hold the integer keys. The printer combo holds plain
        /// printer-name strings.
        /// </summary>
        private void InitControls()
        {
            List<KeyValuePair<int, string>> citemsPaperType = new List<KeyValuePair<int, string>>();
            citemsPaperType.Add(new KeyValuePair<int, string>(0, "『A4 반장 일반』양식지"));
            this.cmbPaperType.DisplayMemberPath = "Value";
            this.cmbPaperType.SelectedValuePath = "Key";
            this.cmbPaperType.ItemsSource = citemsPaperType.ToList();

            foreach(string printer in PrinterSettings.InstalledPrinters)
            {
                this.cmbPrinter.Items.Add(printer);
            }

            List<KeyValuePair<int, string>> ritemsVatType = new List<KeyValuePair<int, string>>();
            ritemsVatType.Add(new KeyValuePair<int, string>(0, "면세"));
            ritemsVatType.Add(new KeyValuePair<int, string>(1, "별도"));
            ritemsVatType.Add(new KeyValuePair<int, string>(2, "포함"));
            this.cmbVatType.DisplayMemberPath = "Value";
            this.cmbVatType.SelectedValuePath = "Key";
            this.cmbVatType.ItemsSource = ritemsVatType.ToList();
        }

        private void LoadSettings()
        {
            this.m_helper.LoadSettingComboBox(this.cmbPaperType, "입출금전표인쇄_인쇄양식", "0");
            // An empty saved printer falls back to the default print queue's full name, but only
            // when GMod.DrivePrintYn returns true. Otherwise it stays empty and no printer is
            // selected.
            string printer = this.m_cfgForm.GetValue("입출금전표인쇄_프린터", "");
            if (string.IsNullOrEmpty(printer))
            {
                if (GMod.DrivePrintYn())
                {
                     printer = new System.Printing.LocalPrintServer().DefaultPrintQueue.FullName;
                }             
            }
            // A name that is not among the installed printers leaves the combo with no selection.
            this.cmbPrinter.SelectedValue = printer;
            // Margins are restored as raw text, without checking that they are numbers.
            this.txtUpMargin.Text = this.m_cfgForm.GetValue("입출금전표인쇄_위쪽여백", "0");
            this.txtLeftMargin.Text = this.m_cfgForm.GetValue("입출금전표인쇄_왼쪽여백", "0");

            this.m_helper.LoadSettingCheckBox(this.chkPrintSeal, "입출금전표인쇄_도장인쇄", false);
            string uriImg = this.m_cfgForm.GetValue("입출금전표인쇄_도장", "");
            // Loading is attempted only when a seal URI was saved, so an unset seal leaves the
            // image empty.
            if(string.IsNullOrEmpty(uriImg) == false)
            {
                LoadSeal(uriImg);
            }            
            this.txtSealSize.Text = this.m_cfgForm.GetValue("입출금전표인쇄_도장사이즈", "1.8");

            this.m_helper.LoadSettingComboBox(this.cmbVatType, "입출금전표인쇄_세액종류", "0");
            this.m_helper.LoadSettingCheckBox(this.chkPrintBigo, "입출금전표인쇄_비고인쇄", false);
        }

        private void SaveSettings()
        {
            this.m_helper.SaveSettingComboBox(this.cmbPaperType, "입출금전표인쇄_인쇄양식");
            this.m_helper.SaveSettingComboBox(this.cmbPrinter, "입출금전표인쇄_프린터");
            this.m_cfgForm.SetValue("입출금전표인쇄_위쪽여백", this.txtUpMargin.Text);
            this.m_cfgForm.SetValue("입출금전표인쇄_왼쪽여백", this.txtLeftMargin.Text);

            this.m_helper.SaveSettingCheckBox(this.chkPrintSeal, "입출금전표인쇄_도장인쇄");
            this.m_cfgForm.SetValue("입출금전표인쇄_도장", GetSealImgUri());
            this.m_cfgForm.SetValue("입출금전표인쇄_도장사이즈", this.txtSealSize.Text);

            this.m_helper.SaveSettingComboBox(this.cmbVatType, "입출금전표인쇄_세액종류");
            this.m_helper.SaveSettingCheckBox(this.chkPrintBigo, "입출금전표인쇄_비고인쇄");
        }

        private void LoadSeal(string _uriString)
        {
            // Any string of 7 characters or fewer counts as no seal and clears the preview.
            if (_uriString == string.Empty || _uriString == null || _uriString.Length <= 7)
            {
                this.imgSeal.Source = null;
                return;
            }

            try
            {
                var uri = new Uri(_uriString);
                var source = new BitmapImage(uri);
                this.imgSeal.Source = source;
            }
            catch(Exception ex)
            {
                // An exception from building the Uri or the bitmap is passed to the shared
                // handler, and the previous image is kept.
                GMod.ExceptionCommon(ex);
            }
        }

        private string GetSealImgUri()
        {
            if(this.imgSeal.Source == null)
            {
                return string.Empty;
            }
            // For a bitmap created from a URI, ToString yields that URI string, which LoadSeal can
            // read back later.
            return this.imgSeal.Source.ToString();
        }

        /// <summary>
        /// Reads the values saved at close, not the live controls, so call it after the dialog has
        /// closed. Boolean options come back as "True" or "False" strings.
        /// </summary>
        public Dictionary<string, string> GetOptions()
        {
            return new Dictionary<string, string>()
                {
                    { "인쇄양식", this.m_cfgForm.GetValue("입출금전표인쇄_인쇄양식", "0")},
                    { "프린터", this.m_cfgForm.GetValue("입출금전표인쇄_프린터", "")},
                    { "왼쪽여백", this.m_cfgForm.GetValue("입출금전표인쇄_왼쪽여백", "0")},
                    { "위쪽여백", this.m_cfgForm.GetValue("입출금전표인쇄_위쪽여백", "0")},
                    { "도장인쇄", this.m_cfgForm.GetValue("입출금전표인쇄_도장인쇄", false.ToString())},
                    { "도장", this.m_cfgForm.GetValue("입출금전표인쇄_도장", "")},
                    { "도장사이즈", this.m_cfgForm.GetValue("입출금전표인쇄_도장사이즈", "1.8")},
                    { "세액종류", this.m_cfgForm.GetValue("입출금전표인쇄_세액종류", "0")},
                    { "비고인쇄", this.m_cfgForm.GetValue("입출금전표인쇄_비고인쇄", false.ToString())},
                };
        }
    }
}
