using System.Windows;

namespace Fenvonix
{
    /// <summary>종료 확인창에서 고른 버튼</summary>
    public enum RetunBackupType
    {
        CANCEL,
        EXIT,
        BACKUP
    }

    /// <summary>
    /// 프로그램 종료 확인: [백업 후 종료] / [종료] / [취소].
    /// 백업 전에는 CloseAllWindows 로 열린 창을 모두 닫는다 (이 창은 Tag 로 제외된다).
    /// </summary>
    public partial class MsgBackupWindow : Window
    {
        public delegate void CLOSEALLWINDOWS();

        /// <summary>백업 전에 열린 창을 모두 닫는 호출</summary>
        public event CLOSEALLWINDOWS CloseAllWindows;

        /// <summary>고른 버튼 (창 닫기는 취소)</summary>
        public RetunBackupType m_SelectedButton = RetunBackupType.CANCEL;

        public MsgBackupWindow()
        {
            InitializeComponent();
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            CloseAllWindows?.Invoke();

            if (new DataBackUpWindow { Owner = this }.ShowDialog() != true)
            {
                return;
            }

            m_SelectedButton = RetunBackupType.BACKUP;
            Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            m_SelectedButton = RetunBackupType.EXIT;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_SelectedButton = RetunBackupType.CANCEL;
            Close();
        }
    }
}
