/*
 * Shows stored SMS texts from the application settings as a three-column grid of text boxes, and
 * lets the user pick one, delete it, copy it into the saved list or hand it back to the caller.
 * Two lists can be shown: the saved list ("SAVED") and the recent list ("RECENT"), chosen by
 * m_SavedMsgKind. Each switch rebuilds the grid through searchSavedSmsContents, which also resets
 * the selection m_Idx to -1. Focusing a box records its text in m_content and its position in
 * m_Idx, and the delete, save and confirm buttons read those two fields. On confirm the chosen
 * text is split into a title and a body, passed to sendEvent's subscribers, and the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace lorlano
{
    //SavedContentsWindow 팝업화면의 부분클래스 이다.
    // XAML 코드와 연결되는 코드뒤에 숨어있던 클래스이다.(XAML 코드가 표현된 결과값을 내보는 C#코드).
    public partial class SavedContentsWindow : Window   //SavedContentsWindows 부분 클래스(Partical Class) 
    {
        /// <summary>
        /// Raised by the confirm button with the title and body split from the last focused text;
        /// the title is empty when the text has no title prefix.
        /// </summary>
        public delegate void SavedContens_EventHandler(string sResultTitle, string sResultMsg);
        public event SavedContens_EventHandler sendEvent;

        //클릭이벤트에 동적으로 객체 생성을 위해 추가
        private TextBox[] m_txtContents;
        /// <summary>
        /// Text of the most recently focused box, read by the save and confirm buttons; a grid
        /// rebuild resets m_Idx but leaves this value as it was.
        /// </summary>
        private string m_content = "";
        //조회구분값
        private string m_SavedMsgKind = "";
        /// <summary>
        /// Grid position (the Tag) of the focused box; -1 after each rebuild means nothing is
        /// selected, and the delete button refuses that.
        /// </summary>
        private int m_Idx = 0;



        //생성자
        public SavedContentsWindow()
        {
            InitializeComponent();//InitializeComponent() 파일의 생성.
        }//end of 생성자

        //최초 로딩후
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //동적으로 TextBox객체 생성

            btnMySms_Click(null, null);

            // The newest-first option is restored only after the saved list has loaded, and it
            // stays disabled there because ordering applies only to the recent list.
            chkRecent.IsChecked = Properties.Settings.Default.Recent;
        }//end of Window_Loaded


        #region txtContents_IsFocused,txtContents_LostFocused 텍스트 포커스 이벤트

        //텍스트박스 포커스
        private void txtContents_IsFocused(Object sender, RoutedEventArgs e)
        {
            TextBox txtBindContents = (TextBox)sender;
            // Tag holds the box's index in m_txtContents, so the same number addresses the array
            // and the stored-list position.
            int iTag = Convert.ToInt32(txtBindContents.Tag);

            m_content = txtBindContents.Text;
            m_Idx = Convert.ToInt32(txtBindContents.Tag);
            // A brush with a single stop at offset 0.5 paints one solid colour; light blue marks
            // the focused box, and light gray marks every other box.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.LightBlue, 0.5));

            m_txtContents[iTag].Background = linearGradientBrush;
        }//end of txtContents_IsFocused


        //텍스트박스 포커스 해졌을때
        private void txtContents_LostFocused(Object sender, RoutedEventArgs e)
        {
            TextBox txtBindContents = (TextBox)sender;
            int iTag = Convert.ToInt32(txtBindContents.Tag);

            LinearGradientBrush linearGradientBrush1 = new LinearGradientBrush();
            linearGradientBrush1.GradientStops.Add(new GradientStop(Colors.LightGray, 0.5));

            m_txtContents[iTag].Background = linearGradientBrush1;
        }

        #endregion


        //내 문자함 버튼
        private void btnMySms_Click(object sender, RoutedEventArgs e)
        {
            m_SavedMsgKind = "SAVED";

            // Saving is disabled here because the saved list would only be copied into itself.
            btnSave.IsEnabled = false;

            searchSavedSmsContents(m_SavedMsgKind);

            chkRecent.IsEnabled = false;
        }//end of btnMySms_Click


        /// <summary>
        /// Recent list: saving a message into the saved list and the newest-first order are both
        /// enabled.
        /// </summary>
        private void btnRecentSms_Click(object sender, RoutedEventArgs e)
        {
            m_SavedMsgKind = "RECENT";


            btnSave.IsEnabled = true;
            searchSavedSmsContents(m_SavedMsgKind);


            chkRecent.IsEnabled = true;
        }//end of btnRecentSms_Click


        //삭제버튼
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (grid.Children.Count == 0)
            {
                ZalneVia.MsgBox.ShowInformation("저장된 문자가 없습니다.", "MJ SMS");
                return;
            }//end of if grid                

            // m_Idx is -1 right after any rebuild, so a box must be focused before deleting.
            if (m_Idx < 0 || m_Idx >= grid.Children.Count)
            {
                ZalneVia.MsgBox.ShowInformation("삭제할 메시지를 선택하세요.", "MJ SMS");
                return;
            }//end of if m_Idx


            if (grid.Children.Count != 0)
            {
                if (MessageBoxResult.Yes == ZalneVia.MsgBox.ShowYesNo("선택한 메시지를 삭제하시겠습니까?", "MJ SMS", false))
                {
                    if (m_SavedMsgKind == "SAVED")
                    {
                        // In the saved list the display order equals the stored order, so m_Idx is
                        // used directly; the settings are saved and the grid is rebuilt so that
                        // the tags match the shorter list.
                        Properties.Settings.Default.MySaveSmsContents.RemoveAt(m_Idx);
                        Properties.Settings.Default.Save();

                        searchSavedSmsContents(m_SavedMsgKind);
                    }
                    else if (m_SavedMsgKind == "RECENT")
                    {
                        //최근순으로 보일때는 역순 인덱스
                        int iRecentIdx = chkRecent.IsChecked == true ? Properties.Settings.Default.MyRecentSmsContents.Count - 1 - m_Idx : m_Idx;
                        // When shown newest-first, box i displays item Count-1-i, so the position
                        // is mapped back; with 5 items, the box at position 0 removes index 4.
                        Properties.Settings.Default.MyRecentSmsContents.RemoveAt(iRecentIdx);
                        Properties.Settings.Default.Save();

                        searchSavedSmsContents(m_SavedMsgKind);
                    }//end of if m_SavedMsgKind

                }//end of if 
            }//end of if grid                
        }//end of btnDel_Click

        //저장버튼
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Appends the last focused text to the saved list and writes the settings at once.
            Properties.Settings.Default.MySaveSmsContents.Add(m_content);

            Properties.Settings.Default.Save();

            ZalneVia.MsgBox.ShowInformation("내 문자함에 보관하였습니다.", "MJ SMS");
        }//end of btnSave_Click

        //확인버튼
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            String sResultTitle = string.Empty;
            String sResultMsg = string.Empty;

            // Splits a "[제목: title]body" text so the caller gets the title and the body
            // separately.
            SplitTitleMsg(m_content, out sResultTitle, out sResultMsg);

            sendEvent(sResultTitle, sResultMsg);

            Close();
        }//end of btnConfirm_Click

        //취소버튼
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }//end of btnCancel_Click



        //저장된 문자 목록 조회
        private void searchSavedSmsContents(string pSettingFlag)
        {
            // Columns, rows and boxes are all cleared, and the selection is reset, because tags
            // from the previous build would point at different items in the new list.
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            grid.Children.Clear();
            m_Idx = -1;

            string[] settingMsg = null;

            if (pSettingFlag == "SAVED")
            {
                // The settings collections are copied into string arrays so the loop below can
                // index them from either end.
                settingMsg = Properties.Settings.Default.MySaveSmsContents.Cast<string>().ToArray();
            }
            else if (pSettingFlag == "RECENT")
            {
                settingMsg = Properties.Settings.Default.MyRecentSmsContents.Cast<string>().ToArray();
            }

            m_txtContents = new TextBox[settingMsg.Length];


            // Three fixed columns, each at least 100 wide; boxes fill them left to right.
            ColumnDefinition gridLength1 = new ColumnDefinition();
            gridLength1.MinWidth = 100;
            ColumnDefinition gridLength2 = new ColumnDefinition();
            gridLength2.MinWidth = 100;
            ColumnDefinition gridLength3 = new ColumnDefinition();
            gridLength3.MinWidth = 100;

            grid.ColumnDefinitions.Add(gridLength1);
            grid.ColumnDefinitions.Add(gridLength2);
            grid.ColumnDefinitions.Add(gridLength3);


            // Each added row is capped at 75 high, which fits the 65-high boxes and their bottom
            // margin.
            for (int r = 0; r < settingMsg.Length; r++)
            {
                RowDefinition gridRow = new RowDefinition();
                gridRow.MaxHeight = 75;
                grid.RowDefinitions.Add(gridRow);
            }//end of for r


          

            // iCol cycles 0,1,2 while the row is i/3; for example, i=4 lands in row 1, column 1.
            int iCol = 0;
            //행갯수만큼 for문 돌려서
            for (int i = 0; i < settingMsg.Length; i++)
            {
                if (iCol == 3)
                {
                    iCol = 0;
                }//end of if iCol

                m_txtContents[i] = new TextBox();
                m_txtContents[i].VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                System.Windows.Thickness m = m_txtContents[i].Margin;
                m.Left = 5;
                m.Bottom = 5;

                // Only the third box of each row gets a right margin, so the right edge matches
                // the 5-unit left margin.
                if ((i + 1) % 3 == 0)
                {
                    m.Right = 5;
                }//end of if 
                
                m_txtContents[i].Margin = m;
                Grid.SetRow(m_txtContents[i], i / 3);
                Grid.SetColumn(m_txtContents[i], iCol);

                iCol += 1;



                // Newest-first applies only to the recent list and reads the array from its end;
                // for 4 items, box 0 shows item 3.
                if (chkRecent.IsChecked == true && pSettingFlag == "RECENT")
                {
                    m_txtContents[i].Text = settingMsg[settingMsg.Length - 1 - i].ToString();
                }
                else
                {
                    m_txtContents[i].Text = settingMsg[i].ToString();
                }//end of m_txtContents[i].Text                                                 
                
                // The Tag is the display position, and the focus handlers and btnDel_Click rely on
                // it.
                m_txtContents[i].Tag = i;

                m_txtContents[i].Name = "txtContents" + i.ToString();
                grid.Children.Add(m_txtContents[i]);

                m_txtContents[i].Width = 110;
                m_txtContents[i].Height = 65;

                LinearGradientBrush linearGradientBrush1 = new LinearGradientBrush();
                linearGradientBrush1.GradientStops.Add(new GradientStop(Colors.LightGray, 0.5));

                m_txtContents[i].Background = linearGradientBrush1;


                m_txtContents[i].AcceptsReturn = true;
                m_txtContents[i].AcceptsTab = true;
                m_txtContents[i].VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

                //텍스트 포커스 이벤트
                m_txtContents[i].GotFocus += new RoutedEventHandler(txtContents_IsFocused); //포커스받을 때 보여줄 기능.
                // The focus handlers colour the box and record the selection; every box is created
                // light gray until focused.
                m_txtContents[i].LostFocus += new RoutedEventHandler(txtContents_LostFocused); //포커스가 없어질 때 보여줄 기능            
            }//end of for i
        }//end of searchSavedSmsContents()

        //문자에서 제목과 본문 분리
        public void SplitTitleMsg(string sMsg, out string sRerutnTitle, out string sReturnMsg)
        {
            //초기화
            sRerutnTitle = string.Empty;
            // The outputs start empty, so an empty message or a parsing failure yields an empty
            // title and an empty body.
            sReturnMsg = string.Empty;

            try
            {
                //출력값이 없으면 반환
                if (string.IsNullOrEmpty(sMsg))
                {
                    return;
                }//end of if(string.IsNullOrEmpty(sMsg))

                // The title prefix is the five characters "[제목: ". The title runs from index 5 up
                // to the first ']', and the body is everything after that ']'; for "[제목: Hi]Body"
                // the ']' is at 7, which gives the title "Hi" and the body "Body".
                if (sMsg.Length > 5 && sMsg.Substring(0, 5) == "[제목: ")
                {
                    sRerutnTitle = sMsg.Substring(5, sMsg.IndexOf(']') - 5);
                    sReturnMsg = sMsg.Substring(sMsg.IndexOf(']') + 1);

                }
                else
                {
                    // Text without the prefix is returned whole as the body, with no title.
                    sRerutnTitle = "";
                    sReturnMsg = sMsg;
                }


            }
            catch (Exception ex)
            {
                // Any exception from the substring calls is shown to the user, and the outputs
                // stay empty.
                MessageBox.Show(ex.Message);
            }
        }//end of SplitTitleMsg()
        
        //사용자가 선택을 하면 최근것 부터 보이게 한다.
        private void chkRecent_Click(object sender, RoutedEventArgs e)
        {
            // Raising the recent button's click rebuilds the grid in the newly chosen order and
            // enables its controls.
            btnRecentSms.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            // The choice is kept in the settings so the next opening restores it in Window_Loaded.
            Properties.Settings.Default.Recent = chkRecent.IsChecked == true ? true : false;
        }//end of chkRecent_Click
    }//end of public partial class SavedContentsWindow :Window   //SavedContentsWindows 부분 클래스(Partical Class) 
}//end of namespace lorlano
