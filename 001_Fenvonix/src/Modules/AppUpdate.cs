using System.Windows;
using MjWpfForms;
using ZalneVia;

namespace Fenvonix.Modules
{
	internal class AppUpdate
	{
		/// <summary>
		/// 최신버전 업데이트 윈도우 표시
		/// </summary>
		/// <param name="_owner">상위 윈도우</param>
		/// <param name="_isAsk">업데이트 확인대화창 표시여부</param>
		/// <returns>확인: true, 취소: false</returns>
		public bool ShowUpdateWindow(Window _owner, bool _isAsk)
		{
			// When asked, answering No cancels before the update window opens.
			if (_isAsk == true)
			{
				if (MsgBox.ShowYesNo("정말 최신버전으로 업데이트 하시겠습니까?", "최신버전 업데이트", true) == MessageBoxResult.No)
					return false;
			}

			VersionUpdateWindow win = new VersionUpdateWindow("charpospro_setup");
			// Without an owner the dialog centres on the screen instead of over the owner.
			if (_owner != null)
				win.Owner = _owner;
			else
				win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			bool? result = win.ShowDialog();

			// ShowDialog returns null or false on cancel; only an explicit true counts as
			// confirmed.
			if (result != true)
				return false;
			else
				return true;
		}
	}
}
