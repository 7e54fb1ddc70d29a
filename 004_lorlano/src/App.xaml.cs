using System.Windows;

namespace lorlano
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리 (시작: LoginWindow)
    /// </summary>
    public partial class App : Application
    {
    }
}
