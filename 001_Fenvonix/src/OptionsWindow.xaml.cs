/*
 * A WPF options dialog that shows two columns of preference panels side by side: index 0 holds
 * per-employee-ID settings built from GVar.ConfigPC, and index 1 holds common settings built from
 * GVar.ConfigDB. Once the content is rendered, it works out view, input and delete permissions for
 * each column and selects the first tree item. Each tree selection builds panels for the permitted
 * columns and keeps one instance per panel type, so later selections reuse it. Save validates and
 * saves the kept panels through IPreferences, and closing without saving asks for confirmation if
 * any kept panel reports a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using Fenvonix.UserControls.Preferences;
using ZalneVia;
using MjWpfForms;
using System.Windows.Input;
using System.Windows.Interop;

namespace Fenvonix
{
    public partial class OptionsWindow : Window
    {
        #region 변수(variables)
        /// <summary>
        /// GDI index passed to GetDeviceCaps to read the logical pixels per inch along the screen
        /// height; it is used only on the pre-8.1 DPI path.
        /// </summary>
        const int LOGPIXELSY = 90;
        /// <summary>
        /// One list per column of every panel shown so far; Save, the change check and GetIndexOf
        /// all walk these lists, so hidden panels are still saved.
        /// </summary>
        List<Control>[] m_prefPanels = {new List<Control>(), new List<Control>() };
        /// <summary>
        /// Panel currently visible in each column; it stays null until that column first shows a
        /// panel and is hidden when another item is selected.
        /// </summary>
        Control[] m_activePanel = new Control[2];   // active panel
        /// <summary>
        /// Host panel for each column, filled in Window_Loaded; TvAfterSelect adds newly loaded
        /// panels to it.
        /// </summary>
        private StackPanel[] m_panel;
        private Label[] m_lblEmpty;

        /// <summary>
        /// Per-column permission flags; they stay false until Window_ContentRendered sets them, so
        /// panels are built only after that point.
        /// </summary>
        bool[] m_authViews = new bool[2];
        bool[] m_authInputs = new bool[2];
        bool[] m_authDel = new bool[2];
        TreeViewItem m_item;
        MainWindow m_mainWin;
        #endregion


        #region 함수 - 초기화(initializers)
        public OptionsWindow()
        {
            InitializeComponent();
            m_authViews[0] = false;
            m_authViews[1] = false;
            m_authInputs[0] = false;
            m_authInputs[1] = false;
            m_authDel[0] = false;
            m_authDel[1] = false;
            // Kept so the restore button can reach the main window's settings backup manager.
            m_mainWin = (MainWindow)Application.Current.MainWindow;
        }

        #endregion

        #region Form events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // These arrays turn a column index into its host panel and empty label, and the
            // selection handler indexes them.
            m_panel     = new StackPanel[] { pnlPC , pnlDB};
            m_lblEmpty  = new Label[] { lblEmptyPC , lblEmptyDB};

            // The restore button is hidden for the "mj" database user and for demo licenses.
            if (GVar.Db.DbUser == "mj" || GVar.License.IsDemoUser)
            {
                btnRestore.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Per-employee viewing is always granted, while common viewing comes from the
            // authority check on this form's type name with the "DB" key.
            m_authViews[0] = true;  // 직원ID별 설정 조회 권한
            m_authViews[1] = GVar.Auth.GetValue(this.GetType().Name, "DB", AuthorityType.VIEW_OR_USE, false, true);   //  공통설정 조회권한

            if (!m_authViews[0] && !m_authViews[1])
            {
                MsgBox.ShowExclamation("[환경설정 직원ID별/공통] 조회/사용 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                Close();
                return;
            }
            else
            {
                if (!m_authViews[0])
                {//직원ID조회권한이 없을 경우에는 해당  Option panel 을 실행할 수 없으므로 권한이 없다라는 문구 출력
                    lblEmptyPC.Content = "[직원ID별 설정] 조회 권한이 없습니다.";
                    lblEmptyPC.Background = System.Windows.Media.Brushes.Red;
                }
                else if (!m_authViews[1])
                {//공통설정 조회권한이 없을경우에는 해당  Option panel 을 실행할 수 없으므로 권한이 없다라는 문구 출력
                    lblEmptyDB.Content = "[공통 설정] 조회 권한이 없습니다.";
                    lblEmptyDB.Background = System.Windows.Media.Brushes.Red;
                }
            }

            // Input rights are looked up only for columns that can be viewed, so a column that
            // cannot be viewed also stays without input.
            if (m_authViews[0])
            {
                m_authInputs[0] = true;  // 직원ID별 설정 사용/입력 권한
            }
            if (m_authViews[1])
            {
                m_authInputs[1] = GVar.Auth.GetValue(this.GetType().Name, "DB", AuthorityType.INPUT, false, true);   // 공통설정 사용권한
            }
            // Only one message is shown; for example, with both columns viewable and common input
            // denied, the third branch reports that only per-employee settings can change.
            if (!m_authInputs[0] && !m_authInputs[1])
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 [직원ID별/공통 설정]을 변경 할 수 없습니다.");
                btnSave.IsEnabled = false;
            }
            else if (!m_authInputs[0])
            {
                if (m_authViews[0])
                {
                    MsgBox.ShowInformation("[직원ID별 설정]은 읽기전용 권한이므로 변경 할 수 없으며,\n[공통 설정]만 변경가능합니다.");
                }
            }
            else if (!m_authInputs[1] && m_authViews[1])
            {
                MsgBox.ShowInformation("[공통 설정]은 읽기전용 권한이므로 변경 할 수 없으며,\n[직원ID별 설정]만 변경가능합니다.");
            }


            // Delete rights follow the same pattern; btnOptionsClear_Click reads them.
            if (m_authViews[0])
            {
                m_authDel[0] = true;
            }
            if (m_authViews[1])
            {
                m_authDel[1] = GVar.Auth.GetValue(this.GetType().Name, "DB", AuthorityType.DEL, false, true);   // 공통설정 삭제권한
            }

            // Selecting an item raises SelectedItemChanged, which builds the first panels; if the
            // first top-level item has children, its first child is selected instead (one level
            // down only).
            TreeViewItem tvi = treeView1.Items[0] as TreeViewItem;
            if (tvi != null)
            {
                if (tvi.HasItems)
                {
                    tvi = tvi.Items[0] as TreeViewItem;
                }
                tvi.IsSelected = true;
            }

            // Done after rendering because the DPI lookup needs the window's native handle.
            SetScrollViewerMaxHeight();
        }

        #endregion

        #region User events


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is true only after a successful Save, so every other way of closing
            // goes through the unsaved-changes check.
            if (DialogResult != true)    // 저장버튼을 누르지 않고, 종료버튼을 눌러서 창을 닫았는데, 하나라도 변경된 항목이 있을 경우
            {
                if (IsChangedInAllControls())
                {
                    // Answering No cancels the close; Yes lets it go on and discards the edits.
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Column 0 is validated and saved before column 1 is checked; a panel that fails
            // IsValid stops the loop and leaves the window open with no message from here.
            for (int i = 0; i < m_prefPanels.GetLength(0); i++)
            {
                foreach (Control c in m_prefPanels[i])
                {
                    if (!((IPreferences)c).IsValid()) // control 내에 저장 가능 여부 체크
                    {
                        return;
                    }
                }
                // save to user preferences
                foreach (Control c in m_prefPanels[i])
                {
                    ((IPreferences)c).Save();
                }
            }
            FloatMsg.Show("자료가 저장되었습니다.");
            // For a window shown with ShowDialog, setting DialogResult closes it, and the Closing
            // handler then skips the prompt.
            DialogResult = true;
        }

        /// <summary>
        /// Returns true as soon as any kept panel in either column reports a change, hidden panels
        /// included.
        /// </summary>
        private bool IsChangedInAllControls()
        {
            for (int i = 0; i < m_prefPanels.GetLength(0); i++)
            {
                foreach (Control c in m_prefPanels[i])
                {
                    if (((IPreferences)c).IsChanged())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Controls that do not implement IPreferences are shown without loading settings.
        /// </summary>
        private void LoadPrefPanel(int _tabIndex, Control ctl)
        {
            IPreferences pref = ctl as IPreferences;
            if (pref == null)
            {
                return;
            }
            pref.LoadSettings();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = e.RemovedItems.Count;
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The selection handler has already appended _newPanel to the column list. If an earlier
        /// panel of the same type is found, the new instance is dropped and the kept one is shown
        /// again. For example, after tviPrint then tviStartEnd, selecting tviPrint again gives
        /// [P15, P01, P15new]; index 0 matches, the last entry is removed, and the original P15
        /// becomes visible again with its unsaved edits.
        /// </summary>
        private void TvAfterSelect(int _tabIndex, Control _newPanel)
        {
            int index = GetIndexOf(_tabIndex, _newPanel);
            if (index == -1)
            {
                LoadPrefPanel(_tabIndex, _newPanel);
                m_panel[_tabIndex].Children.Add(_newPanel);
            }
            else//panel을 이미 조회 한 경우 
            {
                // Removes the instance the selection handler just appended, so each panel type
                // stays in the list only once.
                m_prefPanels[_tabIndex].RemoveAt(m_prefPanels[_tabIndex].Count - 1);

                _newPanel = m_prefPanels[_tabIndex][index];
                _newPanel.Visibility = Visibility.Visible;
            }
            m_activePanel[_tabIndex] = _newPanel;
        }

        private int GetIndexOf(int _tabIndex, Control ctl)
        {
            // Stops before the last entry because that entry is the new panel being looked up.
            for (int i = 0; i < m_prefPanels[_tabIndex].Count - 1; i++)
            {
                // Matching by type name keeps at most one panel per type in each column.
                if (m_prefPanels[_tabIndex][i].GetType().Name == ctl.GetType().Name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds fresh panel instances on every selection. A column stays null when the item has
        /// no panel for it or that column cannot be viewed, and TvAfterSelect may then throw the
        /// instance away in favour of a kept one.
        /// </summary>
        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Control[] newPanel = new Control[2];
            m_item = e.NewValue as TreeViewItem;
            // m_item is kept so the print shortcut can check which item is selected.
            switch (m_item.Name)
            {
                case "tviStartEnd":
                    if (m_authViews[0])
                    {
                        newPanel[0] = new PrefPanel_01_PC(GVar.ConfigPC);
                    }
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_01_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviDecimalPoint":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_02_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviStock":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_05_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviVat":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_07_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviProduct":
                    if (m_authViews[0])
                    {
                        newPanel[0] = new PrefPanel_09_PC(GVar.ConfigPC);
                    }
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_09_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviSlip":
                    if (m_authViews[0])
                    {
                        newPanel[0] = new PrefPanel_11_PC(GVar.ConfigPC);
                    }
                    break;

                case "tviFuncLimit":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_13_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviPrint":
                    if (m_authViews[0])
                    {
                        newPanel[0] = new PrefPanel_15_PC(GVar.ConfigPC);
                    }
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_15_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviCustomer":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_20_DB(GVar.ConfigDB);
                    }
                    break;

                case "tviSMS":
                    if (m_authViews[1])
                    {
                        newPanel[1] = new PrefPanel_SMS_DB(GVar.ConfigDB);
                    }
                    break;
            }

            // When neither column has a panel, the old panels are hidden and both empty labels are
            // shown.
            if (newPanel[0] == null && newPanel[1] == null)//	조회 및 사용권한이 없을 경우 Empty Label 띄우고 끝냄
            {
                for (int i = 0; i < 2; i++)
                {
                    if (m_activePanel[i] != null)
                    {
                        m_activePanel[i].Visibility = Visibility.Collapsed;
                    }
                    m_lblEmpty[i].Visibility = Visibility.Visible;
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (m_activePanel[i] != null)
                    {
                        m_activePanel[i].Visibility = Visibility.Collapsed;
                    }

                    if (newPanel[i] != null)
                    {
                        m_lblEmpty[i].Visibility = Visibility.Collapsed;
                        // A column without input rights still shows its panel, but the panel is
                        // disabled.
                        if (!m_authInputs[i])
                        {
                            newPanel[i].IsEnabled = false;
                        }
                        m_prefPanels[i].Add(newPanel[i]);
                        TvAfterSelect(i, newPanel[i]);
                    }
                    else
                    {
                        m_lblEmpty[i].Visibility = Visibility.Visible;
                    }
                }
                // Scrolls to the top only when the vertical scrollbar is visible.
                if (optionScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                    optionScrollViewer.ScrollToHome();

            }
        }

        /// <summary>
        /// 전체초기화
        /// </summary>
        private void btnOptionsClear_Click(object sender, RoutedEventArgs e)
        {
            // The reset dialog opens if either column has delete rights; it is owned by this
            // window's owner, not by this window.
            if (!m_authDel[0] && !m_authDel[1])
            {
                MsgBox.ShowInformation("삭제권한 설정으로 인해 [직원ID별/공통 설정]을 초기화 할 수 없습니다.");
                return;
            }

            new OptionsClearWindow() { Owner = this.Owner }.ShowDialog();
        }

        private void StackPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ctrl+right-click toggles the clear button; a state other than Hidden, such as
            // Collapsed, becomes Hidden first.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (btnOptionsClear.Visibility == Visibility.Hidden)
                {
                    btnOptionsClear.Visibility = Visibility.Visible;
                }
                else
                {
                    btnOptionsClear.Visibility = Visibility.Hidden;
                }
            }
        }

        private void PrintOption_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Needs the print item to be selected and both Ctrl and Shift held (other modifiers
            // may also be down) before the static ShowADCheck on PrefPanel_15_DB is called.
            if (m_item != null && m_item.Name == "tviPrint" && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                PrefPanel_15_DB.PrintOptionControl.ShowADCheck();
            }
        }

        // 직원ID별 설정 Label Click event (각 설정view 보여주기)
        private void LblPC_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The right-click is passed on with the same event args to the visible per-employee
            // panel; nothing happens before that column has shown a panel.
            if (m_activePanel[0] == null)   // 직원ID별설정 메뉴가 하나도 없으면 null -> 보이지 않게
                return;

            m_activePanel[0].RaiseEvent(e);
        }


        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // The restore runs between stopping and restarting the observer of the main window's
            // backup manager.
            m_mainWin.mainSettingsBackupManager.StopObserver();
            m_mainWin.mainSettingsBackupManager.Restore(false);
            m_mainWin.mainSettingsBackupManager.StartObserver();
        }

        #endregion

        #region Public 함수(methods)

        /// <summary>
        /// 설정창의 사이즈를 배율값에 따라 조절하기 위해 ScrollViewr MaxHeight값 설정하는 메서드
        /// </summary>
        private void SetScrollViewerMaxHeight()
        {
            // The DPI is turned into a scale against 96; for example, 144 dpi gives 1.5 and a
            // MaxHeight of 900 / 1.5 = 600. At 96 dpi or below, the height stays 900.
            double pixelsPerDip = GetDisplayScaleFactorY(this) / 96;
            if (pixelsPerDip > 1)
            {
                optionScrollViewer.MaxHeight = 900 / pixelsPerDip;
            }
            else
            {
                optionScrollViewer.MaxHeight = 900;
            }
        }
        /// <summary>
        /// Returns the Y-axis DPI of the display that a window is on. 
        /// Ex) 150% -> 144 | 100% -> 96
        /// </summary>
        private double GetDisplayScaleFactorY(Window window)
        {
            // 96 is the value at 100% scaling.
            double dpiValue = 96.0;
            // Windows 8.1 is version 6.3, the first where shcore provides SetProcessDpiAwareness
            // and GetDpiForMonitor.
            bool isupper = IsWindows81OrLater();
            if (isupper == true)
            {
                // The process is made per-monitor aware for the query and set back to unaware
                // afterwards; the return codes are ignored.
                SetProcessDpiAwareness(PROCESS_DPI_AWARENESS.Process_Per_Monitor_DPI_Aware);
            }
            if (isupper == true)
            {
                uint dpiX, dpiY;
                // Flag 2 is MONITOR_DEFAULTTONEAREST, so the monitor nearest the window is
                // returned even when it is not the primary one.
                IntPtr primaryMonitor = MonitorFromWindow(new WindowInteropHelper(window).Handle, 0x00000002);

                // dpiType 0 requests the effective DPI; only the vertical value is used.
                GetDpiForMonitor(primaryMonitor, 0, out dpiX, out dpiY);

                dpiValue = dpiY;
            }
            else
            {
                // Before 8.1, a single system-wide DPI is read from the screen device context,
                // which is released right afterwards.
                IntPtr dtx = GetDC(IntPtr.Zero);
                dpiValue = GetDeviceCaps(dtx, OptionsWindow.LOGPIXELSY);
                ReleaseDC(IntPtr.Zero, dtx);
            }
            if (isupper == true)
            {
                SetProcessDpiAwareness(PROCESS_DPI_AWARENESS.Process_DPI_Unaware);
            }

            return dpiValue;
        }

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        #endregion
        #region Per monitor DPI

        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, UInt32 dwFlags);

        [DllImport("Shcore.dll")]
        private static extern Int32 GetDpiForMonitor(IntPtr hMonitor, Int32 dpiType, out UInt32 dpiX, out UInt32 dpiY);

        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(PROCESS_DPI_AWARENESS value);
        /// <summary>
        /// The values match the Win32 PROCESS_DPI_AWARENESS enumeration that SetProcessDpiAwareness
        /// expects.
        /// </summary>
        public enum PROCESS_DPI_AWARENESS
        {
            Process_DPI_Unaware = 0,
            Process_System_DPI_Aware = 1,
            Process_Per_Monitor_DPI_Aware = 2
        }

        /// <summary>
        /// True for any version with major above 6 or 6.3 and above; for example, 6.1 gives false
        /// while 6.3 and 10.0 give true.
        /// </summary>
        private bool IsWindows81OrLater()
        {
            var version = Environment.OSVersion.Version;
            return version.Major > 6 || (version.Major == 6 && version.Minor >= 3);
        }

        #endregion
    }
}
