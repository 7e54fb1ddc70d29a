/*
 * A WPF user control that lets the user pick one record, or several, by name and keeps the picked
 * code in the hidden txtCode box, a display code in txtCode1 and an optional detail text in
 * txtNameSub. FindTypes selects an IFindBox implementation, created lazily once per control, that
 * supplies the find parameters, the modal find window, name lookup by code and the mapping of a
 * chosen row to code and name. DoFind calls Finding, which calls ShowFindWindow; the returned
 * table fills the Result properties and the text boxes, and then AfterFind is raised. An empty
 * txtCode means nothing is selected, so every writer clears txtCode before changing the name box
 * and writes the code last; otherwise txtName_TextChanged would treat the write as a user edit and
 * drop the selection. m_lastFindCode and m_lastFindName keep the last confirmed pick, which is
 * restored on focus loss when IsRequired is set.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvonix.UserControls
{
    /// <summary>
    /// FindBox.xaml에 대한 상호 작용 논리
    /// </summary>
    [DefaultEvent("AfterFind")]
    public partial class FindBox : UserControl
    {
        #region Propertys
        public int ccode = -1;
        public int scode = -1;

        /// <summary>
        /// 검색 후 이벤트를 호출한다. (bool succ)
        /// </summary>
        public event AfterFindEventHandler AfterFind;
        /// <summary>
        /// Raised with 0 by DoFind when Enter is pressed while a code is already selected, so the
        /// host can react without a new search.
        /// </summary>
        public event ReTryEnterKeyDownEventHandler ReTryEnterKeyDown;
        /// <summary>
        /// succ is true after a completed selection in DoFind, and false when the user empties a
        /// name box that had a selection.
        /// </summary>
        public delegate void AfterFindEventHandler(object sender, bool succ);
        public delegate void ReTryEnterKeyDownEventHandler(object sender, int extra1);

        /// <summary>
        /// Only the members with a case in LoadInterfaceFindBox get a finder; None, StoreHouses,
        /// CustomerContact, AcntCode and Category leave m_intfFindBox null, so Finding returns
        /// false without opening a window.
        /// </summary>
        public enum FindBoxFindType : int
        {
            None = 0,
            Offices = 1,
            StoreHouses = 2,
            Employees = 3,
            Customers = 4,
            Product = 5,
            CreditCard = 6,
            Bankbook = 7,
            CashBookAcnt = 8,
            CustomerContact = 9,
            Depart = 10,
            Slip = 11,
            AcntCode = 12,
            CashBookSubCode = 13,
            Category = 14,
            CustomerOffices = 15,
            CustomerCar = 16,
            FixPreset = 17,
            Insurance = 18,
            FixSetting = 19,
        }

        /// <summary>
        /// 검색을 진행중인지 여부
        /// </summary>
        [Description("검색을 진행중인지 여부"), Category("Mj")]
        public bool IsFinding
        {
            // True only while Finding runs, including the whole time its modal window is open; the
            // finally block in Finding resets it.
            get { return m_isFinding; }
        }

        /// <summary>
        /// 검색할 자료 종류
        /// </summary>
        [Description("검색할 자료 종류"), Category("Mj")]
        public FindBoxFindType FindTypes { get; set; }

        /// <summary>
        /// 다중컬럼결과 코드 컬럼명
        /// </summary>
        [Description("다중컬럼결과 코드 컬럼명"), Category("Mj")]
        public string ResultMutiCodeColumnName { get; set; } = "code";

        /// <summary>
        /// 검색창에 넘길 매개변수들
        /// </summary>
        [Browsable(false)]
        public FindWindowParamsBase Parms { get; set; }

        /// <summary>
        /// 검색결과 DataRow
        /// </summary>
        [Browsable(false)]
        public DataRow ResultDataRow { get; private set; }

        /// <summary>
        /// 검색결과 DataTable
        /// </summary>
        [Browsable(false)]
        public DataTable ResultDataTable { get; private set; }

        /// <summary>
        /// 원래 멀티결과 DataTable(원래 2개이상일 경우 기존값 DataTable에 1줄로 나옴)
        /// </summary>
        [Browsable(false)]
        public DataTable ResultDataTable_Real { get; private set; }

        /// <summary>
        /// 검색결과 멀티결과
        /// </summary>
        [Browsable(false)]
        public string ResultMutiCode { get; private set; }

        /// <summary>
        /// 엔터키와 상하방향키를 눌렀을때 Tab처리 여부
        /// </summary>
        [Description("엔터키와 상하방향키를 눌렀을때 Tab처리 여부"), Category("Mj")]
        public bool EnterMoveNextControl { get; set; }

        bool m_isHideCode = false;
        /// <summary>
        /// 코드를 숨길지 여부
        /// </summary>
        [Description("코드를 숨길지 여부"), Category("Mj")]
        public bool IsHideCode
        {
            get { return m_isHideCode; }
            // Only the display code box is hidden; txtCode still holds the selected code, and
            // Hidden keeps the box's layout space.
            set
            {
                m_isHideCode = value;
                if (m_isHideCode)
                {
                    this.txtCode1.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.txtCode1.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 필수 입력인지 여부. 즉 필수일 경우 빈값을 허용안함. 이 값을 true로 설정 후 공란 입력시 이전값으로 되돌아 갑니다.
        /// </summary>
        [Description("필수 입력인지 여부. 즉 필수일 경우 빈값을 허용안함. 이 값을 true로 설정 후 공란 입력시 이전값으로 되돌아 갑니다."), Category("Mj")]
        [DefaultValue(false)]
        public bool IsRequired { get; set; }

        /// <summary>
        /// 텍스트값을 구하거나 설정합니다.
        /// </summary>
        [Description("텍스트값을 구하거나 설정합니다."), Category("Mj")]
        public string Text
        {
            get { return txtName.Text; }
            // txtCode is cleared before the name is written, so the text-changed handler takes its
            // early return; setting Text always leaves the control with no selected code.
            set
            {
                txtCode.Text = string.Empty;
                txtCode1.Text = string.Empty;                
                txtName.Text = value;
                // An empty value also forgets the last pick, so an IsRequired box will not bring
                // the old code back on focus loss.
                if (value == string.Empty)
                {
                    m_lastFindName = string.Empty;
                    m_lastFindCode = string.Empty;
                }
            }
        }

        bool m_isShowDetail = false;
        /// <summary>
        /// 상세 내역 표기할지 여부
        /// </summary>
        [Description("상세 내역 표기할지 여부"), Category("Mj")]
        public bool IsShowDetail
        {
            get { return m_isShowDetail; }
            // Exactly one of txtName and txtNameSub is visible, and the methods below read from,
            // focus and colour whichever box this field selects.
            set
            {
                m_isShowDetail = value;
                if (m_isShowDetail)
                {
                    this.txtNameSub.Visibility = Visibility.Visible;
                    this.txtName.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.txtNameSub.Visibility = Visibility.Hidden;
                    this.txtName.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 상세 텍스트값을 구하거나 설정합니다.
        /// </summary>
        [Description("상세 텍스트값을 구하거나 설정합니다."), Category("Mj")]
        public string TextDetail
        {
            get { return txtNameSub.Text; }
            // Same order as the Text setter: the code is cleared first, so the new detail text
            // never counts as a user edit.
            set
            {
                txtCode.Text = string.Empty;
                txtCode1.Text = string.Empty; 
                txtNameSub.Text = value;
                if (value == string.Empty)
                {
                    m_lastFindName = string.Empty;
                    m_lastFindCode = string.Empty;
                }
            }
        }

        bool m_isHideBtn = false;

        /// <summary>
        /// 검색버튼 감출지 여부
        /// </summary>
        [Description("검색버튼 감출지 여부"), Category("Mj")]
        public bool IsBtnHidden
        {
            get { return m_isHideBtn; }
            // When the buttons are shown, the multi-select button replaces the single one only if
            // Parms is already set and allows multi-select; with Parms still null the single
            // button is shown.
            set
            {
                m_isHideBtn = value;
                if (m_isHideBtn)
                {
                    this.btnSearch.Visibility = Visibility.Hidden;
                    this.btnSearch_Mutil.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (Parms != null && Parms.IsAllowMultiSelect)
                    {
                        this.btnSearch_Mutil.Visibility = Visibility.Visible;
                        this.btnSearch.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.btnSearch.Visibility = Visibility.Visible;
                        this.btnSearch_Mutil.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// 검색결과 코드번호
        /// </summary>
        [Browsable(false)]
        public string Code { get { return txtCode.Text; } }
        #endregion

        /// <summary>
        /// Created on the first call to LoadInterfaceFindBox and kept; changing FindTypes
        /// afterwards does not replace it.
        /// </summary>
        IFindBox m_intfFindBox;
        /// <summary>
        /// Owner for the find and edit dialogs; it stays null until UserControl_Loaded runs.
        /// </summary>
        System.Windows.Window m_parentWindow;

        /// <summary>
        /// Last confirmed name and code, written by SetTextCode, FindNameByCode and a successful
        /// DoFind, and cleared by ClearTextAndCode and by setting Text or TextDetail to empty.
        /// </summary>
        string m_lastFindName = string.Empty;
        string m_lastFindCode = string.Empty;

        bool m_isFinding = false; // DoFind ==> Finding 상태 체크
        /// <summary>
        /// Set by a right-button press and consumed by the next keyboard focus, so a right click
        /// does not select all the text.
        /// </summary>
        bool m_isRigtClick = false;

        public BizMode bizmode;
        public bool isGetByBarcode = false;
        public bool isSearchProduct = false;

        /// <summary>
        /// ResultMutiCode starts empty because Finding and SetMutiTextBox compare it with
        /// string.Empty.
        /// </summary>
        public FindBox()
        {
            InitializeComponent();
            this.EnterMoveNextControl = true;
            this.ResultMutiCode = string.Empty;
        }

        void LoadInterfaceFindBox()
        {
            // The early return makes the finder a one-time choice.
            if (m_intfFindBox != null) { return; }

            switch (FindTypes)
            {
                case FindBoxFindType.Offices:
                    m_intfFindBox = new OfficesTable.DataFind();
                    break;
                case FindBoxFindType.Employees:
                    m_intfFindBox = new EmployeesTable.DataFind();
                    break;
                case FindBoxFindType.Customers:
                    m_intfFindBox = new CustomersTable.DataFind();
                    break;
                case FindBoxFindType.Product:
                    m_intfFindBox = new ProductTable.DataFind();
                    break;
                case FindBoxFindType.Depart:
                    m_intfFindBox = new DepartTable.DataFind();
                    break;
                case FindBoxFindType.Slip:
                    m_intfFindBox = new RecvPayTable.DataFind();
                    break;
                case FindBoxFindType.CustomerOffices:
                    m_intfFindBox = new CustomerOfficesTable.DataFind();
                    break;
                case FindBoxFindType.CustomerCar:
                    m_intfFindBox = new CustomerCarTable.DataFind();
                    break;
                case FindBoxFindType.FixPreset:
                    m_intfFindBox = new FixPresetTable.DataFind();
                    break;
                case FindBoxFindType.Insurance:
                    m_intfFindBox = new InsuranceTable.DataFind();
                    break;
                case FindBoxFindType.FixSetting:
                    m_intfFindBox = new FixSettingTable.DataFind();
                    break;
                case FindBoxFindType.CashBookAcnt:
                    m_intfFindBox = new CashBookAccountsTable.DataFind();
                    break;
                case FindBoxFindType.CashBookSubCode:
                    m_intfFindBox = new CashBookSubCodeTable.DataFind();
                    break;
                case FindBoxFindType.CreditCard:
                    m_intfFindBox = new CreditCardTable.DataFind();
                    break;
                case FindBoxFindType.Bankbook:
                    m_intfFindBox = new BankbookTable.DataFind();
                    break;
                default:
                    break;
            }
        }

        #region Event

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the Loaded handlers before the setup below, which runs once with the property
            // values known at that point.
            this.RemoveRoutedEventHandlers(UserControl.LoadedEvent);

            LoadInterfaceFindBox();

            // Reapplies the detail/name visibility from the field, since IsShowDetail may have
            // been set before the template parts were in their final state.
            if (m_isShowDetail)
            {
                this.txtName.Visibility = Visibility.Hidden;
                this.txtNameSub.Visibility = Visibility.Visible;
            }
            else
            {
                this.txtName.Visibility = Visibility.Visible;
                this.txtNameSub.Visibility = Visibility.Hidden;
            }


            m_parentWindow = Window.GetWindow(this);

            if (Parms != null)
            {
                if (Parms.IsAllowMultiSelect)
                {
                    this.btnSearch_Mutil.Visibility = Visibility.Visible;
                    this.btnSearch.Visibility = Visibility.Hidden;
                    // In multi-button-only mode the name and code boxes are hidden, leaving only
                    // the multi-select button; m_isHideCode is set so that SetMutiTextBox does not
                    // show txtCode1 again.
                    if (Parms.IsMultiButtonOnly)
                    {
                        if (m_isShowDetail == false)
                        {
                            this.txtName.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.txtNameSub.Visibility = Visibility.Hidden;
                        }                        
                        this.txtCode1.Visibility = Visibility.Hidden;
                        m_isHideCode = true;
                    }
                }
                else
                {
                    this.btnSearch_Mutil.Visibility = Visibility.Hidden;
                    this.btnSearch.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// While Finding runs, the modal window takes focus, so the restore is skipped.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_isFinding) { return; }

            // Example: the user picks code 12, then types over the name, which clears txtCode;
            // leaving the control restores code 12 and its name when IsRequired is true.
            if (txtCode.Text == string.Empty && this.IsRequired && m_lastFindCode != string.Empty)
            {
                this.SetTextCode(m_lastFindCode, m_lastFindName);
            }
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Alt + i key
            if (e.Key == Key.System && e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.I)
            {
                // With no selected code GetCodeToInt returns 0, and ShowEditWindow then does
                // nothing.
                this.ShowEditWindow(this.GetCodeToInt(0));
                e.Handled = true;
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Passing true forces the find window to open even when a code is already selected,
            // which plain Enter or Tab would not do.
            this.DoFind(true);
            // Parms may still be null here.
            if(Parms != null && Parms.IsMultiButtonOnly)
            {
                btnSearch_Mutil.Focus();
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Before load, in the designer, or when no code is selected, the change is not an edit
            // of a selection; programmatic writers rely on this by clearing txtCode first.
            if (!this.IsLoaded || DesignerProperties.GetIsInDesignMode(this) || txtCode.Text == string.Empty)
            {
                if (txtCode.Text == string.Empty)
                {
                    // Keeping ResultMutiCode only while a code exists means the next search does
                    // not preselect stale multi results.
                    ResultMutiCode = string.Empty;
                }
                return;
            }
            // A user edit of a selected name drops the selection, so the box returns to an
            // unselected state until the next search.
            this.txtCode.Text = string.Empty;
            this.txtCode1.Text = string.Empty;
            this.ResultDataRow = null;
            this.ResultDataTable = null;

            this.SetMutiTextBox();
            //다중건 조회후 이전 검색 필드 지우는 과정에서 이전 이벤트 발생하여 계속 Founction이 불렸던 에러 보정
            if (sender is TextBox t)
            {
                // AfterFind(false) is raised only when the box has been emptied, not on every
                // keystroke.
                if (t.Text == "" && AfterFind != null)
                    AfterFind(this, false);
            }
        }

        private void txtName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int moveFocusResult = 0;

            // Enter is marked handled so the TextBox does not process it; Tab is not, so normal
            // tab navigation still follows a successful DoFind.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (e.Key == Key.Return) { e.Handled = true; }
                // When the search is cancelled or returns nothing, DoFind has already refocused
                // the box, and focus does not move.
                if (this.DoFind() == false) { return; }
            }

            if (this.EnterMoveNextControl)
            {
                switch (e.Key)
                {
                    case Key.Return:
                    case Key.Down:
                        moveFocusResult = 1;
                        break;
                    case Key.Up:
                        moveFocusResult = -1;
                        break;
                }
            }
            var tmpTxt = txtName;
            // Inside an element named fbBNote (the grandparent of txtName), arrow and Enter
            // navigation is turned off.
            if (((tmpTxt.Parent as FrameworkElement)?.Parent as FrameworkElement)?.Name == "fbBNote")
            {
                moveFocusResult = 0;
            }

            if (moveFocusResult != 0)
            {
                e.Handled = true;
                if (moveFocusResult == 1)
                {
                    // Focus moves from whichever box is visible, so traversal starts from the
                    // control the user actually sees.
                    if(m_isShowDetail == false)
                    {
                        this.txtName.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                    else
                    {
                        this.txtNameSub.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
                else
                {
                    if (m_isShowDetail == false)
                    {
                        this.txtName.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        this.txtNameSub.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                }
            }
        }

        private void txtName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (m_isRigtClick)
            {
                m_isRigtClick = false;
                return;
            }

            ((TextBox)sender).SelectAll();
        }

        private void txtName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click only focuses the box and is marked handled, so the caret is not
            // placed and the SelectAll from the focus handler survives.
            if (((TextBox)sender).IsKeyboardFocusWithin == false)
            {
                try
                {
                    ((TextBox)sender).Focus();
                    e.Handled = true;
                }
                catch (Exception ex2)
                {
                    // A failure to focus is only written to the console; the click then goes
                    // through normally.
                    Console.WriteLine(string.Format("txtName_PreviewMouseLeftButtonDown : {0}", ex2.Message));
                }
            }
        }

        #endregion

        public int GetCodeToInt(int _defaultValue = 0)
        {
            if (txtCode.Text == string.Empty) { return _defaultValue; }
            // int.Parse throws FormatException for non-numeric text and OverflowException outside
            // the int range.
            return int.Parse(txtCode.Text);
        }

        public void SetTextCode(string _code, string _name)
        {
            // Order matters: the code is cleared first so setting the name does not count as an
            // edit, and it is written last so the selection holds.
            this.txtCode.Text = string.Empty;
            this.txtName.Text = _name;
            // FindDetail_Main returns text only for Bankbook, so for other find types the detail
            // box becomes empty.
            this.txtNameSub.Text = FindDetail_Main(_code, _name);
            this.txtCode.Text = _code;
            this.txtCode1.Text = FindCode1_Main(_code);

            // Only ResultDataTable and ResultDataRow are cleared; ResultDataTable_Real keeps any
            // earlier multi result.
            this.ResultDataRow = null;
            this.ResultDataTable = null;

            m_lastFindName = _name;
            m_lastFindCode = _code;
        }

        public void SetTextCode(object _code, object _name)
        {
            // Calls ToString on both values, so a null argument throws NullReferenceException.
            SetTextCode(_code.ToString(), _name.ToString());
        }

        /// <summary>
        /// The name comes from the finder using the given database, while the display code from
        /// FindCode1_Main and the detail text use GVar.Db.
        /// </summary>
        public void FindNameByCode(string _code, ZalneVia.DB.Database _db)
        {
            // An empty or null code resets every box and all remembered state, the same as an
            // explicit clear.
            if (string.IsNullOrEmpty(_code))
            {
                txtCode.Text = string.Empty;
                txtName.Text = string.Empty;
                txtNameSub.Text = string.Empty;
                txtCode1.Text = string.Empty;
                ResultDataRow = null;
                ResultDataTable = null;
                m_lastFindName = string.Empty;
                m_lastFindCode = string.Empty;
                return;
            }

            if (m_intfFindBox == null)
            {
                LoadInterfaceFindBox();
            }

            string name = m_intfFindBox.GetNameByCode(_code, _db);
            txtCode.Text = string.Empty;
            txtName.Text = name;
            txtNameSub.Text = FindDetail_Main(_code, name);
            txtCode.Text = _code;
            txtCode1.Text = FindCode1_Main(_code);
            ResultDataRow = null;
            ResultDataTable = null;
            m_lastFindName = name;
            m_lastFindCode = _code;
        }

        /// <summary>
        /// Returns false only when a search window was opened and produced no selection; a selected
        /// code without the button, an isSearchProduct box, and a successful search all return
        /// true.
        /// </summary>
        public bool DoFind(bool bSeachBtn = false)
        {
            string code;
            string text;
            string name = string.Empty;

            if (string.IsNullOrEmpty(this.txtCode.Text) == false)
            {
                if (bSeachBtn == false)
                {
                    // Keyboard.IsKeyDown reads the live key state, so a Tab press or a
                    // programmatic call does not raise ReTryEnterKeyDown.
                    if (Keyboard.IsKeyDown(Key.Return))
                    {
                        if (ReTryEnterKeyDown != null)
                        {
                            ReTryEnterKeyDown(this, 0);
                        }
                    }                
                    return true;
                }
            }
            else
            {
                // The find text is taken from the visible box; if a code is selected and the
                // button was pressed, name stays empty and the window opens with empty find text.
                if (m_isShowDetail == false)
                {
                    name = txtName.Text;
                }
                else
                {
                    name = txtNameSub.Text;
                }
            }

            if (isSearchProduct == false)
            {
                // Finding's out parameters are code then name, so the local text receives the
                // record code and the local code receives the display name.
                if (Finding(name, out text, out code))
                {
                    ResultMutiCode = "";
                    if (ResultDataTable_Real.Rows.Count > 1)
                    {
                        int i = 0;
                        i = ResultDataTable_Real.Rows.Count;
                        i = i - 1;
                        // Example: three rows whose first name is Alpha give "Alpha외2건", the first
                        // name plus the count of extra rows.
                        code = code + "외" + (i).ToString() + "건";
                    }
                    // The code is cleared before the name boxes are written, and the text-changed
                    // handler then also empties ResultMutiCode.
                    this.txtCode.Text = string.Empty;
                    this.txtName.Text = code;
                    if (ResultDataTable_Real.Rows.Count > 1)
                    {
                        this.txtNameSub.Text = code;
                    }
                    else
                    {
                        this.txtNameSub.Text = FindDetail_Main(text, code);
                    }

                    if (ResultDataTable_Real.Rows.Count > 1)
                    {
                        // SetMutiCode runs after the text writes, because the text-changed handler
                        // would otherwise wipe the clause it builds.
                        SetMutiCode();
                    }

                    // Writing the code last marks the box as selected; txtCode1 gets the code1
                    // column for Customers and Product, and the raw code otherwise.
                    this.txtCode.Text = text;
                    this.txtCode1.Text = FindCode1_Main(text);

                    m_lastFindName = code;
                    m_lastFindCode = text;

                    if (AfterFind != null)
                    {
                        AfterFind(this, true);
                    }
                }
                else
                {
                    if (m_isShowDetail == false)
                    {
                        txtName.Focus();
                    }
                    else
                    {
                        txtNameSub.Focus();
                    }

                    return false;
                }

                // Recolours the box: green for a multi selection, white for a single one.
                SetMutiTextBox();
            }

            return true;
        }

        bool Finding(string _findText, out string _code, out string _name)
        {
            // ResultDataTable_Real is reset even when the reentrancy guard returns false just
            // below.
            ResultDataTable_Real = null;
            _code = string.Empty;
            _name = string.Empty;

            // Prevents a second window while one is open, for example from a key event delivered
            // during the modal loop.
            if (m_isFinding) { return false; }

            try
            {
                m_isFinding = true;
                if (m_intfFindBox == null) { return false; }
                // Parms is created once and reused, so FindText is overwritten on each search
                // while other settings carry over.
                if (Parms == null) { Parms = m_intfFindBox.GetFindParams(); }

                Parms.FindText = _findText;

                //기존에 있던 내용 살리기
                if (ResultMutiCode != string.Empty)
                {
                    // Passes the previous multi-selection clause to the window so it can start
                    // from the earlier choice.
                    Parms.ResultMutiCode = ResultMutiCode;
                }

                ResultDataTable = ShowFindWindow(Parms);
                if (ResultDataTable == null || ResultDataTable.Rows.Count == 0)
                {
                    ResultDataRow = null;
                    return false;
                }

                // A copy is kept because ResultDataTable is set to null by edits and clears, while
                // DoFind and SetMutiTextBox still need the full row count.
                ResultDataTable_Real = ResultDataTable.Copy();
                ResultDataRow = ResultDataTable.Rows[0];
                // Only the first row sets the code and name; the other rows are reflected through
                // the count suffix and ResultMutiCode.
                m_intfFindBox.SetFindedData(out _code, out _name, this.ResultDataRow);
                return true;
            }
            finally
            {
                m_isFinding = false;
            }
        }

        DataTable ShowFindWindow(FindWindowParamsBase _parms)
        {
            Window wnd = m_intfFindBox.GetFindWindow(_parms);
            // Makes the containing window the owner of the dialog; before load this is null.
            wnd.Owner = m_parentWindow; //FindBox를 포함하고 있는 부모창을 부모창으로 만듭니다                        


            IFindWindow intfFindWindow = wnd as IFindWindow;

            if (intfFindWindow == null)
            {
                MessageBox.Show("IFindWindow형식의 윈도우가 아닙니다.");
                return null;
            }

            bool? res = wnd.ShowDialog();
            // A cancelled or closed dialog (false or null) counts as no result.
            if (res != true) { return null; }

            return intfFindWindow.GetResultTable();
        }

        

        /// <summary>
        /// Focuses the visible name box instead of the control itself, and returns that box's Focus
        /// result.
        /// </summary>
        public bool Focus()
        {
            if (m_isShowDetail == false)
            {
                return this.txtName.Focus();
            }
            else
            {
                return this.txtNameSub.Focus();
            }
        }

        public void ClearTextAndCode()
        {
            // Nothing is done in the designer, or when both the code and name are already empty;
            // txtNameSub is not checked.
            if ((DesignerProperties.GetIsInDesignMode(this) == true) || ((this.txtCode.Text == string.Empty) && (this.txtName.Text == string.Empty)))
            {
                return;
            }

            // Clearing the code first makes the name-change handler take its early return, so no
            // AfterFind(false) is raised for a programmatic clear.
            this.txtCode.Text = string.Empty;
            this.txtCode1.Text = string.Empty;
            this.txtName.Text = string.Empty;
            this.txtNameSub.Text = string.Empty;
            
            m_lastFindName = string.Empty;
            m_lastFindCode = string.Empty;
            this.ResultDataRow = null;
            this.ResultDataTable = null;
        }
        #region 추가기능
        /// <summary>
        /// Green with a hidden display code marks a multi selection; white with a visible code
        /// (unless IsHideCode) marks a single selection or none.
        /// </summary>
        private void SetMutiTextBox()
        {
            //다중검색 결과가 없거나 1일 경우
            if (ResultDataTable == null || ResultDataTable.Rows.Count == 1)
            {
                // ResultDataTable is null but ResultDataTable_Real has several rows after an edit
                // or a clear; txtCode then tells an edited box from one that still holds a
                // selection.
                if (ResultDataTable_Real == null || ResultDataTable_Real.Rows.Count == 1)
                {
                    //코드 숨김 설정이 아닐시 포커스가 사라졌을때 코드가 나타나도록 조치
                    if (!m_isHideCode)
                    {
                        this.txtCode1.Visibility = Visibility.Visible;
                    }
                    if (m_isShowDetail == false)
                    {
                        this.txtName.Background = new SolidColorBrush(Colors.White);
                    }
                    else
                    {
                        this.txtNameSub.Background = new SolidColorBrush(Colors.White);
                    }
                }
                else
                {
                    if (this.txtCode.Text == "")
                    {
                        // Example: after a three-row pick the user types in the box, which clears
                        // txtCode and ResultDataTable, so this branch drops the multi clause and
                        // turns the box white again.
                        ResultMutiCode = "";
                        //코드 숨김 설정이 아닐시 포커스가 사라졌을때 코드가 나타나도록 조치
                        if (!m_isHideCode)
                        {
                            this.txtCode1.Visibility = Visibility.Visible;
                        }
                        if (m_isShowDetail == false)
                        {
                            this.txtName.Background = new SolidColorBrush(Colors.White);
                        }
                        else
                        {
                            this.txtNameSub.Background = new SolidColorBrush(Colors.White);
                        }
                    }
                    else
                    {
                        this.txtCode1.Visibility = Visibility.Hidden;
                        if (m_isShowDetail == false)
                        {
                            this.txtName.Background = new SolidColorBrush(Colors.LawnGreen);
                        }
                        else
                        {
                            this.txtNameSub.Background = new SolidColorBrush(Colors.LawnGreen);
                        }
                    }
                }
            }
            else
            {
                this.txtCode1.Visibility = Visibility.Hidden;
                if (m_isShowDetail == false)
                {
                    this.txtName.Background = new SolidColorBrush(Colors.LawnGreen);
                }
                else
                {
                    this.txtNameSub.Background = new SolidColorBrush(Colors.LawnGreen);
                }
            }
        }

        private void SetMutiCode()
        {
            string sResultMutiCode = string.Empty;
            // Example: rows with codes 3, 7 and 9 in the ResultMutiCodeColumnName column give " in
            // (3,7,9)"; the values are joined as-is, without quotes.
            int RowCnt = ResultDataTable_Real.Rows.Count;
            for (int i = 0; i < RowCnt; i++)
            {
                if (i == (RowCnt - 1))
                {
                    sResultMutiCode = sResultMutiCode + string.Format("{0}", ResultDataTable_Real.Rows[i][ResultMutiCodeColumnName].ToString());
                }
                else
                {
                    sResultMutiCode = sResultMutiCode + string.Format("{0},", ResultDataTable_Real.Rows[i][ResultMutiCodeColumnName].ToString());
                }
            }

            sResultMutiCode = " in (" + sResultMutiCode + ")";

            this.ResultMutiCode = sResultMutiCode;
        }

        private string FindCode1_Main(string _sCode)
        {
            string sCode = string.Empty;

            // Customers and Product show their code1 column; every other type shows the code
            // itself.
            switch (FindTypes)
            {
                case FindBoxFindType.Customers:
                    sCode = FindCode1_Det(_sCode, "customers");
                    break;
                case FindBoxFindType.Product:
                    sCode = FindCode1_Det(_sCode, "product_m");
                    break;
                default:
                    sCode = _sCode;
                    break;
            }

            return sCode;
        }

        private string FindCode1_Det(string _sCode, string _sTableName)
        {
            string sCode = _sCode;

            string sQry = string.Empty;
            DataTable DT = null;

            // Empty or non-numeric codes skip the query and return the input unchanged; the query
            // embeds the parsed number rather than the raw text.
            if (_sCode != "" && _sCode != null && long.TryParse(_sCode, out long nCode))
            {
                //code1 필드는 varchar 형식으로 code 필드는 int 형식으로 구성되어 있음으로
                //비교시 형식 오류가 발생하지 않기위해 ' 묶음을 제거하여 int형식으로 비교되도록 설정
                sQry = "select code1 from " + _sTableName + " where code = " + nCode.ToString();
                DT = GVar.Db.GetDataTable(sQry, true, false);

                if (DT != null && DT.Rows.Count > 0)
                {
                    // When no row matches, the input code is returned; a DBNull value becomes an
                    // empty string.
                    sCode = DT.Rows[0]["code1"].ToString();
                }
            }

            return sCode;
        }

        public void SelectAll()
        {
            this.txtName.SelectAll();
        }

        void ShowEditWindow(int _code)
        {
            // A code of 0 means nothing is selected, so no window opens.
            if (_code == 0) { return; }

            // Only Customers has an edit window here; the business mode comes from Parms when it
            // is a CustomersFindWindow.Params, otherwise BOTH is used.
            if (this.FindTypes == FindBoxFindType.Customers)
            {
                CustomersFindWindow.Params parms = Parms as CustomersFindWindow.Params;

                CustomersSaveWindow wnd = new CustomersSaveWindow(parms == null ? BizMode.BOTH : parms.BizMode, SaveMode.EDIT, false);
                wnd.Code = _code.ToString();
                wnd.Owner = m_parentWindow;
                wnd.ShowDialog();
            }
        }

        private void txtName_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_isRigtClick = true;
        }

        private string FindDetail_Main(string _sCode, string _sName)
        {
            string sCode = string.Empty;
            string sAcntNumber = string.Empty;
            // FindField_Val returns the code itself when no bankbook row matches, so code 5 with
            // no row gives "Name(5)"; the plain name is used only when the lookup result is empty.
            if (FindTypes == FindBoxFindType.Bankbook)
            {
                sAcntNumber = FindField_Val(_sCode, "bankbook", "nidx", "acntnumber");
                if (!string.IsNullOrEmpty(sAcntNumber))
                {
                    sCode = _sName + "(" + sAcntNumber + ")";
                }
                else
                {
                    sCode = _sName;
                }                
            }

            // For every type other than Bankbook this returns an empty string.
            return sCode;
        }

        /// <summary>
        /// Reads one column from the first row whose key column equals the numeric code, using
        /// GVar.Db.
        /// </summary>
        private string FindField_Val(string _sCode, string _sTableName, string _sCodeNm, string _sValue)
        {
            string sReCode = _sCode;

            string s = string.Empty;
            DataTable DT = null;

            // Empty, null or non-numeric codes return the input unchanged without a query, as do
            // numeric codes that match no row.
            if (_sCode != "" && _sCode != null && long.TryParse(_sCode, out long nCode))
            {
                s = "select " + _sValue + " from " + _sTableName + " where " + _sCodeNm + " = " + nCode.ToString();
                DT = GVar.Db.GetDataTable(s, true, false);

                if (DT != null && DT.Rows.Count > 0)
                {
                    sReCode = DT.Rows[0][_sValue].ToString();
                }
            }

            return sReCode;
        }
        #endregion
    }
}
