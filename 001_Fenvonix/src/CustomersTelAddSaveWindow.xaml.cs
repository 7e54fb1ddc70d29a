using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix {
    /// <summary>
    /// 거래처 추가 전화번호(전화번호2~4) 입력창 (CustomersSaveWindow 에서 호출)
    /// 저장 버튼은 없고, 닫을 때 입력값을 부모창(addTelNo)에 돌려준다. 부모창의 AssignData 가 telno2~4 에 넣는다.
    /// </summary>
    public partial class CustomersTelAddSaveWindow : Window {

        private CustomersSaveWindow parent;

        public CustomersTelAddSaveWindow(CustomersSaveWindow _parent) {
            InitializeComponent();

            parent = _parent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            txtTelNo2.MaxLength = 20;
            txtTelNo3.MaxLength = 20;
            txtTelNo4.MaxLength = 20;

            txtTelNo2.Text = parent.addTelNo.telNo2;
            txtTelNo3.Text = parent.addTelNo.telNo3;
            txtTelNo4.Text = parent.addTelNo.telNo4;

            txtTelNo2.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            parent.addTelNo.telNo2 = txtTelNo2.Text;
            parent.addTelNo.telNo3 = txtTelNo3.Text;
            parent.addTelNo.telNo4 = txtTelNo4.Text;
        }

        /// <summary>
        /// 옆의 번호를 부모창의 대표 전화번호로 올리고, 원래 대표 번호는 그 자리로 내린다.
        /// </summary>
        private void btnBase_Click(object sender, RoutedEventArgs e) {
            TextBox txt;
            if (sender == btnBase2) txt = txtTelNo2;
            else if (sender == btnBase3) txt = txtTelNo3;
            else txt = txtTelNo4;

            string mainTelNo = parent.txtTelno.Text;
            parent.SetTelNo(txt.Text);
            txt.Text = mainTelNo;
        }
    }
}
