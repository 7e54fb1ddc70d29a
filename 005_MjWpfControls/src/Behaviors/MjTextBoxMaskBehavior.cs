/*
 * Reformats a text box on every change. The text is passed through TextRules.ApplyMask with the
 * mask, the delimiter and the parsed group lengths, and it is written back only when it differs.
 * The handler is attached in OnAttached and removed in OnDetaching, so a detached behavior stops
 * reformatting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace MjWpfControls.Behaviors
{
    /// <summary>
    /// 입력 상자에 마스크를 건다. MaskLength "[6,4,2]"는 묶음 길이(합이 최대 글자 수), MaskDelimiter는
    /// 묶음 사이에 넣는 글자, Mask에 'U'가 있으면 대문자로 바꾼다. TextAlignment는 상자의 글자 정렬.
    /// </summary>
    public class MjTextBoxMaskBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Set while the masked text is written back, so the TextChanged that the write raises
        /// returns at once instead of masking again.
        /// </summary>
        private bool m_applying;

        public string Mask { get; set; }
        public string MaskDelimiter { get; set; }
        public string MaskLength { get; set; }
        public TextAlignment TextAlignment { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TextAlignment = TextAlignment;
            AssociatedObject.TextChanged += OnTextChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.TextChanged -= OnTextChanged;
            base.OnDetaching();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_applying) return;

            TextBox box = AssociatedObject;
            string masked = TextRules.ApplyMask(box.Text, Mask, MaskDelimiter, TextRules.ParseMaskLength(MaskLength));
            if (masked == box.Text) return;

            m_applying = true;
            try
            {
                box.Text = masked;
                // Puts the caret after the last character so that typing continues at the end of
                // the replaced text.
                box.CaretIndex = masked.Length;
            }
            finally { m_applying = false; }
        }
    }
}
