/*
 * Runs a dialog where the user picks which menu commands appear as toolbar buttons, and in what
 * order. On load it reads the semicolon-separated list stored under the config key
 * "ToolbarMenu_ShowItems". It fills List2 with the current toolbar buttons and separators in saved
 * order. It fills List1, through a CollectionViewSource over listItemCollection, with visible leaf
 * menu commands that are not yet shown. Buttons, double-clicks and arrow or Enter keys move the
 * same ListBoxItem objects between the lists, reorder List2, and a search box filters List1 by
 * title. Saving writes List2's item names back to the same key, and clearing writes a default list
 * and rebuilds both lists.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenvonix
{
    /// <summary>
    /// MainToolbarCustomWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainToolbarCustomWindow : Window
    {
        /// <summary>
        /// Only btnClear_Click invokes this, passing an empty string and SaveMode.NONE after the
        /// default list has been stored.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }
        /// <summary>
        /// Config store that is read by MakeCurrentBtnList and written by save and clear, always
        /// under "ToolbarMenu_ShowItems".
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Walked recursively to find candidate commands; toolBarItems is searched for the Button
        /// whose Name is "btn" plus the menu item's Name.
        /// </summary>
        private ItemCollection mainMenuItems;
        private ItemCollection toolBarItems;
        private CollectionViewSource listViewSource;
        /// <summary>
        /// Maps a menu item Name to a display alias; the constructor replaces this initial empty
        /// dictionary with the caller's one.
        /// </summary>
        private Dictionary<string, string> menuItemsALias = new Dictionary<string, string>();
        /// <summary>
        /// Backing store for List1's items, shown through listViewSource; it is a plain List, so
        /// every change needs View.Refresh to appear.
        /// </summary>
        private List<ListBoxItem> listItemCollection;

        /// <summary>
        /// 변경 전 메뉴 리스트
        /// </summary>
        public List<string> mListCopy = new List<string>();
        /// <summary>
        /// 변경 후 메뉴 리스트
        /// </summary>
        public List<string> mListNew = new List<string>();

        /// <summary>
        /// The constructor only stores references; the lists are built in Window_Loaded, once the
        /// view resource can be found.
        /// </summary>
        public MainToolbarCustomWindow(IConfigManager _config, ItemCollection _menuitems, ItemCollection _toolbaritems, Dictionary<string, string> _menualias)
        {
            InitializeComponent();

            m_cfgForm = _config;
            mainMenuItems = _menuitems;
            toolBarItems = _toolbaritems;
            menuItemsALias = _menualias;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This must be set before MakeCurrentBtnList, which assigns its Source and refreshes
            // its View.
            listViewSource = this.FindResource("listViewSource") as CollectionViewSource;
            listItemCollection = new List<ListBoxItem>();
            MakeCurrentBtnList();
            txtFind.Focus();
            
        }
        /// <summary>
        /// Rebuilds both lists from config. For example, "btnmnuA;separator;;btnmnuB" splits to
        /// three tokens, because the empty entry is dropped. List2 then gets button A, a separator
        /// and button B, while List1 gets every other visible leaf command.
        /// </summary>
        private void MakeCurrentBtnList()
        {
            mListCopy.Clear();

            string[] listItems = m_cfgForm.GetValue("ToolbarMenu_ShowItems", string.Empty).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            mListCopy = listItems.ToList();
            // Clearing both collections first lets btnClear_Click call this again without leaving
            // duplicate items.
            listItemCollection.Clear();
            List2.Items.Clear();
            MakeToolbarButtonList1(listItems, mainMenuItems);

           // Looping over the saved names, rather than over the menu, keeps List2 in saved order;
           // each name triggers a full walk of the menu tree.
           for (int i = 0; i < listItems.Length; i++)
           {
                if (listItems[i] == "separator")
                    List2.Items.Add(MakeToolbarSeparator());
                else
                    MakeToolbarButtonList2(listItems, mainMenuItems, listItems[i]);
            }
            listViewSource.Source = listItemCollection;
            // Collapses List1 items the user may not view or use; the refresh that follows applies
            // the change to the view.
            SetAuthorityAtList1(listItems);
            listViewSource.View.Refresh();
        }
        /// <summary>
        /// Descends into submenus so only leaf commands become candidates. A hidden menu skips its
        /// whole subtree, and mnuLoginFree is always left out. Leaves whose "btn"-prefixed name is
        /// already in the saved list are excluded.
        /// </summary>
        private void MakeToolbarButtonList1(string[] show_list, ItemCollection _menuitems)
        {
            MenuItem mnuItem = null;
            
            foreach (var rt in _menuitems)
            {
                // Entries that are not MenuItems, such as separators, give null here and are
                // skipped.
                mnuItem = (rt as Control) as MenuItem;
                if (mnuItem != null)
                {
                    if (mnuItem.Visibility == Visibility.Visible && mnuItem.Name != "mnuLoginFree")
                    {
                        if (mnuItem.HasItems)
                        {
                            MakeToolbarButtonList1(show_list, mnuItem.Items);
                        }
                        else
                        {
                            if (!show_list.Contains("btn" + mnuItem.Name))
                            {
                                CreateListBoxItem(List1, mnuItem);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike MakeToolbarButtonList1, visibility is tested only on leaves, so a visible leaf
        /// under a hidden parent can still match. The item shown is built from the toolbar Button,
        /// not from the menu item.
        /// </summary>
        private void MakeToolbarButtonList2(string[] show_list, ItemCollection _menuitems, string _itemName)
        {
            MenuItem mnuItem = null;

            foreach (var rt in _menuitems)
            {
                mnuItem = (rt as Control) as MenuItem;
                if (mnuItem != null)
                {
                    string mnuName = "btn" + mnuItem.Name;

                    if (mnuItem.HasItems)
                    {
                        MakeToolbarButtonList2(show_list, mnuItem.Items, _itemName);
                    }
                    else
                    {
                        if (mnuItem.Visibility == Visibility.Visible && mnuName == _itemName)
                        {
                            // When no toolbar button has this name, GetButtonByName returns null
                            // and CreateListBoxItem adds nothing.
                            CreateListBoxItem(List2, GetButtonByName(mnuName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Name "separator" is what save writes, and it is the token MakeCurrentBtnList
        /// recognises when it rebuilds List2.
        /// </summary>
        private ListBoxItem MakeToolbarSeparator()
        {
            ListBoxItem _item = new ListBoxItem();
            _item.Height = 25;
            _item.Name = "separator";
            
            Separator separator = new Separator();
            separator.Background = new SolidColorBrush(Color.FromRgb(112, 112, 112));
            _item.Content = separator;
            return _item;
        }
        /// <summary>
        /// The branch is chosen by the target list's Name: List1 items are built from a MenuItem,
        /// and any other list's items from a toolbar Button whose Content is a StackPanel.
        /// </summary>
        private void CreateListBoxItem(ListBox _list, Control obj)
        {
            ListBoxItem _item = new ListBoxItem();
            DockPanel dc_panel = new DockPanel();
            TextBlock tx_title = new TextBlock();
            Image img = new Image();

            Uri uri = null;

            // obj is null when GetButtonByName found no button, so no item is added.
            if (obj == null) return;

            if (_list.Name.Equals("List1"))
            {
                MenuItem mi = obj as MenuItem;
                // The "btn" prefix matches the toolbar button names; the name survives a move to
                // List2 and becomes the saved token.
                _item.Name = "btn" + mi.Name;
                // The Tag carries the authority key that SetAuthorityAtList1 checks.
                _item.Tag = mi.Tag;

                string img_name = string.Empty;
                string img_path = string.Empty;
                if (mi.Icon != null)
                {
                    var values = ((Image)mi.Icon).Source;
                    if (values != null)
                    {
                        // Example: an icon source ending "/Images/Sub/open16.png" gives
                        // "open16.png" and folder "Sub", which becomes "/Images/Sub/open32.png". A
                        // file directly under "Images" gives "/Images/open32.png".
                        string[] value = values.ToString().Split('/');
                        img_name = value[value.Length - 1];
                        if (value[value.Length - 2] != "Images")
                            img_path = value[value.Length - 2];
                    }
                }

                if (img_name != string.Empty)
                    img_name = img_name.Replace("16", "32");

                if (img_name != string.Empty)
                {
                    if (img_path != string.Empty)
                    {
                        img_path = "/Images/" + img_path + "/";
                        uri = new Uri(img_path + img_name, UriKind.Relative);
                    }
                    else
                        uri = new Uri("/Images/" + img_name, UriKind.Relative);
                }
                if (uri != null)
                {
                    img.Source = new BitmapImage(uri);
                }
                else
                {
                    // A default image is used when the menu item has no icon; mnuClose gets its
                    // own image in every case.
                    img.Source = new BitmapImage(new Uri("/Images/메뉴1_32.png", UriKind.Relative));
                }

                if (mi.Name == "mnuClose")
                    img.Source = new BitmapImage(new Uri("/Images/종료_32.png", UriKind.Relative));


                img.VerticalAlignment = VerticalAlignment.Center;
                img.Width = 32;
                img.Height = 32;

                tx_title.VerticalAlignment = VerticalAlignment.Center;
                // A non-empty alias wins over the menu header, and both get a "- " prefix, which
                // search then sees as part of the title.
                if (menuItemsALias.ContainsKey(mi.Name) && menuItemsALias[mi.Name] != string.Empty)
                    tx_title.Text = "- " + menuItemsALias[mi.Name];
                else
                    tx_title.Text = "- " + mi.Header.ToString();

                tx_title.Margin = new Thickness(10, 0, 0, 0);
            }
            else
            {
                Button bn = obj as Button;
                _item.Name = bn.Name;
                _item.Tag = bn.Tag;

                // Takes the first Image, then the first and last TextBlocks. With one TextBlock,
                // or two with equal text, the text shows once; "Open" and "File" give "- Open
                // File".
                var content = bn.Content as StackPanel;
                var stack_img = content.Children.OfType<Image>().FirstOrDefault();
                var textblock_img = content.Children.OfType<TextBlock>().FirstOrDefault();
                var textblock_title = content.Children.OfType<TextBlock>().LastOrDefault();

                var bitmap = stack_img.Source as BitmapImage;

                // The button's own bitmap object is reused rather than reloaded from a path.
                img.Source = bitmap;
                img.Width = 32;
                img.Height = 32;

                tx_title.VerticalAlignment = VerticalAlignment.Center;
                if (textblock_img.Text == textblock_title.Text)
                    tx_title.Text = "- " + textblock_img.Text;
                else
                    tx_title.Text = "- " + textblock_img.Text + " " + textblock_title.Text;

                tx_title.Margin = new Thickness(10, 0, 0, 0);
            }

            dc_panel.Children.Add(img);
            dc_panel.Children.Add(tx_title);

            _item.Content = dc_panel;
            _item.Height = 50;
            // List1 shows listItemCollection through listViewSource, so its items go into that
            // collection instead of List1.Items.
            if(_list.Name.Equals("List1"))
            {
                listItemCollection.Add(_item);
            }
            else
            {
                _list.Items.Add(_item);
            }
        }

        /// <summary>
        /// Linear scan of the toolbar that returns the first Button with this exact Name, or null;
        /// entries that are not Buttons are skipped.
        /// </summary>
        private Button GetButtonByName(string _btnName)
        {
            Button button = null;
            Button rtnButton = null;

            foreach (var rt in toolBarItems)
            {
                button = (rt as Control) as Button;
                if (button != null)
                {
                    if (button.Name == _btnName)
                    {
                        rtnButton = button;
                        break;
                    }
                }
            }
            return rtnButton;
        }
        /// <summary>
        /// Hit-tests the point, then walks visual parents until an element maps to a list item. It
        /// returns null when nothing is hit or when the walk reaches the ListBox itself.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }

                    if (element == source)
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles both arrow buttons: moveRight moves the List1 selection to the end of List2, and
        /// any other sender moves the List2 selection back. The same ListBoxItem instance moves
        /// each way.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Name == "moveRight")
            {
                if (List1.SelectedItem == null)
                    return;
                

                ListBoxItem li = List1.SelectedItem as ListBoxItem;
                listItemCollection.Remove(li);
                List2.Items.Add(li);
                List2.Items.MoveCurrentTo(List2.SelectedItem);
                List2.ScrollIntoView(List2.SelectedItem);
            }
            else
            {
                if (List2.SelectedItem == null)
                    return;

                ListBoxItem li = List2.SelectedItem as ListBoxItem;
                List2.Items.Remove(li);
                // Separators are discarded when moved left, and commands go to the end of
                // listItemCollection, so they lose their original place in List1.
                if ( !isHasSeparator(li))
                {
                    listItemCollection.Add(li);
                    if (List1.Items.Count > 0)
                        List1.ScrollIntoView(List1.Items[List1.Items.Count - 1]);
                }
            }
            // Needed because listItemCollection raises no change notifications.
            listViewSource.View.Refresh();
        }

        private bool isHasSeparator(ListBoxItem _item)
        {
            // Button items hold a DockPanel, so only separator items match here.
            if (_item.Content.GetType() == typeof(Separator))
                return true;

            return false;
        }
        /// <summary>
        /// Each List2 item adds "Name;", so A, a separator and B give "btnmnuA;separator;btnmnuB;"
        /// before the trailing ';' is removed.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string listValue = string.Empty;

            foreach (ListBoxItem li in List2.Items)
            {
                listValue += li.Name + ";";
            }

            // If btnmnuPOSWindow was in the saved list and the user removed it, it is put back at
            // its old index. Find returns null when the name is absent, which IsNullOrEmpty treats
            // as missing.
            if (!string.IsNullOrEmpty(mListCopy.Find(t => t.Equals("btnmnuPOSWindow"))))
            {
                if (string.IsNullOrEmpty(listValue.Split(';').ToList().Find(t => t.Equals("btnmnuPOSWindow"))))
                {
                    mListNew.Clear();
                    // Example: old [A, btnmnuPOSWindow, B] and "A;B;" split to [A, B, ""]. Index 1
                    // gives [A, btnmnuPOSWindow, B, ""], whose joined form keeps one trailing ';'
                    // after trimming; RemoveEmptyEntries drops it on reload.
                    mListNew = listValue.Split(';').ToList();

                    int idx = mListCopy.FindIndex(t => t.Equals("btnmnuPOSWindow"));

                    // When the old index is past the new list's end, the name is appended instead.
                    if (idx >= mListNew.Count)
                        mListNew.Add("btnmnuPOSWindow");
                    else
                    {
                        if (idx < 0)
                            idx = 0;
                        mListNew.Insert(idx, "btnmnuPOSWindow");
                    }

                    listValue = "";

                    foreach (string _menu in mListNew)
                    {
                        listValue += _menu + ";";
                    }
                }
            }

            if (listValue != string.Empty)
                listValue = listValue.Substring(0, listValue.Length - 1) + listValue.Substring(listValue.Length - 1, 1).Replace(";", "");

            m_cfgForm.SetValue("ToolbarMenu_ShowItems", listValue);

            // Setting DialogResult closes the dialog and reports acceptance to the modal caller.
            DialogResult = true;
        }

        private void btnCloseWindow_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void List1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void List1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var _var = e.MouseDevice.DirectlyOver;
            // This only acts when the element under the mouse belongs to a ListBoxItem's template,
            // so a double-click on the scrollbar or empty space does nothing.
            if (_var != null && _var is FrameworkElement)
            {
                if ((_var as FrameworkElement).TemplatedParent is ListBoxItem)
                {
                    moveRight.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
        }
        private void List2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // No hit check is needed here, because moving left with nothing selected returns
            // early.
            moveLeft.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void List1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _key = e.Key;
            switch (_key)
            {
                // Enter or Right moves the selected List1 item to List2.
                case Key.Enter:
                case Key.Right:
                    moveRight.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
            }
        }
        private void List2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _key = e.Key;
            switch (_key)
            {
                // Enter or Left moves the selected List2 item back.
                case Key.Enter:
                case Key.Left:
                    moveLeft.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
            }
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 키 : 설정 저장
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                btnSave.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void moveUp_Click(object sender, RoutedEventArgs e)
        {
            int idx = List2.SelectedIndex;

            if (idx == -1)
                return;

            // The top item cannot move up; the selection follows the moved item so repeated clicks
            // keep moving it.
            if (idx > 0)
            {
                var item = List2.Items[idx];

                List2.Items.RemoveAt(idx);
                List2.Items.Insert(idx - 1, item);

                List2.SelectedIndex = idx - 1;

                List2.Items.MoveCurrentTo(List2.SelectedItem);
                List2.ScrollIntoView(List2.SelectedItem);
            }

        }

        private void moveDown_Click(object sender, RoutedEventArgs e)
        {
            int idx = List2.SelectedIndex;

            if (idx == -1)
                return;

            // The last item cannot move down, mirroring moveUp_Click.
            if (idx + 1 < List2.Items.Count)
            {
                var item = List2.Items[idx];

                List2.Items.RemoveAt(idx);
                List2.Items.Insert(idx + 1, item);

                List2.SelectedIndex = idx + 1;

                List2.Items.MoveCurrentTo(List2.SelectedItem);
                List2.ScrollIntoView(List2.SelectedItem);
            }
        }

        private void List2_Drop(object sender, DragEventArgs e)
        {
            
        }

        private void List2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }
        private void List1_Drop(object sender, DragEventArgs e)
        {

        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo("사용자지정 메뉴를 초기화 하시겠습니까?") == MessageBoxResult.No)
                return;

            // This needs the application's main window to be a MainWindow, which supplies the
            // default list.
            string defaultItemList = (Application.Current.MainWindow as MainWindow).MakeDefaultShowItemList();

            m_cfgForm.SetValue("ToolbarMenu_ShowItems", defaultItemList);

            // The caller is notified after the default is stored and before the lists are rebuilt
            // from it.
            CallerHandler?.Invoke(string.Empty, SaveMode.NONE);

            MakeCurrentBtnList();
        }

        private void btnAddSeparator_Click(object sender, RoutedEventArgs e)
        {
            // Separators always go to the end of List2, and any number may be added.
            List2.Items.Add(MakeToolbarSeparator());
        }

        private void txtFind_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking Enter handled keeps it from reaching other handlers after the search
                // runs.
                e.Handled = true;
                ControlsUtil.PerformClick(btnSearch);
            }
        }

        /// <summary>
        /// View filter that keeps only ListBoxItems that are not collapsed.
        /// </summary>
        private bool FilterCollapsed(object obj)
        {
            var lbi = obj as ListBoxItem;
            
            if (lbi == null || lbi.Visibility == Visibility.Collapsed) return false;
            return true;
        }

        /// <summary>
        /// Every item is first made visible, then items whose title does not contain the text are
        /// collapsed; the view filter then drops collapsed items. An empty search shows all items
        /// except ones hidden by authority, which are collapsed again.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            var _text = txtFind.Text;

            foreach (var listItem in listItemCollection)
            {
                if(listItem.Visibility == Visibility.Collapsed)
                    listItem.Visibility = Visibility.Visible;
            }
            // Re-collapses items lacking authority after the loop above made everything visible.
            SetAuthorityAtList1(null);

            if (_text != string.Empty)
            {
                foreach (var listItem in listItemCollection)
                {
                    // Matching is case-sensitive and includes the "- " prefix, so searching "-"
                    // matches every item.
                    var title = (listItem.Content as DockPanel).Children.OfType<TextBlock>().FirstOrDefault().Text;

                    if (!title.Contains(_text))
                        listItem.Visibility = Visibility.Collapsed;
                }
            }

            listViewSource.View.Filter = FilterCollapsed;
            listViewSource.View.Refresh();
        }

        private void txtFind_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptying the box reruns the search so the full list returns; other edits wait for
            // Enter or the button.
            if (txtFind.Text == string.Empty)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnSearch);
            }
        }

        /// <summary>
        /// Only ever collapses items, never shows them; btnSearch_Click makes items visible before
        /// calling it.
        /// </summary>
        private void SetAuthorityAtList1(string[] _showItemList)
        {
            foreach (var li in listItemCollection)
            {
                if (li != null)
                {
                    var dc_panel = li.Content as DockPanel;
                    var textBlocks = dc_panel.Children.OfType<TextBlock>();
                    var textBlock = textBlocks.FirstOrDefault();
                    
                    // An item is hidden when it has a Tag, the user lacks VIEW_OR_USE authority
                    // for it, and the user is not an admin; items without a Tag stay visible.
                    if (li.Tag != null && !GVar.Auth.CheckAuth(li.Tag.ToString(), AuthorityType.VIEW_OR_USE, false, true, false)
                        && !GVar.Auth.IsAdmin)
                    {
                        li.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
