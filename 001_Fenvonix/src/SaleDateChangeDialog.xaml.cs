/*
 * Moves one or more sale or purchase master rows to a new deal date. The constructor receives the
 * rows as a DataTable. On OK, DoMove reads the picked date, checks every row with isValid, then
 * runs DataMoveMain per row, which stores the new date and writes an update log entry for each
 * detail line of that master. When a config switch is on, it also resets the row's receipt fields.
 */
using ZalneVia;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Data;
using Fenvonix.DbObject;

using Fenvonix.Modules;

namespace Fenvonix
{
	/// <summary>
	/// SaleDateChangeDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class SaleDateChangeDialog : Window
	{
		private IConfigManager m_cfgForm;

		public DataTable m_MstTable;
		private DataTable m_detTable;

		private BizMode m_bizMode;

		DateTime m_dealDate;

		SaleMstTable m_saleMstDbObject;

		public int NewMasterIndex{ get; private set;}

		public SaleDateChangeDialog(BizMode _bizMode, DataTable _mstTable)
		{
			InitializeComponent();

			m_MstTable = _mstTable;

			m_bizMode = _bizMode;

			// The config key joins the class name and the mode, so SALE and BUY keep separate
			// window settings.
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + _bizMode.ToString(), 1);
			m_saleMstDbObject = new SaleMstTable(GVar.Db, m_bizMode);
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				this.Close();
				return;
			}
			if (!InitControls())
			{
				this.Close();
				return;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			GMod.WindowClosingCommon(this, m_cfgForm);
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e)
        {
			// DialogResult is set only after every row was moved; a false return leaves the dialog
			// open with the same rows.
			if (!DoMove()) return;
			this.DialogResult = true;
        }
		
		#region private bool InitControls()
		private bool InitControls()
		{
			// The picker starts at today's date; DoMove reads it only when OK is clicked.
			this.dtpDate.DateTime = DateTime.Now;
			return true;
		}
		#endregion

		#region bool isValid(DataRow cRow)
		bool isValid(DataRow cRow)
		{
			// CompareTo <= 0 treats the closing date itself as closed, so only dates strictly
			// after LastClosingDate pass.
			if (m_dealDate.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
			{
				MsgBox.ShowInformation("납품예정일이 마감된 일자입니다.\n마감일자:" + Modules.DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate), "");
				return false;
			}
			// A row whose current dealdate already equals the picked date is rejected instead of
			// being logged as an unchanged move.
			if (m_dealDate == (DateTime)cRow["dealdate"])
			{
				MsgBox.ShowInformation("원래의 납품예정일과 동일합니다.", "");
				return false;
			}
			return true;
		}
		#endregion

		#region bool DoMove()
		bool DoMove()
		{
			m_dealDate = dtpDate.DateTime;

			// This first pass checks all rows before any write, so a single invalid row stops the
			// move with nothing updated.
			foreach (DataRow UserRow in m_MstTable.Rows)
			{
				if (!isValid(UserRow)) return false;
			}

			foreach (DataRow UserRow in m_MstTable.Rows)
			{
				if (!isValid(UserRow)) return false;

				if (!DataMoveMain(UserRow)) return false;

				// The setting is stored as text and parsed as a bool, defaulting to "True" when
				// missing; the receipt flag and date are then cleared and saved.
				if (bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", true.ToString())))
				{
					//청구서 정보 초기화
					TableBase.ChangedAssign(UserRow, "receipt_yn", false);
					TableBase.ChangedAssign(UserRow, "receipt_date", DBNull.Value);
					m_saleMstDbObject.UpdateField(UserRow, "receipt_yn", true, false);
				}
			}
			return true;
		}
		#endregion

        #region bool DataMoveMain(DataRow cRow)
        bool DataMoveMain(DataRow cRow)
        {
			//수정로그 저장을 위해 원래값 Clone하여 지니고 있도록함
			DataTable oldRowTable = null;
			// Clone copies only the schema, and ImportRow adds a detached copy of the row, so the
			// copy is not affected when cRow is edited below.
			oldRowTable = m_MstTable.Clone();
			oldRowTable.ImportRow(cRow);

			//날짜 저장
			cRow["dealdate"] = m_dealDate;
			oldRowTable.Rows[0]["dealdate"] = m_dealDate;
			m_saleMstDbObject.UpdateField(cRow, "dealdate", false, false);

			// detail도 수정로그를 남겨야함
			string sSql = string.Empty;
			SaleDetTable saleDetTable = new SaleDetTable(GVar.Db, m_bizMode);
			// Picks the detail table for the current mode and loads every detail line of this
			// master by midx.
			sSql = string.Format(" SELECT * FROM {0} AS d WHERE d.midx={1}", m_bizMode == BizMode.SALE ? "sale_d" : "buy_d", cRow["midx"]);
			m_detTable = GVar.Db.GetDataTable(sSql, true);

			MjWpfForms.ProgressDialog progress = null;
			// A progress window appears only when there is more than one detail line; a single
			// line is logged without it.
			if (m_detTable.Rows.Count > 1)
			{
				progress = new MjWpfForms.ProgressDialog();
				progress.Show(this.Owner, "수정 로그 기록중...", m_detTable.Rows.Count);
			}

			for (int i = 0; i < m_detTable.Rows.Count; i++)
			{
                saleDetTable.WriteUpdatedLog(oldRowTable.Rows[0], m_detTable.Rows[i], -1, DataInputPath.BASIC_DATE_CHANGE);

				if (progress != null) progress.Increase();
			}

			if (progress != null) progress.Close();

            return true;
        }
        #endregion

    }
}
