/*
 * Static helpers shared by the windows: simulated clicks, finding the control behind a database
 * field name, logical and visual tree searches, Enter and arrow-key focus movement, empty-value
 * checks, radio button index and tag, lookup of an open window, centering, number formatting, and
 * removal of routed event handlers through reflection. Save windows use GetControlByFieldName to
 * put focus on the control for an invalid field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvonix.Modules
{
    /// <summary>
    /// 화면 컨트롤 도구
    /// </summary>
    public static class ControlsUtil
    {
        /// <summary>
        /// 버튼을 누른 것처럼 Click 을 일으킨다 (비활성 버튼은 무시).
        /// </summary>
        public static void PerformClick(this ButtonBase _button)
        {
            if (_button == null || !_button.IsEnabled) return;
            // Raises the routed Click first, then runs the bound Command if it can execute, so
            // both kinds of handler respond.
            _button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, _button));
            if (_button.Command != null && _button.Command.CanExecute(_button.CommandParameter))
                _button.Command.Execute(_button.CommandParameter);
        }

        /// <summary>
        /// 메뉴를 누른 것처럼 Click 을 일으킨다 (비활성 메뉴는 무시).
        /// </summary>
        public static void PerformClick(MenuItem _menu)
        {
            if (_menu == null || !_menu.IsEnabled) return;
            // Menu items only get the routed Click; their Command is not run here.
            _menu.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent, _menu));
        }

        /// <summary>
        /// 필드명에 해당하는 컨트롤: Tag 가 필드명이거나, 이름에서 접두어(txt, cmb, chk ...)와 '_' 를 뺀 것이 필드명과 같은 컨트롤
        /// </summary>
        public static Control GetControlByFieldName(string _fieldName, DependencyObject _root)
        {
            if (string.IsNullOrEmpty(_fieldName) || _root == null) return null;

            // Key ignores underscores and case, so "empl_no" becomes "emplno".
            string key = _fieldName.Replace("_", string.Empty).ToLowerInvariant();
            foreach (Control ctrl in FindLogicalChildren<Control>(_root))
            {
                // First pass: an exact Tag match wins over any name match.
                if (ctrl.Tag is string && (string)ctrl.Tag == _fieldName) return ctrl;
            }
            foreach (Control ctrl in FindLogicalChildren<Control>(_root))
            {
                string name = ctrl.Name ?? string.Empty;
                foreach (string prefix in new[] { "txt", "cmb", "chk", "dtp", "fb", "rdo", "num", "lbl" })
                {
                    // A prefix is stripped only when an uppercase letter follows it, so
                    // "txtEmplNo" becomes "EmplNo", which matches "emplno"; a name such as
                    // "txtname" keeps its prefix.
                    if (name.StartsWith(prefix) && name.Length > prefix.Length && char.IsUpper(name[prefix.Length]))
                    {
                        name = name.Substring(prefix.Length);
                        break;
                    }
                }
                if (name.Replace("_", string.Empty).ToLowerInvariant() == key) return ctrl;
            }
            return null;
        }

        /// <summary>
        /// 거래 형태(매입, 정비, 공통)에 따라 화면 바탕색을 칠한다.
        /// </summary>
        public static void SetDocumentPanelBackground(Panel _panel, BizMode _bizMode, bool _isForce = false)
        {
            // A null panel is ignored, and any unlisted mode gets the default color.
            if (_panel == null) return;

            Color color;
            switch (_bizMode)
            {
                case BizMode.BUY: color = GVar.AppColor.FORM_BUY_COLOR; break;
                case BizMode.SALE: color = GVar.AppColor.FORM_SALE_COLOR; break;
                case BizMode.BOTH: color = GVar.AppColor.FORM_BUYSALE_COLOR; break;
                default: color = GVar.AppColor.FORM_DEFAULT_COLOR; break;
            }
            _panel.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Enter(와 _isArrowKeys 면 위/아래 화살표)로 다음/이전 컨트롤에 포커스를 옮긴다. 옮겼으면 true.
        /// </summary>
        public static bool MyMoveFocus(object _sender, KeyEventArgs _e, bool _isArrowKeys = false)
        {
            var element = _sender as UIElement;
            if (element == null) return false;

            FocusNavigationDirection direction;
            // Enter always moves to the next control. Down and Up count only when arrow keys are
            // enabled, and other keys return false without marking the event handled.
            if (_e.Key == Key.Enter || (_isArrowKeys && _e.Key == Key.Down)) direction = FocusNavigationDirection.Next;
            else if (_isArrowKeys && _e.Key == Key.Up) direction = FocusNavigationDirection.Previous;
            else return false;

            bool moved = element.MoveFocus(new TraversalRequest(direction));
            // The event is marked handled only if focus actually moved.
            if (moved) _e.Handled = true;
            return moved;
        }

        /// <summary>
        /// 값이 비어 있으면 알리고(_isFocus 면 포커스를 옮기고) true
        /// </summary>
        public static bool IsEmptyControl(Control _ctrl, string _title, bool _isFocus = false)
        {
            string text;
            // A combo counts as filled when any item is selected. Other controls are read through
            // a Text property via reflection, and none means empty.
            if (_ctrl is TextBox) text = ((TextBox)_ctrl).Text;
            else if (_ctrl is PasswordBox) text = ((PasswordBox)_ctrl).Password;
            else if (_ctrl is ComboBox) text = ((ComboBox)_ctrl).SelectedIndex < 0 ? string.Empty : "selected";
            else
            {
                PropertyInfo pi = _ctrl.GetType().GetProperty("Text");
                text = pi != null ? Convert.ToString(pi.GetValue(_ctrl)) : string.Empty;
            }

            // Whitespace-only text counts as empty; true means the control is empty.
            if (!string.IsNullOrWhiteSpace(text)) return false;

            MessageBox.Show(string.Format("[{0}]을(를) 입력하세요.", _title));
            if (_isFocus) _ctrl.Focus();
            return true;
        }

        public static int GetRadioButtonCheckedIndex(RadioButton[] _buttons)
        {
            // Returns the first checked index, or -1 when none is checked.
            for (int i = 0; i < _buttons.Length; i++)
            {
                if (_buttons[i].IsChecked == true) return i;
            }
            return -1;
        }

        public static void SetRadioButtonCheckedIndex(RadioButton[] _buttons, int _index)
        {
            // Indexes out of range are ignored.
            if (_index >= 0 && _index < _buttons.Length) _buttons[_index].IsChecked = true;
        }

        /// <summary>
        /// 선택된 라디오 버튼의 Tag (없으면 빈 문자열)
        /// </summary>
        public static string GetCheckedRadioButtonTag(RadioButton[] _buttons)
        {
            int i = GetRadioButtonCheckedIndex(_buttons);
            return (i < 0 || _buttons[i].Tag == null) ? string.Empty : _buttons[i].Tag.ToString();
        }

        /// <summary>
        /// 이미 열려 있는 _type 창 (_tag 를 주면 Tag 도 같은 창)
        /// </summary>
        public static Window GetExistWindow(Type _type, string _tag = null)
        {
            if (Application.Current == null) return null;
            foreach (Window w in Application.Current.Windows)
            {
                if (w.GetType() != _type) continue;
                // The type must match exactly, and Tag is compared as a string, so a null Tag
                // compares as "".
                if (_tag != null && !Equals(Convert.ToString(w.Tag), _tag)) continue;
                return w;
            }
            return null;
        }

        /// <summary>
        /// 화면에 그려진(visual) 자식 중 T 형식 모두
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject _parent) where T : DependencyObject
        {
            if (_parent == null) yield break;
            // Depth-first: each child is yielded before its own descendants.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(_parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(_parent, i);
                if (child is T) yield return (T)child;
                foreach (T c in FindVisualChildren<T>(child)) yield return c;
            }
        }

        /// <summary>
        /// 아직 그려지지 않은 화면에서도 찾도록 논리(logical) 트리로 찾는다.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren_Ver2<T>(DependencyObject _parent) where T : DependencyObject
        {
            // The logical tree also holds elements not yet rendered, which the visual tree lacks.
            return FindLogicalChildren<T>(_parent);
        }

        private static IEnumerable<T> FindLogicalChildren<T>(DependencyObject _parent) where T : DependencyObject
        {
            if (_parent == null) yield break;
            foreach (object o in LogicalTreeHelper.GetChildren(_parent))
            {
                var child = o as DependencyObject;
                // Logical children that are not DependencyObjects, such as plain string content,
                // are skipped.
                if (child == null) continue;
                if (child is T) yield return (T)child;
                foreach (T c in FindLogicalChildren<T>(child)) yield return c;
            }
        }

        /// <summary>
        /// T 형식의 가장 가까운 부모
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject _child) where T : DependencyObject
        {
            DependencyObject parent = _child;
            while (parent != null)
            {
                // The starting element itself is never returned; each step uses the visual parent
                // for Visuals and the logical parent otherwise.
                parent = (parent is Visual) ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
                if (parent is T) return (T)parent;
            }
            return null;
        }

        public static void SetTabStop(Control _ctrl, bool _isTabStop)
        {
            // Sets both the control property and the KeyboardNavigation attached property.
            _ctrl.IsTabStop = _isTabStop;
            KeyboardNavigation.SetIsTabStop(_ctrl, _isTabStop);
        }

        /// <summary>
        /// 마우스로 눌렀을 때 아직 포커스가 없으면 포커스를 주고 내용을 모두 선택한다.
        /// </summary>
        public static void PreviewMouseLeftButtonDownCommon(object _sender, MouseButtonEventArgs _e)
        {
            var ctrl = _sender as Control;
            if (ctrl == null || ctrl.IsKeyboardFocusWithin) return;

            // The first click focuses and selects all text; marking it handled keeps the click
            // from moving the caret. Later clicks, with focus already inside, behave normally.
            _e.Handled = true;
            ctrl.Focus();
            if (ctrl is TextBox) ((TextBox)ctrl).SelectAll();
            else if (ctrl is PasswordBox) ((PasswordBox)ctrl).SelectAll();
        }

        public static void CenterWindowOnPrimaryScreen(Window _window)
        {
            // An automatic size (NaN) falls back to the rendered size.
            double width = double.IsNaN(_window.Width) ? _window.ActualWidth : _window.Width;
            double height = double.IsNaN(_window.Height) ? _window.ActualHeight : _window.Height;
            _window.Left = (SystemParameters.PrimaryScreenWidth - width) / 2;
            _window.Top = (SystemParameters.PrimaryScreenHeight - height) / 2;
        }

        /// <summary>
        /// 숫자를 천 단위 쉼표 문자열로 (숫자가 아니면 그대로)
        /// </summary>
        public static string GetNumComma(object _value)
        {
            double d;
            // Example: 1234567.891 gives "1,234,567.89". Text that does not parse, such as "abc",
            // is returned unchanged, and null gives "".
            if (_value != null && double.TryParse(_value.ToString(), out d)) return d.ToString("#,##0.##");
            return Convert.ToString(_value);
        }

        /// <summary>
        /// _element 에 붙은 _routedEvent 처리기를 모두 뗀다.
        /// </summary>
        public static void RemoveRoutedEventHandlers(this UIElement _element, RoutedEvent _routedEvent)
        {
            // Reads UIElement's non-public handler store; when it or the method below is absent,
            // nothing is removed.
            PropertyInfo storeProperty = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic);
            object store = storeProperty?.GetValue(_element, null);
            if (store == null) return;

            MethodInfo getHandlers = store.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var handlers = getHandlers?.Invoke(store, new object[] { _routedEvent }) as RoutedEventHandlerInfo[];
            if (handlers == null) return;

            foreach (RoutedEventHandlerInfo info in handlers)
                _element.RemoveHandler(_routedEvent, info.Handler);
        }
    }
}
