using System;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace MjWpfControls
{
    /// <summary>
    /// 날짜 한 개를 고르는 상자. EditValue는 날짜(DateTime) 또는 null이고, "yyyy-MM-dd" 글자를 넣어도
    /// 날짜로 받는다. 시각은 버린다. 값이 바뀌면 EditValueChanged(이전 값/새 값)를 알린다.
    /// </summary>
    public class MjDateEdit : DatePicker
    {
        public event EditValueChangedEventHandler EditValueChanged;

        public object EditValue
        {
            get { return SelectedDate.HasValue ? (object)SelectedDate.Value : null; }
            set { SelectedDate = DateRules.ToDate(value); }
        }

        /// <summary>고른 날짜. 비었으면 DateTime.MinValue.</summary>
        public DateTime DateTime
        {
            get { return SelectedDate ?? DateTime.MinValue; }
            set { SelectedDate = value.Date; }
        }

        /// <summary>고른 날짜의 "yyyy-MM-dd" 글자(비었으면 빈 글자).</summary>
        public new string Text
        {
            get { return DateRules.ToText(SelectedDate); }
            set { SelectedDate = DateRules.ToDate(value); }
        }

        public string DateText
        {
            get { return DateRules.ToText(SelectedDate); }
        }

        public string SelectedText
        {
            get { return DateRules.ToText(SelectedDate); }
            set { SelectedDate = DateRules.ToDate(value); }
        }

        public void ToDay()
        {
            SelectedDate = DateTime.Today;
        }

        /// <summary>DB에 넣을 값: 날짜가 없으면 DBNull.Value.</summary>
        public object GetSelectedDateDbNull()
        {
            return SelectedDate.HasValue ? (object)SelectedDate.Value : DBNull.Value;
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);

            object oldValue = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newValue = EditValue;
            if (EditValueChanged != null)
                EditValueChanged(this, new EditValueChangedEventArgs(oldValue, newValue));
        }
    }
}
