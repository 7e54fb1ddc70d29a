/*
 * Edits one of two four-slot email sets held by the parent customer window, where each slot has an
 * address control, a note text box and a checkbox, and at most one checkbox marks the base
 * address. The constructor's type picks the set: 1 means addEmail1, any other value addEmail2.
 * InitControls copies that set into the controls on load, and chkSel_Click keeps the checkboxes
 * exclusive while tracking the chosen slot. Window_Closing writes every slot back to the same set
 * and never cancels the close.
 */
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix {
    public partial class CustomersEmailAddSaveWindow : Window {

        private IConfigManager m_cfgForm = null;

        private CustomersSaveWindow parent;
        private int i_EmailType;

        /// <summary>
        /// The checkbox and email control arrays run in parallel: index i of each belongs to slot
        /// i+1, and isValidCheckBase relies on that pairing.
        /// </summary>
        private CheckBox[] m_BaseChk;
        private UserControls.EmailControl[] m_emailControls;

        /// <summary>
        /// Holds the 1-based slot of the base address, or 0 when there is none; it is stored as
        /// emailBase on close.
        /// </summary>
        private int i_CheckBase = 0 ;  //checkbox index:  1 or    2     or    3      or   4


        public CustomersEmailAddSaveWindow(CustomersSaveWindow _parent, int _type) {
            InitializeComponent();

            parent = _parent;
            i_EmailType = _type;


            m_BaseChk = new CheckBox[] { chkSel1, chkSel2, chkSel3, chkSel4 };
            m_emailControls = new UserControls.EmailControl[] { AddEmail1, AddEmail2, AddEmail3, AddEmail4 };
            i_CheckBase = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            if (!InitControls()) {
                Close();
                return;
            }
        }

        private bool InitControls() {
            // Local mode makes Tab move through each email control's own children by their tab
            // order before focus leaves that control.
            AddEmail1.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            AddEmail2.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            AddEmail3.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            AddEmail4.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);

            #region 메일정보 셋팅
            if(i_EmailType == 1) {
                AddEmail1.address = parent.addEmail1.email1;
                AddEmail2.address = parent.addEmail1.email2;
                AddEmail3.address = parent.addEmail1.email3;
                AddEmail4.address = parent.addEmail1.email4;

                // An emailBase of 0 means no base slot. A non-zero value must lie in 1..4 because
                // it indexes the four checkboxes; for example, 3 checks chkSel3 and restores
                // i_CheckBase to 3.
                if (parent.addEmail1.emailBase > 0) {
                    m_BaseChk[(parent.addEmail1.emailBase)-1].IsChecked = true;
                    this.i_CheckBase = parent.addEmail1.emailBase;
                }

                txtEmailBigo1.Text = parent.addEmail1.bigo1;
                txtEmailBigo2.Text = parent.addEmail1.bigo2;
                txtEmailBigo3.Text = parent.addEmail1.bigo3;
                txtEmailBigo4.Text = parent.addEmail1.bigo4;

            }
            else {
                AddEmail1.address = parent.addEmail2.email1;
                AddEmail2.address = parent.addEmail2.email2;
                AddEmail3.address = parent.addEmail2.email3;
                AddEmail4.address = parent.addEmail2.email4;


                if (parent.addEmail2.emailBase > 0) {
                    m_BaseChk[(parent.addEmail2.emailBase) - 1].IsChecked = true;
                    this.i_CheckBase = parent.addEmail2.emailBase;
                }

                txtEmailBigo1.Text = parent.addEmail2.bigo1;
                txtEmailBigo2.Text = parent.addEmail2.bigo2;
                txtEmailBigo3.Text = parent.addEmail2.bigo3;
                txtEmailBigo4.Text = parent.addEmail2.bigo4;

            }
            #endregion
            return true;
        }

        /// <summary>
        /// This handler has no cancel path, so the current edits always reach the parent set,
        /// whichever way the window is closed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {

            // A base choice on an empty address, or no checked box at all, is saved as 0. For
            // example, slot 2 checked with a blank AddEmail2 stores emailBase 0.
            if (!isValidCheckBase()) {
                i_CheckBase = 0;
            }


            if (i_EmailType == 1) {
                parent.addEmail1.email1 = AddEmail1.address;
                parent.addEmail1.email2 = AddEmail2.address;
                parent.addEmail1.email3 = AddEmail3.address;
                parent.addEmail1.email4 = AddEmail4.address;
                parent.addEmail1.emailBase = i_CheckBase;

                parent.addEmail1.bigo1 = txtEmailBigo1.Text;
                parent.addEmail1.bigo2 = txtEmailBigo2.Text;
                parent.addEmail1.bigo3 = txtEmailBigo3.Text;
                parent.addEmail1.bigo4 = txtEmailBigo4.Text;
            } else {
                parent.addEmail2.email1 = AddEmail1.address;
                parent.addEmail2.email2 = AddEmail2.address;
                parent.addEmail2.email3 = AddEmail3.address;
                parent.addEmail2.email4 = AddEmail4.address;
                parent.addEmail2.emailBase = i_CheckBase;

                parent.addEmail2.bigo1 = txtEmailBigo1.Text;
                parent.addEmail2.bigo2 = txtEmailBigo2.Text;
                parent.addEmail2.bigo3 = txtEmailBigo3.Text;
                parent.addEmail2.bigo4 = txtEmailBigo4.Text;
            }

        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
           
        }
        private void Window_ContentRendered(Object sender, EventArgs e) {
          
        }


        private void chkSel_Click(object sender, RoutedEventArgs e) {
            // Calls without an attached routed event, such as a direct call with new empty event
            // args, change nothing.
            if (e.RoutedEvent == null)
                return;

            if (((CheckBox)sender).IsChecked == true) {   // 선택할경우!

                // Clearing every other checked box, compared by name, keeps at most one base slot
                // selected.
                for (int i = 0; i < m_BaseChk.Length; i++) {
                    if (m_BaseChk[i].Name != ((CheckBox)sender).Name) {
                        if (m_BaseChk[i].IsChecked == true) {
                            m_BaseChk[i].IsChecked = false;
                        }
                    }
                }

                // The sender's Tag supplies the slot number, so each checkbox's Tag must be an
                // integer string, or Convert throws.
                this.i_CheckBase = Convert.ToInt32(((CheckBox)sender).Tag.ToString());

            } else {
                // Unchecking the current box leaves no base slot.
                this.i_CheckBase = 0;
            }
        }

        /// <summary>
        /// This reads the checkboxes' state rather than i_CheckBase. It returns false when no box
        /// is checked or when a checked slot's address is null or empty.
        /// </summary>
        private bool isValidCheckBase() {
            int iCnt = 0;

            for(int i=0;i<m_emailControls.Length;i++) {
                if(m_BaseChk[i].IsChecked == true) {
                    iCnt++;

                    if (String.IsNullOrEmpty(m_emailControls[i].address)) {
                        return false;
                    }

                }
            }

            if(iCnt == 0) {
                return false;
            }


            return true;
        }

    }
}
