/*
 * Lets the user confirm saving or deleting a stamp image, and returns the choice to the caller.
 * Both actions set DialogResult to true, so the caller reads m_DelYn to tell a delete from a save.
 * The seal type given to the constructor only changes the help text, and for type 2 the width,
 * once content is first rendered. F2 and F4 press the save and delete buttons.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using ZalneVia;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class SealSavePopUpWindow : Window
    {
        /// <summary>
        /// Read only in Window_ContentRendered. Values outside 1 to 5 leave the label as defined in
        /// XAML.
        /// </summary>
        int m_SealType;
        /// <summary>
        /// Set to true only after a confirmed delete. It stays false on save and on cancel.
        /// </summary>
        public bool m_DelYn = false;

        // 생성자
        public SealSavePopUpWindow(int _iSealType = 0)
        {
            InitializeComponent();
            m_SealType = _iSealType;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The caller cannot use DialogResult alone to tell save from delete, so it must also
            // check m_DelYn.
            this.DialogResult = true;
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.F2:
                    // Only an unmodified key is handled. Combinations like Ctrl+F2 fall through to
                    // the focused control.
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        // PerformClick runs the button's own handler, so the shortcut behaves the
                        // same as a mouse click, including the delete confirmation.
                        Modules.ControlsUtil.PerformClick(btnSave);
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.F4:
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Cases 1, 3, 4 and 5 set the same text. Case 2 adds a usage line and widens the
            // window to 400 so the longer text fits.
            switch (m_SealType)
            {
                // Unknown types share the case 0 branch and keep the default label.
                default:
                case 0:
                    break;
                case 1:
                    lbl1.Content = "기본사이즈 : 114*114px" +
                                  "\n용량 : 16KB 이하" +
                                  "\n형식 : jpg, png, gif, bmp" +
                                  "\n도장 이미지 제작 (유료) : 1500-0000";
                    break;
                case 2:
                    this.Width = 400;
                    lbl1.Content = "견적서,거래명세표,세금계산서,발주서,청구서에 활용됩니다." +
                                  "\n기본사이즈 : 114*114px" +
                                  "\n용량 : 16KB 이하" +
                                  "\n형식 : jpg, png, gif, bmp" +
                                  "\n도장 이미지 제작 (유료) : 1500-0000";
                    break;
                case 3:
                    lbl1.Content = "기본사이즈 : 114*114px" +
                                  "\n용량 : 16KB 이하" +
                                  "\n형식 : jpg, png, gif, bmp" +
                                  "\n도장 이미지 제작 (유료) : 1500-0000";
                    break;
                case 4:
                    lbl1.Content = "기본사이즈 : 114*114px" +
                                  "\n용량 : 16KB 이하" +
                                  "\n형식 : jpg, png, gif, bmp" +
                                  "\n도장 이미지 제작 (유료) : 1500-0000";
                    break;
                case 5:
                    lbl1.Content = "기본사이즈 : 114*114px" +
                                  "\n용량 : 16KB 이하" +
                                  "\n형식 : jpg, png, gif, bmp" +
                                  "\n도장 이미지 제작 (유료) : 1500-0000";
                    break;
            }
        }

        //삭제버튼 이벤트
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            //질문
            if (MsgBox.ShowYesNo("정말 도장을 삭제하시겠습니까?", "도장 삭제") == System.Windows.MessageBoxResult.No)
                return;

            this.DialogResult = true;
            // DialogResult is set before the flag. The flag is still in place before the caller
            // regains control, because Close runs in the same handler.
            m_DelYn = true;
            this.Close();
        }
    }
}
