/*
 * Colours a grid column's text by comparing each value with zero. Once the column sits in a
 * TableView, it adds two format conditions: one for values below 0 and one for values of 0 or
 * above, each using a brush found by resource key. The lookup waits on the dispatcher so that it
 * runs after the column has joined its grid.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Grid;

namespace MjWpfControls.DevExpressBehavior
{
    /// <summary>
    /// 그리드 열의 글자색을 값의 부호로 정한다. 음수는 ForeColorKeyString_MonusValue, 그 밖(0 이상)은
    /// ForeColorKeyString 리소스 키의 색(빈 키면 기본색). 리소스는 그리드가 놓인 창에서 찾는다
    /// (예: Themes/AwDark.xaml의 CC2.FillNegColor).
    /// </summary>
    public class SetColumnOptTextColorBehavior : Behavior<GridColumn>
    {
        public string ForeColorKeyString_MonusValue { get; set; }
        public string ForeColorKeyString { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // XAML이 열을 그리드에 넣은 뒤(창이 그려질 때) 건다.
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(Apply));
        }

        private void Apply()
        {
            GridColumn column = AssociatedObject;
            TableView view = column == null ? null : column.View as TableView;
            // Without a TableView (the column is not yet in a grid, or the grid uses another view
            // type), nothing is added and there is no retry.
            if (view == null)
                return;

            // With the rules Less than 0 and GreaterOrEqual to 0, a value of -3 matches only the
            // first key's brush and 0 matches only the second's.
            AddCondition(view, column.FieldName, ConditionRule.Less, ForeColorKeyString_MonusValue);
            AddCondition(view, column.FieldName, ConditionRule.GreaterOrEqual, ForeColorKeyString);
        }

        private static void AddCondition(TableView _view, string _fieldName, ConditionRule _rule, string _resourceKey)
        {
            // An empty key skips only this rule, so the other sign still gets its colour and this
            // one keeps the default colour.
            if (string.IsNullOrEmpty(_resourceKey))
                return;
            // The lookup climbs the element tree from the view, so the key resolves against the
            // resources of the window that holds the grid. A resource that is not a Brush is
            // ignored like a missing one.
            var brush = _view.TryFindResource(_resourceKey) as Brush;
            if (brush == null)
                return;
            _view.FormatConditions.Add(new FormatCondition
            {
                FieldName = _fieldName,
                ValueRule = _rule,
                Value1 = 0,
                Format = new Format { Foreground = brush },
            });
        }
    }
}
