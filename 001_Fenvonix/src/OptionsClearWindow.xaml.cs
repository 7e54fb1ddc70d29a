/*
 * Lets the logged-in user reset saved settings and restore them from a backup file. Clearing backs
 * up the whole user_config and user_grid_config tables to a timestamped XML file, deletes the
 * current user's rows from the checked tables, then force-closes the owning MainWindow. Restoring
 * reads such an XML file, empties each table and refills it with one multi-row INSERT built from
 * the file. The bRecover flag links a restore to the Close button, which then forces exit too.
 * Owner must be a MainWindow, since both exit paths cast it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using Microsoft.Win32;
using System.IO;
using System.Linq;

namespace Fenvonix
{
	/// <summary>
	/// OptionsClearWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class OptionsClearWindow : System.Windows.Window
	{
		#region Member Variables

		/// <summary>
		/// Per-form settings loaded in the constructor, then handed to the shared load and closing
		/// routines.
		/// </summary>
		private IConfigManager m_cfgForm;

		/// <summary>
		/// Built from the current working directory, not the executable's folder, so the backup
		/// location depends on how the process was started.
		/// </summary>
		private string sPath_userconfig = Directory.GetCurrentDirectory() + @"\DBS\USER_CONFIG";

		/// <summary>
		/// Set once a restore has read a file with at least two tables, whether or not the inserts
		/// succeeded; btnClose_Click then forces the application to exit.
		/// </summary>
		private bool bRecover = false;

		#endregion


		public OptionsClearWindow()
		{
			InitializeComponent();

			m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
		}

		#region Base Class

		/// <summary>
		/// 환경설정 초기화 (Load)
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the shared load step reports failure, the window closes before InitControls runs.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				Close();
				return;
			}

			if (!InitControls())
			{
				Close();
				return;
			}
		}

		/// <summary>
		/// (Closing)
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			GMod.WindowClosingCommon(this, m_cfgForm);
		}
		/// <summary>
		/// 단축키
		/// </summary>
		private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Only a bare F2 triggers the clear action; F2 with any modifier passes through.
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				Modules.ControlsUtil.PerformClick(btnClear);
				e.Handled = true;
			}
		}

		#endregion

		#region Control Event

		/// <summary>
		/// 컨트롤의 초기값을 설정
		/// - return : 초기화 성공 여부
		/// </summary>
		private bool InitControls()
		{
			return true;
		}

		#endregion

		#region Method

		private void ClearOptions()
		{
			if (chkUserConfig.IsChecked == false && chkGridConfig.IsChecked == false)
			{
				MsgBox.ShowError("초기화를 적용할 항목이 없습니다.");
				return;
			}

			string ret = "정말 초기화를 진행하시겠습니까?" + "\n\n"
				+ "초기화시에 포스설정(통신포트,통신속도)과 같은 PC와 장비연결에 관련된 설정들은 초기화 되지 않습니다." + "\n\n"
				+ "올바른 설정을 위해 프로그램이 강제 종료됩니다.";

			if (MsgBox.ShowYesNo(this, ret, "환경설정 초기화", false) == MessageBoxResult.No)
			{
				return;
			}

			Cursor = Cursors.Wait;

			// Maximum 2 matches the two possible delete steps, so with one box checked the bar
			// reaches 1 of 2 before being reset.
			int iProgressLength = 2;
			Modules.UpdateProgressUtil.SetMaximum(m_totalProgressBar, iProgressLength);
			Modules.UpdateProgressUtil.SetValue(m_totalProgressBar, 0);

			// The backup runs before any delete and covers every user's rows. The deletes below
			// still run when it returns an empty string.
			string sXMLPath = ConvertDataSetToXML();

			if (chkUserConfig.IsChecked == true)
			{
				// Removes only rows whose user_code matches the logged-in user.
				GVar.Db.ExecuteNonQuery(" DELETE"
										+ "  FROM user_config"
										+ " WHERE user_code = " + GVar.LoginUser.UserCode);

				Modules.UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
			}

			if (chkGridConfig.IsChecked == true)
			{
				GVar.Db.ExecuteNonQuery(" DELETE"
										+ "  FROM user_grid_config"
										+ " WHERE user_code = " + GVar.LoginUser.UserCode);

				Modules.UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
			}

			Cursor = Cursors.Arrow;

			// The completion message appears only when the backup produced a path.
			if (sXMLPath != string.Empty)
			{
				MsgBox.ShowInformation("삭제가 완료되었습니다." + "\n(" + sXMLPath + "에 백업이 완료되었습니다.)");
			}

			Modules.UpdateProgressUtil.SetValue(m_totalProgressBar, 0);

			var mainWindow = (MainWindow)Owner;
			// The flag is set before DoWindowClosing and Close so MainWindow treats this as a
			// forced exit.
			mainWindow.m_isForceExit = true;
			mainWindow.DoWindowClosing();

			mainWindow.Close();
			Close();
		}

		#endregion


		#region Event

		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			ClearOptions();
		}

		private void chkUserConfig_Click(object sender, RoutedEventArgs e)
		{
			// Unchecks the box when the permission check fails. This box is checked against the
			// "PC" key and the grid box against "DB".
			if (!GVar.Auth.CheckAuth("OptionsWindow", "PC", Fenvonix.DbObject.AuthorityType.DEL, false, true, true))
			{
				chkUserConfig.IsChecked = false;
				return;
			}
		}

		private void chkGridConfig_Click(object sender, RoutedEventArgs e)
		{
			if (!GVar.Auth.CheckAuth("OptionsWindow", "DB", Fenvonix.DbObject.AuthorityType.DEL, false, true, true))
			{
				chkGridConfig.IsChecked = false;
				return;
			}
		}

		#region XMLToRead

		/// <summary>
		/// user_config, user_grid_config XML 백업 후 파일 경로 리턴
		/// </summary>
		private string ConvertDataSetToXML()
		{
			string strPath = string.Empty;

			try
			{
				if (!Directory.Exists(sPath_userconfig))
				{
					Directory.CreateDirectory(sPath_userconfig);
				}

				// For example, DbUser "pos" gives "pos_" plus a 12-digit timestamp at minute
				// resolution and ".xml". Two backups in the same minute get the same name, hence
				// the delete below.
				strPath = sPath_userconfig + @"\" + GVar.Db.DbUser + "_" + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".xml";

				DataSet dsTPosEmpl = new DataSet();
				DataTable dtUserConfig = GVar.Db.GetDataTable(" SELECT * FROM user_config", true);
				DataTable dtUserGridConfig = GVar.Db.GetDataTable(" SELECT * FROM user_grid_config", true);

				dsTPosEmpl.Tables.Add(dtUserConfig);
				dsTPosEmpl.Tables.Add(dtUserGridConfig);
				dsTPosEmpl.DataSetName = "userconfig";

				if (File.Exists(strPath))
				{
					File.Delete(strPath);
				}

				// WriteSchema keeps column types in the file, so ReadXml can rebuild the typed
				// columns that Recover branches on.
				dsTPosEmpl.WriteXml(strPath, XmlWriteMode.WriteSchema);
			}
			catch (Exception ex)
			{
				GMod.ExceptionCommon(ex);

				return string.Empty;
			}

			return strPath;
		}

		#endregion

		private void btnRecover_Click(object sender, RoutedEventArgs e)
		{
			string ret = "정말 복원을 진행하시겠습니까?" + "\n\n" + "진행 후 올바른 설정을 위해 프로그램이 강제 종료됩니다.";

			if (MsgBox.ShowYesNo(this, ret, "환경설정 복원", false) == MessageBoxResult.No)
			{
				return;
			}

			string xmlName = SelectXML();

			if (xmlName != string.Empty)
			{
				DataSet dsAll = ReadXML(xmlName);

				// Table order is relied on: user_config first, then user_grid_config, the order
				// ConvertDataSetToXML adds them.
				if (dsAll != null && dsAll.Tables.Count > 1)
				{
					DataTable dtUserConfig = dsAll.Tables[0];
					DataTable dtUserGridConfig = dsAll.Tables[1];

					bool bUserOk = Recover(dtUserConfig, "user_config");
					// Both calls always run, so the grid table is rewritten even when the
					// user_config restore fails.
					bool bGridOk = Recover(dtUserGridConfig, "user_grid_config");

					if (bUserOk && bGridOk)
					{
						MsgBox.ShowInformation("정상적으로 복원되었습니다.");
					}
					else
					{
						MsgBox.ShowError("복원 중 오류가 발생하였습니다.");
					}
					bRecover = true;
				}
			}
		}

		/// <summary>
		/// XML 파일 선택
		/// </summary>
		private string SelectXML()
		{
			OpenFileDialog dlg = new OpenFileDialog();

			if (!Directory.Exists(sPath_userconfig))
			{
				Directory.CreateDirectory(sPath_userconfig);
			}

			dlg.InitialDirectory = sPath_userconfig;
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML file|*.xml";

			bool? result = dlg.ShowDialog();

			// ShowDialog returns bool?, so a cancelled dialog and a null result are both treated
			// as no selection.
			if (result == false || result == null)
			{
				return string.Empty;
			}

			if (!File.Exists(dlg.FileName))
			{
				MsgBox.ShowInformation("파일을 찾을 수 없습니다.");
				return string.Empty;
			}

			return dlg.FileName;
		}

		#region XMLToRead

		/// <summary>
		/// XML -> DataSet
		/// </summary>
		private DataSet ReadXML(string sXmlName)
		{
			DataSet dsEmpl = new DataSet();

			dsEmpl.ReadXml(sXmlName);

			return dsEmpl;
		}

		#endregion


		#region DataTableToInsert

		/// <summary>
		/// 컬럼 타입별 Insert 문 변환
		/// </summary>
		private bool Recover(DataTable readDT, string sTableName)
		{
			// Values of these numeric types go through InsertAppendN, while strings and DateTime
			// go through InsertAppendA. Columns of any other type get no value appended.
			Type[] t = new Type[] { typeof(long), typeof(int), typeof(short), typeof(sbyte), typeof(double), typeof(byte) };
			Type bstrType = typeof(string);
			Type dateTimeType = typeof(DateTime);

			// DML
			string sDML = string.Empty;
			StringBuilder b = new StringBuilder();

			// DELETE
			GVar.Db.ExecuteNonQuery("DELETE FROM " + sTableName);

			if (readDT.Rows.Count == 0)
			{
				return true;
			}

			// INSERT
			sDML = " INSERT INTO " + sTableName + " (";

			// 컬럼 셋팅
			foreach (DataColumn dc in readDT.Columns)
			{
				// Column names are wrapped in backticks, and any backtick inside a name is
				// doubled.
				sDML += "`" + dc.ColumnName.Replace("`", "``") + "`,";
			}

			// Drops the trailing comma. For columns a and b this gives " INSERT INTO t (`a`,`b` )
			// VALUES ".
			sDML = sDML.Substring(0, sDML.Length - 1) + " ) VALUES ";

			foreach (DataRow r in readDT.Rows)
			{
				foreach (DataColumn dc in readDT.Columns)
				{
					if (t.Contains(dc.DataType))
					{
						GVar.Db.InsertAppendN(b, r[dc.ColumnName]);
					}
					else if (dc.DataType == bstrType)
					{
						GVar.Db.InsertAppendA(b, r[dc.ColumnName]);
					}
					else if (dc.DataType == dateTimeType)
					{
						GVar.Db.InsertAppendA(b, GMod.ConvertToDateTimeString(r[dc.ColumnName].ToString()));
					}
				}
				// Each row is wrapped as "(" + values + ")," and the builder is cleared so the
				// next row starts empty.
				b.Append("),");
				sDML += "(" + b.ToString();
				b.Remove(0, b.Length);
			}

			// Removes the comma left after the last row's tuple.
			sDML = sDML.Substring(0, sDML.Length - 1);

			// Success means at least one row was reported as affected.
			if (GVar.Db.ExecuteNonQuery(sDML) > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// After a restore, closing this window also shuts down MainWindow the same way
			// ClearOptions does.
			if (bRecover)
			{
				MsgBox.ShowInformation("올바른 설정을 위해 프로그램이 강제 종료됩니다.");

				var mainWindow = (MainWindow)Owner;
				mainWindow.m_isForceExit = true;
				mainWindow.DoWindowClosing();

				mainWindow.Close();
				Close();
			}
			else
			{
				Close();
			}

		}
		#endregion
	}
}
