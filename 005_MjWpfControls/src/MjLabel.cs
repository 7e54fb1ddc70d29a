using System.Windows.Controls;

namespace MjWpfControls
{
    /// <summary>입력 상자 앞에 붙는 제목 글자(Text).</summary>
    public class MjLabel : TextBlock
    {
    }
}
