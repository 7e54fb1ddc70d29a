/*
 * Integer text box that accepts only typed digits and steps its value with the Up and Down keys
 * through NumberRules.StepInteger.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace MjWpfControls
{
    /// <summary>정수 입력 상자. 숫자만 받고 위/아래 화살표 키로 값을 하나씩 올리고 내린다(0 아래로는 안 감).</summary>
    public class NumericUpDownTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                // Any non-digit, including '-', rejects the whole typed text.
                if (c < '0' || c > '9') { e.Handled = true; break; }
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsReadOnly && (e.Key == Key.Up || e.Key == Key.Down))
            {
                // StepInteger clamps at 0 and keeps a leading-zero width, so "05" with Down gives
                // "04". Setting Handled stops the arrow key from moving the caret.
                Text = NumberRules.StepInteger(Text, e.Key == Key.Up ? 1 : -1);
                CaretIndex = Text.Length;
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
