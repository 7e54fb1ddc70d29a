using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MjWpfControls
{
    /// <summary>
    /// 입력 상자. 사용자가 고친 내용은 IsModified로 알 수 있고(코드에서 넣은 값은 표시하지 않음),
    /// IsOverCompSn을 정하면 사업자/주민번호 입력 규칙으로 글자를 거른다.
    /// </summary>
    public class MjTextBox : TextBox
    {
        // null: 사업자번호 규칙 없음. false: 숫자와 '-'만, true: 영문+숫자와 '-'.
        private bool? m_overCompSn;

        /// <summary>사용자가 입력해서 내용이 바뀌었는지. 저장한 쪽에서 false로 되돌린다.</summary>
        public bool IsModified { get; set; }

        /// <summary>사업자번호 입력 규칙: false는 숫자만, true는 영문+숫자(해외/긴 번호).</summary>
        public bool IsOverCompSn
        {
            get { return m_overCompSn == true; }
            set { m_overCompSn = value; }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // 키보드 포커스가 있을 때 바뀐 것만 사용자의 입력으로 본다(코드에서 Text를 넣는 경우 제외).
            if (IsKeyboardFocusWithin)
                IsModified = true;
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (m_overCompSn.HasValue && !TextRules.IsCompSnText(e.Text, m_overCompSn.Value))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// 내용이 비어 있으면 "_name을(를) 입력하세요." 를 알리고 이 상자로 포커스를 옮긴 뒤 true.
        /// </summary>
        public bool IsEmptyControl(string _name)
        {
            if (TextRules.IsBlank(Text) == false)
                return false;

            MessageBox.Show(TextRules.EmptyInputMessage(_name), "입력 확인", MessageBoxButton.OK, MessageBoxImage.Information);
            Focus();
            return true;
        }
    }
}
