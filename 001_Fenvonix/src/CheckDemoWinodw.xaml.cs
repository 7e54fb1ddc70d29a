/*
 * Shows a dialog when the demo period ends and reports the user's choice through m_iCheckType and
 * DialogResult: 0 for register, 1 for close, 2 for extended. Right-clicking while holding Ctrl,
 * Shift and Alt reveals a password box, which can unlock the extend button. Extending moves the
 * stored use day back and counts extensions up to two. When the dialog type is nonzero, the same
 * gesture shows the PC's MAC address instead.
 */
using ZalneVia;
using MjWpfControls;
using System;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenvonix
{
	/// <summary>
	/// CheckDemoWinodw.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CheckDemoWinodw : Window
	{
		/// <summary>
		/// The caller reads this after ShowDialog returns: 0 for register, 1 for close, 2 for
		/// extended.
		/// </summary>
		public int m_iCheckType { get; set; }

        private string m_imageRoot = @"/Images/";
		/// <summary>
		/// Selects what the hidden key-and-mouse gesture does: 0 shows the password box, any other
		/// value shows the MAC address.
		/// </summary>
		int m_iDialogType;

		public CheckDemoWinodw(int _iDialogType = 0)
		{
			InitializeComponent();
			this.m_iCheckType = 0;
			m_iDialogType = _iDialogType;
		}
		//------------------------------------------------------------------------
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Fenvonix.Modules.ControlsUtil.CenterWindowOnPrimaryScreen(this);
		}

		private void ChangeCultureImage(string cultureName)
		{
			string sImageRoot = GMod.GetCultureImagePath(cultureName);

			// Images are reloaded only when the culture folder changes. The background uses an
			// absolute pack URI, while the button image uses a relative one.
			if (m_imageRoot != sImageRoot)
			{
                m_imageRoot = sImageRoot;
                this.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + sImageRoot + "데모_사용기한종료.jpg")));
                this.imgReg.Source = new BitmapImage(new Uri(sImageRoot + "데모_정품등록.png", UriKind.Relative));
			}
		}

		private void btnReg_Click(object sender, RoutedEventArgs e)
		{
			this.m_iCheckType = 0;
			this.DialogResult = true;
		}

        private void btnDemoExtend_Click(object sender, RoutedEventArgs e)
        {

            // ExtendCnt is stored as text with "0" as the default. int.Parse throws if the stored
            // value is not numeric.
            int extendcnt = int.Parse((GVar.ConfigDB.GetValue("ExtendCnt", "0").ToString()));

            // Stored counts of 0 and 1 allow an extension, so at most two are granted.
            if(extendcnt < 2)
            {
                // UseDay is set to 15 days before today, both in the config store and in the
                // application settings. For example, on the 20th of a month it becomes the 5th.
                DateTime tday = DateTime.Today.AddDays(-15);
                GVar.ConfigDB.SetValue("UseDay", tday.ToString("yyyy-MM-dd"));
                Fenvonix.Properties.Settings.Default.UseDay = tday.ToString("yyyy-MM-dd");
                Fenvonix.Properties.Settings.Default.Save();
                extendcnt++;
                GVar.ConfigDB.SetValue("ExtendCnt", extendcnt.ToString());
                m_iCheckType = 2;
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("이미 2번의 데모기간연장을 하여 불가합니다.", "확인");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Close
			this.m_iCheckType = 1;
			this.DialogResult = true;
		}

		private void Window_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift
				&& (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control
				&& (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
			{
				// shift + control + alt 눌러진상태에서 마우스 오른쪽을 눌렀을때
				if (m_iDialogType == 0)
				{
					// 비밀번호 입력창 보여주기
					this.txtPassword.Visibility = Visibility.Visible;
					this.txtPassword.Focus();
				}
				else
					MsgBox.ShowInformation("PC MAC: " + GVar.MyPC.MacAddress);
			}
		}

		private void txtPassword_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			string sPassWord = string.Empty;
			sPassWord = this.txtPassword.Password;
			// The check runs on every key release. The extend button stays visible only while the
			// box holds exactly the expected text, and any other text hides it again.
			if (sPassWord == "<DEMO_EXTEND_PASSWORD>")
			{
                this.btnDemoExtend.Visibility = System.Windows.Visibility.Visible;
            }
			else
            {
                this.btnDemoExtend.Visibility = System.Windows.Visibility.Collapsed;
            }
		}
	}
}
