using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MjWpfControls
{
    /// <summary>
    /// 숫자 입력 상자. 숫자/부호/소수점/쉼표만 받고, Value는 쉼표를 뺀 값(decimal, 비면 0)이다.
    /// 포커스가 없을 때 들어온 값과 입력을 마친 값은 천 단위 쉼표와 DecimalPlaces 자리로 보여준다.
    /// </summary>
    public class MjNumericBox : TextBox
    {
        private bool m_formatting;

        public MjNumericBox()
        {
            DecimalPlaces = -1;
        }

        /// <summary>보여줄 소수 자리. 정하지 않으면(-1) 들어온 소수를 그대로 둔다.</summary>
        public int DecimalPlaces { get; set; }

        /// <summary>사용자가 입력해서 값이 바뀌었는지. 저장한 쪽에서 false로 되돌린다.</summary>
        public bool IsModified { get; set; }

        public decimal Value
        {
            get { return NumberRules.ParseValue(Text); }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!NumberRules.IsNumberInput(e.Text))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!m_formatting)
            {
                if (IsKeyboardFocusWithin)
                    IsModified = true;
                else
                    ApplyFormat();
            }
            base.OnTextChanged(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ApplyFormat();
            base.OnLostKeyboardFocus(e);
        }

        private void ApplyFormat()
        {
            string formatted = NumberRules.Format(Text, DecimalPlaces);
            if (formatted == Text) return;

            m_formatting = true;
            try { Text = formatted; }
            finally { m_formatting = false; }
        }
    }
}
