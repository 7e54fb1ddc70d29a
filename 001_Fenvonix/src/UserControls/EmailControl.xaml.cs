/*
 * Combines a text box for the part of an email address before '@' with a combo box of domain
 * suffixes into one email input. Item 0 of the combo means direct entry, where the whole address
 * sits in the text box. The address property builds or splits the address around that rule. The
 * selection handler clears the combo and refocuses it when direct entry is picked, and ignores
 * changes made by code while the combo is editable. The focus override passes focus on, so Tab
 * lands on an inner control rather than on the control itself.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MjWpfControls;
using ZalneVia;
using Fenvonix.Modules;

namespace Fenvonix.UserControls
{
    public partial class EmailControl : UserControl
    {
        public EmailControl()
        {
            InitializeComponent();

            // This runs after InitializeComponent because it fills cmbURL, which exists only once
            // the XAML has been loaded.
            FillURLComboBox();
        }

        [Description("텍스트값을 구하거나 설정합니다.")]
        [Category("Mj")]
        public string address
        {            
            get
            {
                if (this.cmbURL.SelectedIndex == 0)
                {
                    if (this.txtID.Text != string.Empty)
                    {
                        return this.txtID.Text;
                    }
                    else
                    {
                        return string.Empty;
                    }
                    
                }
                else
                {
                    if (this.txtID.Text != string.Empty)
                    {
                        return this.txtID.Text + this.cmbURL.Text;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }                
            }
            // The two ifs are separate, so a SelectedIndex of -1 leaves both the text box and the
            // combo unchanged.
            set
            {
                //드랍다운 -> 아이디 대입
                if (this.cmbURL.SelectedIndex == 0)
                {
                    this.txtID.Text = value;
                }

                //아이디 -> 드랍다운 대입
                if (this.cmbURL.SelectedIndex > 0)
                {
                    try
                    {
                        // Clearing the address also returns the combo to direct entry, so the
                        // getter then reads only the empty text box.
                        if (value == string.Empty)
                        {
                            this.txtID.Text = string.Empty;
                            this.cmbURL.SelectedIndex = 0;
                            return;
                        }

                        string[] ems = value.Split(new char[] { '@' });
                        this.txtID.Text = ems[0];

                        int idx = this.cmbURL.Items.IndexOf("@" + ems[1]);
                        if (idx > -1)
                        {
                            this.cmbURL.SelectedIndex = idx;
                        }
                        else
                        {
                            // A domain not in the list selects the last item and puts the text
                            // from '@' on into the combo.
                            this.cmbURL.SelectedIndex = cmbURL.Items.Count - 1;
                            this.cmbURL.Text = "@" + ems[1];
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is passed to the shared handler first, then the user sees
                        // a format message; the text box keeps whatever was written before the
                        // failure.
                        GMod.ExceptionCommon(ex);
                        MessageBox.Show("Email 형식이 잘못 되었습니다.");
                    }
                }
            }
        }

        /// <summary>
        /// Dxloader bug Event 삭제
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This asks the sender to drop its Loaded handlers, so the logic attached to Loaded
            // does not run again when the control is loaded another time.
            FrameworkElement window = sender as FrameworkElement;
            window.RemoveRoutedEventHandlers(FrameworkElement.LoadedEvent);
        }

        private void FillURLComboBox()
        {
            // Index 0 must stay the direct-entry item, because the address getter, the setter and
            // the selection handler all treat index 0 that way.
            string[] url = new string[10]{"직접입력", "@naver.com", "@daum.net", "@nate.com", "@hotmail.com"
                                        , "@yahoo.com", "@empas.com", "@korea.com", "@dreamwiz.com", "@gmail.com"};
            //아이템 채우기
            foreach (string s in url)
            {
                this.cmbURL.Items.Add(s);
            }

            //디폴트는 직접입력
            this.cmbURL.SelectedIndex = 0;
        }

        private void cmbURL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection (-1) is ignored, so neither branch below runs.
            if (this.cmbURL.SelectedIndex < 0) { return; }
            // Arrow keys held down, or the mouse over an open drop-down, count as a user choice;
            // everything else is treated as a change made by code.
            bool isUserInput = false;

            //그냥 임시방편
            if (Keyboard.IsKeyDown(Key.Left) || Keyboard.IsKeyDown(Key.Right) ||    //방향키입력
            Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down) ||           //방향키
            (this.cmbURL.IsMouseOver && this.cmbURL.IsDropDownOpen)                 //마우스눌러 드랍다운 오픈된경우(Null 클릭시)
                )
            {
                isUserInput = true;
            }

            // A change made by code on an editable combo is skipped, so text written through the
            // address setter is not wiped by the clearing below.
            if (isUserInput == false && this.cmbURL.IsEditable == true)
            {
                return;
            }

            if (this.cmbURL.SelectedIndex == 0)
            {
                // Text search is turned off so that typing a domain by hand does not jump the
                // selection to a matching list item.
                this.cmbURL.IsTextSearchEnabled = false;
                this.cmbURL.Text = string.Empty;

                if (isUserInput == true)
                {
                    // The layout is updated first so the template is applied and
                    // PART_EditableTextBox can be found; if the template has no such part, focus
                    // is left where it is.
                    this.cmbURL.UpdateLayout();
                    TextBox tb = this.cmbURL.Template.FindName("PART_EditableTextBox", this.cmbURL) as TextBox;
                    if (tb != null)
                    {
                        tb.Focus();
                        tb.SelectionStart = tb.Text.Length;
                    }
                }
            }
            else
            {
                // Any listed domain makes the combo non-editable; this handler never sets
                // IsEditable back to true.
                this.cmbURL.IsTextSearchEnabled = true;
                this.cmbURL.IsEditable = false;
            }
        }

        /// <summary>
        /// TAB키 처리문제 로직수정
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            //컨트롤이랑 OriginalSource랑 같으면 들어왔는데 다음으로 이동시킴.
            if (e.OriginalSource == this)
            {
                // When focus lands on the UserControl itself, for example through Tab, it is moved
                // to the next focusable element, normally the inner text box.
                TraversalRequest t = new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next);
                this.MoveFocus(t);
            }
        }
    }
}
