/*
 * Moves a sale or purchase slip to another customer. The constructor keeps a one-row private copy
 * of the master row but holds the caller's detail table itself. OK runs IsValid, then DoMove.
 * Inside one transaction, DataMoveMain loads the new customer, recalculates detail prices, checks
 * the credit limit for sales, and writes the master and then the details. When not select-all, a
 * new master is inserted and every detail line is copied under the new midx. Otherwise the
 * master's ccode and each existing detail row are updated in place.
 */
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix {
	/// <summary>
	/// SaleCustChangeDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class SaleCustChangeDialog : Window {
		/// <summary>
		/// Per-form settings store, keyed by class name and mode, that keeps the price-type and
		/// percent choices between openings.
		/// </summary>
		IConfigManager m_cfgForm;
		/// <summary>
		/// Filled in InitControls, so it is null until the window has loaded.
		/// </summary>
		RadioButton[] m_rdoPriceTypes;

		// 외부에서 참조하는 변수
		public int NewMasterIndex { get; private set; }

		// 필터적용된 테이블(hasSelect == true) or 전체테이블(hasSelect == false)
		System.Data.DataTable m_mastTable;
		/// <summary>
		/// The only row of m_mastTable, which is a detached copy, so edits here never reach the
		/// caller's row.
		/// </summary>
		DataRow m_mastRow;
		System.Data.DataTable m_detTable;
		/// <summary>
		/// Chooses between the two save paths: false inserts a new slip, and true edits the
		/// existing one.
		/// </summary>
		bool m_parmIsSelectAll;		// 필터된 테이블의 진입이면 True
		BizMode m_bizMode;			// SALE, BUY

		public SaleCustChangeDialog(BizMode _bizMode, DataRow _mastRow, System.Data.DataTable _detTable, bool _isSelectAll) {
			InitializeComponent();

			// Clone plus ImportRow keeps the row's values and state in a one-row table, which lets
			// btnOK_Click revert it with RejectChanges.
			m_mastTable = _mastRow.Table.Clone();	// 로그 저장용으로만 사용 하므로 간략하게 설정.
			m_mastTable.ImportRow(_mastRow);
			m_mastRow = m_mastTable.Rows[0];

			// Price recalculation and UpdateDetails write into this table, so RejectChanges after
			// a failure returns the caller's rows to their last accepted values.
			m_detTable = _detTable;	// 이 창에서 수정 될 수 있으니 copy 하지 않고 원본을 고친다.
			m_bizMode = _bizMode;
			m_parmIsSelectAll = _isSelectAll;
			// The key gets the mode appended, for example "SaleCustChangeDialog_SALE", so sale and
			// purchase settings are stored apart.
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + _bizMode.ToString(), 1);
		}

		#region Event
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Saved on every close, including cancel, so the last choice comes back next time.
			m_cfgForm.SetValue("PriceTypeIndex", ControlsUtil.GetRadioButtonCheckedIndex(m_rdoPriceTypes).ToString());
			m_cfgForm.SetValue("PricePercent", txtPercent.Value.ToString());

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			// When the shared load fails, the window closes before InitControls runs.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				Close();
				return;
			}

			InitControls();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			if (!DoMove()) {
				// Undoes in-memory edits from a failed attempt so a retry starts from the original
				// values; DoMove has already rolled back the rows written to the database.
				m_mastTable.RejectChanges();
				m_detTable.RejectChanges();
				return;
			}

			DialogResult = true;
		}
		#endregion

		#region Event Handler
		private void fbCustomer_AfterFind(object sender, bool succ) {
		}
		#endregion

		#region Method
		private bool InitControls() {
			if (m_bizMode == BizMode.BUY) {
				Title = "매입전표 거래처 변경";
			}

			// 거래처 찾기 창
			CustomersFindWindow.Params prm = new CustomersFindWindow.Params(string.Empty);
			prm.BizMode = m_bizMode;
			prm.Ocode = (int)m_mastRow["ocode"];
			prm.IsAllowAddNew = true;
			fbCustomer.Parms = prm;

			// 뒤로가기에 대한 가격타입
			m_rdoPriceTypes = new RadioButton[] { rdoPriceType1, rdoPriceType2, rdoPriceType3 };
			int nPriceType;
			if (int.TryParse(m_cfgForm.GetValue("PriceTypeIndex", "0"), out nPriceType)) {
				// Only stored indexes 1 and 2 are applied; 0, negatives and 3 or more leave the
				// radio buttons as they are.
				if (nPriceType > 0 && nPriceType < m_rdoPriceTypes.Length) {
					ControlsUtil.SetRadioButtonCheckedIndex(m_rdoPriceTypes, nPriceType);
				}
			}
			int nPricePercent;
			// A stored value of "100" or an unparsable one leaves the percent box untouched.
			if (int.TryParse(m_cfgForm.GetValue("PricePercent", "100"), out nPricePercent)) {
				if (nPricePercent != 100) {
					((TextBox)txtPercent).Text = nPricePercent.ToString();
				}
			}

			return true;
		}

		private bool IsValid() {
			if (fbCustomer.Code == string.Empty) {
				MsgBox.ShowInformation("거래처를 입력하세요.");
				fbCustomer.Focus();
				return false;
			}
			// Rejects choosing the slip's current customer, for example code 15 when ccode is
			// already 15.
			if (fbCustomer.GetCodeToInt() == (int)m_mastRow["ccode"]) {
				MsgBox.ShowInformation("이전 거래처와 동일합니다.");
				fbCustomer.Focus();
				return false;
			}
			return true;
		}

		private bool DoMove() {
			if (!IsValid()) return false;

			// The master and all detail lines are written in one transaction, so a failed line
			// rolls back the master and the lines before it.
			using (DbTransaction t = GVar.Db.BeginTransaction()) {
				NewMasterIndex = DataMoveMain();
				if (NewMasterIndex == -1) {
					t.Rollback();
					return false;
				}
				t.Commit();
			}

			return true;
		}

		private int DataMoveMain() {
			// 계산 시 필요하므로 거래처 먼저 가져온다.
			StringBuilder builder = new StringBuilder();
			// Mode-specific columns are aliased to dcrate and price_no, so the recalculation reads
			// the same names for sale and purchase.
			builder.Append("select c.code, c.charge_code, c.vattype");
			if (m_bizMode == BizMode.BUY) {
				builder.Append(",  c.buy_dcrate AS dcrate, c.buy_price_no AS price_no");
			} else {
				builder.Append(", c.sale_dcrate AS dcrate, c.sale_price_no AS price_no");
			}
			builder.Append(" from customers c");
			builder.AppendFormat(" where c.code = {0}", fbCustomer.GetCodeToInt());

			DataRow customer = GVar.Db.GetDataRow(builder.ToString());

			DbObject.SaleMstTable dbMst = new DbObject.SaleMstTable(GVar.Db, m_bizMode);
			DbObject.SaleDetTable dbDet = new DbObject.SaleDetTable(GVar.Db, m_bizMode);

			DataRow dtRowMstNew = m_mastRow;	// 신규라면 복사하지 않고 원본 참조하여 변경

			int nMasterIndex;
			SaveMode sm;
			// A new slip gets a fresh creator and input type; an edit changes only ccode and the
			// updater.
			if (!m_parmIsSelectAll) {
				sm = SaveMode.ADDNEW;
				dtRowMstNew["ccode"] = fbCustomer.GetCodeToInt();
				dtRowMstNew["input_type"] = DataInputPath.BASIC_COPY;
				dtRowMstNew["data_creator"] = GVar.LoginUser.UserCode;
				dtRowMstNew["data_updater"] = GVar.LoginUser.UserCode;
			} else {
				sm = SaveMode.EDIT;
				dtRowMstNew["ccode"] = fbCustomer.GetCodeToInt();
				dtRowMstNew["data_updater"] = GVar.LoginUser.UserCode;
			}

			// 거래처 바뀌었어도 원래 정가를 본다.
			var priceType = (DbObject.FnPrice.PriceReCalcKind)ControlsUtil.GetRadioButtonCheckedIndex(m_rdoPriceTypes);
			// The price kind is the checked radio index cast to the enum.
			var pricePercent = (int)txtPercent.Value;
			var ocode = (int)dtRowMstNew["ocode"];
			var dealdate = (DateTime)dtRowMstNew["dealdate"]; 
			// Rewrites prices in m_detTable for the new customer; false returns -1 so DoMove rolls
			// back.
			if (!DbObject.FnPrice.SaleReCalcPrice(GVar.Db, m_detTable, customer, priceType, pricePercent,
				m_bizMode, ocode, dealdate, false, false)) return -1;

			// 바뀐 가격으로 전체 합 구하자.
			double mst_tot_sum = (double)m_detTable.Compute("SUM(tot_amt)", string.Empty);

			// 신용한도액 --- Begin ----
			if (m_bizMode == BizMode.SALE) {
				// Uses the recalculated total and stops with -1 before any row is written.
				if (DbObject.CustomersTable.IsOverCreditLimit(GVar.Db, fbCustomer.GetCodeToInt(), mst_tot_sum)) {
					return -1;
				}
			}
			// 신용한도액 --- End   ----

			DataRow oldMstRow = m_mastTable.Copy().Rows[0];
			// oldMstRow was copied after the ccode and updater edits but before this save, so its
			// midx is set below and it then serves as the log master row for detail writes.
			nMasterIndex = DataMoveMaster(sm, dbMst, dtRowMstNew);
			if (nMasterIndex == -1) return -1;

			oldMstRow["midx"] = nMasterIndex;
			if (m_parmIsSelectAll) {
				// Select-all edits the existing detail rows; otherwise copies are inserted under
				// the new master.
				if (!UpdateDetails(nMasterIndex, oldMstRow, dbDet, m_detTable, customer))
					return -1;
			} else {
				if (!InsertDetails(nMasterIndex, oldMstRow, dbDet, m_detTable, customer))
					return -1;
			}

			return nMasterIndex;
		}

		// insert || update
		private int DataMoveMaster(SaveMode _saveMode, DbObject.SaleMstTable _dbMst, DataRow _dtRowMst) {
			if (!_dbMst.IsValidInput(_saveMode, _dtRowMst)) {
				if (_dbMst.LastInvalidErrMessage != string.Empty)
					MessageBox.Show(_dbMst.LastInvalidErrMessage);
				else
					MessageBox.Show("알 수 없는 오류 발생!");
				return -1;
			}
			if (_saveMode == SaveMode.ADDNEW) {
				if (!_dbMst.InsertRow(_dtRowMst, true)) {
					return -1;
				}
			} else {
				if (!_dbMst.UpdateField(_dtRowMst, "ccode", false, true)) {
					return -1;
				}
			}
			return (int)_dtRowMst["midx"];
		}

		private bool InsertDetails(int _mastIndex, DataRow _dtRowMstLog, DbObject.TableBase _dbDet, DataTable _dtTableSrcDet, DataRow _dtRowCust) {

			// The empty table supplies the schema for new rows; only the listed fields are copied,
			// and the rest come from GetNewRow or the assignments below.
			DataTable dtEmptyDetail = GVar.Db.GetEmptyDataTable(_dbDet.TableName);
			string[] fieldList = "pcode,pname,pnorm,qty,price,sup_amt,vat,dc,tot_amt,tax_type,scode,remarks".Split(',');

			var prg = new ProgressDialog();
			prg.Show(this.Owner, "거래처변경 중...", _dtTableSrcDet.Rows.Count);

			var charge = (int)_dtRowCust["charge_code"];

			for (int iSrc = 0; iSrc < _dtTableSrcDet.Rows.Count; iSrc++) {
				// 새로운 Detail 행 생성 --- Begin ----
				var dtRowDetNew = _dbDet.GetNewRow(dtEmptyDetail);	// _midx가 변경된 새로운 Row
				for (int iField = 0; iField < fieldList.Length; iField++) {
					dtRowDetNew[fieldList[iField]] = _dtTableSrcDet.Rows[iSrc][fieldList[iField]];
				}
				dtRowDetNew["midx"] = _mastIndex;
				// Lines are renumbered from 1 in source order, so the third source row gets seq 3
				// whatever its old seq was.
				dtRowDetNew["seq"] = iSrc + 1;
				dtRowDetNew["charge_code"] = charge;
				dtRowDetNew["input_type"] = DataInputPath.BASIC_COPY;
				dtRowDetNew["data_creator"] = GVar.LoginUser.UserCode;
				dtRowDetNew["data_updater"] = GVar.LoginUser.UserCode;
				dtRowDetNew["pricetype"] = _dtTableSrcDet.Rows[iSrc]["pricetype"];
				// cost_self is copied only in sale mode.
				if (m_bizMode == BizMode.SALE) {
					dtRowDetNew["cost_self"] = _dtTableSrcDet.Rows[iSrc]["cost_self"];
				}
				// 새로운 Detail 행 생성 ---  End  ----
				if (!_dbDet.IsValidInput(SaveMode.ADDNEW, dtRowDetNew)) {
					if (_dbDet.LastInvalidErrMessage != string.Empty)
						MessageBox.Show(_dbDet.LastInvalidErrMessage);
					else
						MessageBox.Show("알 수 없는 오류 발생!");
					return false;
				}

				if (!_dbDet.InsertRow(dtRowDetNew, _dtRowMstLog, true, false)) {
					return false;
				}
				// Copies the stamp written on the inserted row back to the source row before it is
				// passed to the update log.
				m_detTable.Rows[iSrc]["data_updated"] = dtRowDetNew["data_updated"];

				((DbObject.SaleDetTable)_dbDet).WriteUpdatedLog(_dtRowMstLog, m_detTable.Rows[iSrc], (int)dtRowDetNew["seq"], DataInputPath.BASIC_CUST_CHANGE);

				prg.Increase();
			}
			prg.Close();

			FloatMsg.Show("처리가 완료되었습니다.", this, false, 1000);

			return true;
		}

		private bool UpdateDetails(int _mastIndex, DataRow _dtRowMstLog, DbObject.TableBase _dbDet, DataTable _dtTableSrcDet, DataRow _dtRowCust) {
			var prg = new ProgressDialog();
			prg.Show(this.Owner, "거래처변경 중...", _dtTableSrcDet.Rows.Count);

			var charge = (int)_dtRowCust["charge_code"];

			for (int iSrcRow = 0; iSrcRow < _dtTableSrcDet.Rows.Count; iSrcRow++) {

				DataRow dt = _dtTableSrcDet.Rows[iSrcRow];
				// Edits the caller's rows directly; a failure on any row returns false, and DoMove
				// rolls back every write.
				dt["charge_code"] = charge;
				dt["data_updater"] = GVar.LoginUser.UserCode;
				if (!_dbDet.IsValidInput(SaveMode.EDIT, dt)) {
					if (_dbDet.LastInvalidErrMessage != string.Empty)
						MessageBox.Show(_dbDet.LastInvalidErrMessage);
					else
						MessageBox.Show("알 수 없는 오류 발생!");
					return false;
				}
				if (!_dbDet.UpdateRow(dt, _dtRowMstLog, true, DataInputPath.BASIC_CUST_CHANGE)) {
					return false;
				}

				prg.Increase();
			}
			prg.Close();

			FloatMsg.Show("처리가 완료되었습니다.", this, false, 1000);

			return true;
		}
		#endregion
	}
}
