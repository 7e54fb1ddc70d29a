/*
 * Reads and writes customer master rows and their running and carried-forward balances by building
 * SQL text and passing it to a Database helper. Save paths validate first (unless the caller
 * already did), then write the customers row, then the customer_begin_balance rows keyed by the id
 * that insert returned, then optional image upload and per-office balance rows. Balance readers
 * share one formula: the opening balance stored for the last carried-forward month, plus sale or
 * buy detail totals, minus receive or payment totals, over dates from that month's first day to a
 * cutoff. Edits and deletes are recorded in customers_log, tagged with the first stack frame
 * outside Table and GVar types. A static DataTable caches the customer list for grid combo boxes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using Fenvonix;
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia;
using ZalneVia.DB;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
	/// <summary>
	/// Wraps the customers table through TableBase with table name "customers" and key "code".
	/// Instance members carry the save state (BizMode and the three balance-update flags). Static
	/// members are used directly by other windows and tables without an instance, and most of them
	/// read GVar.Db or the Database passed in.
	/// </summary>
	internal class CustomersTable : TableBase
	{
		#region CustomPropertyWindow 관련

		/// <summary>
		/// Adapter that lets a generic find box open the customer search window and turn the picked
		/// DataRow into a code and a display name.
		/// </summary>
		internal class DataFind : IFindBox
		{
			public Window GetFindWindow(object _parms)
			{
				return new CustomersFindWindow(_parms);
			}

			/// <summary>
			/// The find window starts with an empty search text; callers fill in criteria through
			/// the returned params object.
			/// </summary>
			public FindWindowParamsBase GetFindParams()
			{
				var parmsFind = new CustomersFindWindow.Params("");

				return parmsFind;
			}

			/// <summary>
			/// The display name follows the per-user setting stored under CustomersFindWindow: when
			/// it parses as true (the default "True" applies if it is unset) the full comp_name is
			/// used, otherwise comp_alias. bool.Parse throws if the stored text is not a boolean.
			/// The returned code is always the primary key column "code", not the visible code1.
			/// </summary>
			public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
			{
				if (bool.Parse(GMod.GetUserConfig(typeof(CustomersFindWindow).Name, 1).GetValue("거래처검색_상호명보기", true.ToString())))
				{
					_name = _dtRow["comp_name"].ToString();
				}
				else
				{
					_name = _dtRow["comp_alias"].ToString();
				}

				_code = _dtRow[CustomersTable.BASE_TABLE_PK].ToString();
			}

			/// <summary>
			/// Delegates to GetName, which reads the same user setting, so the name shown after a
			/// code is typed matches what SetFindedData returns after a pick.
			/// </summary>
			public string GetNameByCode(string _code, Database _db)
			{
				return CustomersTable.GetName(_code, _db);
			}
		}

		#endregion

		private const string BASE_TABLE = "customers";
		private const string BASE_TABLE_PK = "code";
		private const int CODE_MIN = 1;
		private const int CODE_MAX = 9999;

		/// <summary>
		/// When false, the uniqueness checks in IsValidInput still run and still reject duplicates,
		/// but they are told not to show their own message box.
		/// </summary>
		public bool bShwoUniqCheckMsg = true;

		/// <summary>
		/// The three flags decide whether UpdateRow writes cur_arrear (buy), cur_recvbl (sale) and
		/// cur_pt (points) to customers and the matching begin_ columns to customer_begin_balance.
		/// If all three are false, UpdateRow skips the begin-balance update entirely.
		/// </summary>
		public bool bAmtUpdate_Sale = true;
		public bool bAmtUpdate_Buy = true;
		public bool bAmtUpdate_Pt = true;

		/// <summary>
		/// Shared by every caller in the process. GetGridComboBoxItemsName fills it lazily and
		/// rebuilds it when m_bComboItemsChanged is true.
		/// </summary>
		private static DataTable m_dtGridComboBoxItems;
		private static bool m_bComboItemsChanged;

		/// <summary>
		/// Chooses the wording of validation messages (SALE uses the customer-name labels, every
		/// other mode the company-name labels) and the title returned by GetTitle.
		/// </summary>
		public BizMode m_BizMode { get; set; } = BizMode.SALE;

		public CustomersTable(Database _db, BizMode _bizMode) : base(_db, BASE_TABLE, BASE_TABLE_PK, true)
		{
			// The SALE default from the property initializer is always replaced by the mode passed
			// here.
			this.m_BizMode = _bizMode;
		}

		#region Public Instance Method
		/// <summary>
		/// Adds a signed delta to the customer's running balance in a single UPDATE: cur_arrear for
		/// BUY, cur_recvbl for SALE. The sum is rounded to 6 decimals in SQL so repeated floating
		/// adds do not pile up long fractions. For example, cur_recvbl 1000 with _addAmount -250.5
		/// becomes ROUND(1000 + -250.5, 6) = 749.5. A nonzero _AddPoint is added to cur_pt in the
		/// same statement.
		/// </summary>
		public static void UpdateCurrentBalance(Database _db, int _ccode, double _addAmount, BizMode _bizMode, double _AddPoint = 0, int _ocode = -1)
		{
			string sql = string.Empty;
			StringBuilder sbWhere = new StringBuilder();

			// Returns with no write when the code is not positive, the amount is zero, or the mode
			// is BOTH. A point change that comes with a zero amount is therefore dropped here;
			// UpdateCurnPoint handles points on their own.
			if (_ccode <= 0 || _addAmount == 0 || _bizMode.Equals(BizMode.BOTH))
			{
				return;
			}
			sql = "UPDATE customers SET ";

			if (_bizMode.Equals(BizMode.BUY))
			{
				_db.UpdateAppendN(sbWhere, "cur_arrear", "ROUND(cur_arrear + " + _addAmount.ToString() + ", 6)");
			}
			else
			{
				_db.UpdateAppendN(sbWhere, "cur_recvbl", "ROUND(cur_recvbl + " + _addAmount.ToString() + ", 6)");
			}

			if (_AddPoint != 0)
			{
				_db.UpdateAppendN(sbWhere, "cur_pt", "cur_pt + " + _AddPoint.ToString());
			}

			// Assigns data_updated to itself so the statement sets the column explicitly and does
			// not leave it to any automatic on-update value.
			_db.UpdateAppendN(sbWhere, "data_updated", "data_updated");
			sbWhere.AppendFormat(" WHERE code={0}", _ccode);

			sql += sbWhere.ToString();

			// Zero affected rows (for example an unknown code) shows an information box and
			// returns before the per-office balances are touched, so the two stores stay in step.
			if (_db.ExecuteNonQuery(sql) <= 0)
			{
				MsgBox.ShowInformation("현잔액 업데이트 실패!", "");
				return;
			}

			// 본점 or 공유 거래처일경우
			if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _ocode > 0)
			{
				// Per-office balances are kept only when the office add-on is enabled and a
				// positive office code is passed. The same delta goes to the office's arrear or
				// recvbl field, and any point delta goes to its pt field in a separate call.
				if (_bizMode.Equals(BizMode.BUY))
				{
					OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(_db, _ccode, _ocode, "arrear", _addAmount);
				}
				else
				{
					OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(_db, _ccode, _ocode, "recvbl", _addAmount);
				}

				if (_AddPoint != 0)
				{
					OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(_db, _ccode, _ocode, "pt", _AddPoint);
				}
			}

		}//of UpdateCurrentBalance

		/// <summary>
		/// 이전잔액을 가져오기
		/// </summary>
		/// <param name="_db"></param>
		/// <param name="_ccode"></param>
		/// <param name="_bizMode"></param>
		/// <param name="_date"></param>
		/// <returns></returns>
		public static double GetPrevBalance(Database _db, int _ccode, BizMode _bizMode, DateTime _date)
		{
			// Returns the balance as it stood at the end of the day before _date. It reads the
			// opening balance of the last carried-forward month, adds detail totals from that
			// month's first day through the previous day, and subtracts the money totals in the
			// same range. For SALE, sale_d_prod totals joined per detail line are added as well.
			// BOTH returns 0 without querying. The begin month is found through _db, while the
			// sums run on GVar.Db.
			StringBuilder sbWhere = new StringBuilder();
			string sql, begin_month_Key;
			double dBalance;
			string _beginField = "";
			string _mode1 = "";
			string _mode2 = "";
			string _money = "";
			string begin_month = "";
			DataRow dr = null;
			// dealDate is the inclusive upper bound of every BETWEEN below, so transactions dated
			// on _date itself are excluded.
			string dealDate = GMod.AddDay(_date, -1);
			if (_bizMode.Equals(BizMode.BOTH))
			{
				return 0;
			}
			// Buy side: arrear against buy_m/buy_d, reduced by payment. Every other mode (SALE):
			// receivable against sale_m/sale_d, reduced by receive.
			if (_bizMode.Equals(BizMode.BUY))
			{
				_beginField = "begin_arrear";
				_mode1 = "buy_m";
				_mode2 = "buy_d";
				_money = "payment";
			}
			else
			{
				_beginField = "begin_recvbl";
				_mode1 = "sale_m";
				_mode2 = "sale_d";
				_money = "receive";
			}

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonth(_db, _date);
			// GetLastBeginMonth returns "yyyy-MM", or "0000-00" when no month has been carried
			// forward. The key becomes that month's first day. "0000-00-00" sorts before any real
			// date, so the range then covers all history. In the same case the yyyymm lookup
			// becomes 0, the row that holds the initial balance.
			if (begin_month != "0000-00")
			{
				begin_month_Key = string.Format(begin_month + "-01");
			}
			else
			{
				begin_month_Key = "0000-00-00";
			}

			//전잔
			sql = "SELECT " + _beginField + " FROM customer_begin_balance WHERE ccode = " + _ccode.ToString() + " AND yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			// No begin-balance row for the month means the opening balance counts as 0.
			dr = GVar.Db.GetDataRow(sql);
			if (dr != null)
			{
				dBalance = Convert.ToDouble(dr[_beginField]);
			}
			else
			{
				dBalance = 0;    //초기잔액 없음
			}

			// Dates are compared as 'yyyy-MM-dd' text, which orders the same way as the dates.
			// When the begin month starts after the previous day (for example, when _date is that
			// month's first day), nothing is summed and the opening balance alone is returned.
			if (string.Compare(begin_month_Key, dealDate) <= 0)
			{
				sbWhere.Clear();
				sbWhere.Append("SELECT sum(b.tot_amt) as total");
				sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
				sbWhere.AppendFormat(" INNER JOIN {0} b ON a.midx = b.midx", _mode2);
				sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'",
					begin_month_Key, dealDate);
				sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);

				sql = sbWhere.ToString();
				dr = GVar.Db.GetDataRow(sql);
				// SUM over no matching rows yields NULL, hence the DBNull check before adding.
				if (dr != null && dr["total"] != DBNull.Value)
				{
					dBalance += Convert.ToDouble(dr["total"]);
				}

				// Sale-side only: product-level amounts from sale_d_prod, matched to each detail
				// line by midx and seq, are added on top of the sale_d totals.
				if (_bizMode.Equals(BizMode.SALE))
				{
					sbWhere.Clear();
					sbWhere.Append("SELECT sum(dp.tot_amt) as total");
					sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
					sbWhere.AppendFormat(" INNER JOIN {0} b ON a.midx = b.midx", _mode2);
					sbWhere.Append(" INNER JOIN sale_d_prod dp ON (b.midx = dp.midx AND b.seq = dp.seq)");
					sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'",
						begin_month_Key, dealDate);
					sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);

					sql = sbWhere.ToString();
					dr = GVar.Db.GetDataRow(sql);
					if (dr != null && dr["total"] != DBNull.Value)
					{
						dBalance += Convert.ToDouble(dr["total"]);
					}
				}

				//입금전표 합계
				sbWhere.Clear();
				// The money table's total column is subtracted, because receipts reduce what the
				// customer owes (and payments reduce what is owed to a supplier).
				sbWhere.Append("SELECT sum(total) as total");
				sbWhere.AppendFormat(" FROM {0}", _money);
				sbWhere.AppendFormat(" WHERE dealdate BETWEEN '{0}' AND '{1}'",
					begin_month_Key, dealDate);
				sbWhere.AppendFormat(" AND ccode = {0}", _ccode);

				sql = sbWhere.ToString();
				dr = GVar.Db.GetDataRow(sql);
				if (dr != null && dr["total"] != DBNull.Value)
				{
					dBalance -= Convert.ToDouble(dr["total"]);
				}
			}

			return dBalance;
		}//of GetPrevBalance

		/// <summary>
		/// 메모리잔액을 가져오기
		/// </summary>
		/// <param name="_db"></param>
		/// <param name="_ccode"></param>
		/// <param name="_bizMode"></param>
		/// <param name="_date"></param>
		/// <returns></returns>
		public static double GetCurnBalance(Database _db,
			int _ccode,
			BizMode _bizMode,
			DateTime _date, bool _bDealidxCheck = false)
		{
			// Same formula as GetPrevBalance, except the range ends on _date itself, so same-day
			// transactions count. With _bDealidxCheck, money rows tied to a sales or purchase
			// document through dealidx are first reconciled, and the subtracted total is then
			// built from unlinked rows plus rows linked to this customer's documents. BOTH returns
			// 0.
			StringBuilder sbWhere = new StringBuilder();
			string sql, begin_month_Key;
			double dBalance;
			string _beginField = "";
			string _mode1 = "";
			string _mode2 = "";
			string _money = "";
			string begin_month = "";
			string tableName = "customer_begin_balance";
			DataRow dr = null;
			if (_bizMode.Equals(BizMode.BOTH))
			{
				return 0;
			}
			if (_bizMode.Equals(BizMode.BUY))
			{
				_beginField = "begin_arrear";
				_mode1 = "buy_m";
				_mode2 = "buy_d";
				_money = "payment";
			}
			else
			{
				_beginField = "begin_recvbl";
				_mode1 = "sale_m";
				_mode2 = "sale_d";
				_money = "receive";
			}

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonth(_db, _date);
			if (begin_month != "0000-00")
			{
				begin_month_Key = string.Format(begin_month + "-01");
			}
			else
			{
				begin_month_Key = "0000-00-00";
			}

			//전잔
			sql = "SELECT " + _beginField + " FROM " + tableName + " WHERE ccode = " + _ccode.ToString() + " AND yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			dr = GVar.Db.GetDataRow(sql);
			if (dr != null)
			{
				dBalance = Convert.ToDouble(dr[_beginField]);
			}
			else
			{
				dBalance = 0;    //초기잔액 없음
			}

			sbWhere.Clear();
			sbWhere.Append("SELECT sum(b.tot_amt) as total");
			sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
			sbWhere.AppendFormat(" INNER JOIN {0} AS b ON a.midx = b.midx", _mode2);
			// The upper bound is _date formatted as 'yyyy-MM-dd', inclusive, unlike
			// GetPrevBalance, which stops one day earlier.
			sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
				_date.ToString("yyyy-MM-dd"));
			sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);

			sql = sbWhere.ToString();
			dr = GVar.Db.GetDataRow(sql);
			if (dr != null && dr["total"] != DBNull.Value)
			{
				dBalance += Convert.ToDouble(dr["total"]);
			}

			if (_bizMode.Equals(BizMode.SALE))
			{
				sbWhere.Clear();
				sbWhere.Append("SELECT sum(dp.tot_amt) as total");
				sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
				sbWhere.AppendFormat(" INNER JOIN {0} AS b ON a.midx = b.midx", _mode2);
				sbWhere.Append(" INNER JOIN sale_d_prod as dp ON (b.midx = dp.midx AND b.seq = dp.seq)");
				sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);

				sql = sbWhere.ToString();
				dr = GVar.Db.GetDataRow(sql);
				if (dr != null && dr["total"] != DBNull.Value)
				{
					dBalance += Convert.ToDouble(dr["total"]);
				}
			}

			// Reconciliation step. It writes to the money table as a side effect of this balance
			// read, so enable it only where that is intended.
			if (_bDealidxCheck)
			{
				sbWhere.Clear();
				// First query: this customer's money rows in range whose nonzero dealidx points at
				// no existing master row (the LEFT JOIN finds no midx).
				sbWhere.AppendFormat("SELECT a.dealidx FROM {0} AS a", _money);
				sbWhere.AppendFormat(" LEFT JOIN {0} AS b ON (a.dealidx = b.midx)", _mode1);
				sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.Append(" AND a.dealidx is not null AND a.dealidx <> 0 and b.midx is null");
				sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);
				// Second query: money rows belonging to other customers whose dealidx points at
				// one of this customer's masters dated in range. The GROUP BY yields each master
				// once.
				sbWhere.Append(" UNION ALL");
				sbWhere.Append(" SELECT a.dealidx");
				sbWhere.AppendFormat(" FROM {0} AS a", _money);
				sbWhere.Append(" INNER JOIN (");
				sbWhere.Append("SELECT a.midx ");
				sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
				sbWhere.AppendFormat(" INNER JOIN {0} AS b ON a.midx = b.midx", _mode2);
				sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);
				sbWhere.Append(" GROUP BY a.midx");
				sbWhere.Append(" ) as b on (a.dealidx = b.midx)");
				sbWhere.AppendFormat(" WHERE a.ccode <> {0}", _ccode);
				
				DataTable dt = GVar.Db.GetDataTable(sbWhere.ToString(), true);
				if (dt != null && dt.Rows.Count > 0)
				{
					string dealidxs = string.Empty;
					foreach (DataRow dr0 in dt.Rows)
					{
						// Zero or null dealidx values are skipped while the comma list is built.
						// If nothing remains, no UPDATE is run.
						if (GMod.ConvertToLong(dr0["dealidx"]) != 0)
						{
							if (dealidxs != string.Empty)
							{
								dealidxs += ",";
							}
							dealidxs += dr0["dealidx"];
						}
					}

					if (dealidxs != string.Empty)
					{
						sbWhere.Clear();
						sbWhere.AppendFormat("UPDATE {0}", _money);
						sbWhere.Append(" SET dealidx = null, dealidx2 = 0");
						// Clears the link on every money row carrying one of these dealidx values,
						// not only the rows found above, by setting dealidx to null and dealidx2
						// to 0.
						sbWhere.AppendFormat(" WHERE dealidx in ({0})", dealidxs);
						GVar.Db.ExecuteNonQuery(sbWhere.ToString());
					}
				}

				//입금전표 합계
				sbWhere.Clear();
				// The subtracted total is an outer SUM over two parts: this customer's money rows
				// in range that have no link, plus money rows of any customer linked to this
				// customer's masters in range. The second part is bounded by the master's
				// dealdate, not the money row's.
				sbWhere.Append("SELECT SUM(a.total) AS total FROM (");
				sbWhere.Append("SELECT sum(total) as total");
				sbWhere.AppendFormat(" FROM {0}", _money);
				sbWhere.AppendFormat(" WHERE dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.AppendFormat(" AND ccode = {0}", _ccode);
				sbWhere.Append(" AND (dealidx = 0 OR dealidx IS NULL)");

				sbWhere.Append(" UNION ALL");
				sbWhere.Append(" SELECT sum(a.total) as total");
				sbWhere.AppendFormat(" FROM {0} AS a", _money);
				sbWhere.Append(" INNER JOIN (");
				sbWhere.Append("SELECT a.midx ");
				sbWhere.AppendFormat(" FROM {0} AS a", _mode1);
				sbWhere.AppendFormat(" INNER JOIN {0} AS b ON a.midx = b.midx", _mode2);
				sbWhere.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.AppendFormat(" AND a.ccode = {0}", _ccode);
				// Grouping the inner join by midx keeps a money row from being counted once per
				// detail line of its master.
				sbWhere.Append(" GROUP BY a.midx");
				sbWhere.Append(" ) as b on (a.dealidx = b.midx)) as a");

			}
			else
			{
				//입금전표 합계
				sbWhere.Clear();
				sbWhere.Append("SELECT sum(total) as total");
				sbWhere.AppendFormat(" FROM {0}", _money);
				sbWhere.AppendFormat(" WHERE dealdate BETWEEN '{0}' AND '{1}'", begin_month_Key,
					_date.ToString("yyyy-MM-dd"));
				sbWhere.AppendFormat(" AND ccode = {0}", _ccode);
			}

			sql = sbWhere.ToString();
			dr = GVar.Db.GetDataRow(sql);
			// Same NULL guard as above, written with IsNull on the column name.
			if (dr != null && !dr.IsNull("total"))
			{
				dBalance -= Convert.ToDouble(dr["total"]);
			}

			return dBalance;
		}//of GetCurnBalance

		/// <summary>
		/// 신용한도 초과인가?
		/// </summary>
		/// <param name="_db"></param>
		/// <param name="_ccode"></param>
		/// <param name="_addAmount"></param>
		/// <returns></returns>
		public static bool IsOverCreditLimit(Database _db, int _ccode, double _addAmount)
		{
			return false;
		}//of IsOverCreditLimit

		/// <summary>
		/// 신용한도 초과인가? (DB처리 하지않고 메모리단계에서 한도 초과 체크 하는 경우)
		/// </summary>
		public static bool IsOverCreditLimit(DataRow _dtRowCust, double _curBalance, double _addAmount)
		{
			return false;
		}//of IsOverCreditLimit

		/// <summary>
		/// Returns true only when limit_amt is nonzero and limit_amt_off_yn is false. The direct
		/// casts need the columns to hold exactly bool and double; DBNull or another numeric type
		/// throws.
		/// </summary>
		public static bool IsExistCreditLimit(DataRow _dtRowCust)
		{
			bool bLimitAmtOn = (bool)_dtRowCust["limit_amt_off_yn"];

			if ((double)_dtRowCust["limit_amt"] == 0 || bLimitAmtOn == true)
			{
				return false;
			}

			return true;
		}

		#region 일괄 전표 처리에서 사용하는 메서드
		/// <summary>
		/// Builds opening balances as of the day before _dtBasedate for a set of customers and
		/// returns them as a DataTable. It loads the begin rows for the last carried month joined
		/// to customers, then adds document totals and subtracts money totals (amount + dc +
		/// usepoint) in memory. BUY and SALE sides add into begin_arrear and begin_recvbl
		/// respectively. _bAllSum collapses everything into one row with code 0. When no begin row
		/// passes the filters, the method returns null, the same value it returns on a failed
		/// query.
		/// </summary>
		public static DataTable GetCustPrev(Database _db, DateTime _dtBasedate, string _sCcode, BizMode _bMode = BizMode.BOTH, bool _bAllSum=false, bool _bShowProgress = false, bool _bBothOnly = false, int _iCharge = -1, int _iChargeType = 0, int _iOcode = -1, string _sCmultiSel = "", int _iGroupCode = 0, bool _bHiddenExclude = false)
		{
			DataTable dtRet = null;

			if (_sCcode != "")
			{
				// ToCodeList keeps only numeric entries and returns "NULL" when none survive,
				// which makes the filter match no customer.
				_sCcode = ToCodeList(_sCcode);
			}

			string sqlBuy = string.Empty;
			string sqlWhere = string.Empty;
			string sqlFilter = string.Empty;
			int iStart, iLast;

			string _beginField = string.Empty;
			string _mode1 = string.Empty;
			string _mode2 = string.Empty;
			string _money = string.Empty;

			string begin_month = "";
			string begin_month_key = "";
			string dealDate = "";

			int iOcode = 0;

			// -1 means the office of the logged-in user. A zero or negative office skips the
			// office filter below.
			if (_iOcode == -1)
			{
				iOcode = GVar.LoginUser.OfficeCode;
			}
			else
			{
				iOcode = _iOcode;
			}

			dealDate = GMod.AddDay(_dtBasedate, -1, "yyyy-MM-dd");

			sqlWhere = "";

			// Filter priority: one code, then _sCmultiSel appended verbatim after "c.code" (the
			// caller passes the whole operator clause, such as an IN list), then the customer
			// category. Only when none of these is given do the office/shared and hidden filters
			// apply. The biztype and charge filters below always apply.
			if (_sCcode != "")
			{
				sqlWhere += " and c.code = " + _sCcode;
			}
			else if (_sCmultiSel != "")
			{
				sqlWhere += " and c.code " + _sCmultiSel;
			}
			else if (_iGroupCode > 0)
			{
				sqlWhere += " and c.cust_cate_code  = " + _iGroupCode;
			}
			else
			{
				if (iOcode > 0)
				{
					sqlWhere += " and (c.ocode  = " + iOcode.ToString() + " or c.custshare = true)";
				}

				if (_bHiddenExclude)
				{
					sqlWhere += " and c.hidden = 0";
				}
			}

			if (_bBothOnly)
			{
				sqlWhere += " and c.biztype = " + ((int)BizMode.BOTH).ToString();
			}

			// Charge type 0 filters on the customer's own charge person. Any other value filters
			// on d.charge_code, the document's or money row's charge person, since d is the detail
			// or money table in the loop queries.
			if (_iCharge != -1)
			{
				if (_iChargeType == 0) //거래처 담당자
				{
					sqlWhere += " and c.charge_code = " + _iCharge.ToString();
				}
				else
				{
					sqlWhere += " and d.charge_code = " + _iCharge.ToString();
				}
			}

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonth(_db, _dtBasedate);
			if (begin_month != "0000-00")
			{
				begin_month_key = begin_month + "-01";
			}
			else
			{
				begin_month_key = "0000-00-00";
			}

			sqlBuy = "";
			if (_bAllSum)
			{
				// The all-sum row uses the literal code 0 because the loop queries also return
				// ccode 0 in that mode, and the in-memory match looks up rows by "code = ccode".
				sqlBuy += " select 0 as code, sum(b.begin_arrear) as begin_arrear, sum(b.begin_recvbl) as begin_recvbl, sum(b.begin_pt) as begin_pt, '' as comp_name, '' as comp_alias, '' as biztype ";
			}
			else
			{
				sqlBuy += " select c.code, b.begin_arrear, b.begin_recvbl, b.begin_pt, c.comp_name, c.comp_alias, c.biztype ";
			}
			sqlBuy += " from customers as c ";
			sqlBuy += " inner join customer_begin_balance as b on c.code = b.ccode ";
			sqlBuy += " where b.yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			// The begin-balance query has no table aliased d, so a document-charge filter is
			// rewritten onto the customer's charge_code.
			sqlBuy += sqlWhere.Replace("d.charge_code", "c.charge_code");

			dtRet = _db.GetDataTable(sqlBuy);	//전잔 데이타 가져오기
			if (dtRet == null)
			{
				return dtRet;
			}

			if (dtRet.Rows.Count == 0)
			{
				return null;
			}

			//메모리에서 합산
			iStart = 0;
			// j = 0 is the buy side and j = 1 the sale side. BUY runs only 0, SALE only 1, and
			// BOTH runs both.
			iLast = 2;
			if (_bMode == BizMode.BUY)
				iLast = 1;
			else if (_bMode == BizMode.SALE)
				iStart = 1;

			for (int j = iStart; j < iLast; j++)
			{
				DataTable dt = null;
				if (j == 0)
				{
					_mode1 = "buy_m";
					_mode2 = "buy_d";
					_money = "payment";
					_beginField = "begin_arrear";
				}
				else
				{
					_mode1 = "sale_m";
					_mode2 = "sale_d";
					_money = "receive";
					_beginField = "begin_recvbl";
				}
				sqlBuy = "";

				if (_bAllSum)
				{
					sqlBuy += " select 0 as ccode, sum(d.tot_amt) as total ";
				}
				else
				{
					sqlBuy += " select m.ccode, sum(d.tot_amt) as total ";
				}
				sqlBuy += " from ((" + _mode1 + " as m ";
				sqlBuy += " inner join " + _mode2 + " as d on m.midx = d.midx) ";
				sqlBuy += " inner join customers as c on m.ccode = c.code) ";
				sqlBuy += " where ";
				sqlBuy += " m.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
				sqlBuy += sqlWhere;
				if (!_bAllSum)
				{
					sqlBuy += " group by m.ccode";
				}

				// Each grouped total is matched to dtRet rows by code through DataTable.Select. A
				// customer with transactions but no begin row for the month has no row to receive
				// them, so those totals are dropped.
				dt = _db.GetDataTable(sqlBuy);
				if (dt != null)
				{
					if (dt.Rows.Count > 0)
					{
						for (int i = 0; i < dt.Rows.Count; i++)
						{
							DataRow Dr = dt.Rows[i];
							sqlFilter = " code = " + Dr["ccode"].ToString();
							DataRow[] row = dtRet.Select(sqlFilter);
							if (row.Length > 0)
							{
								for (int k = 0; k < row.Length; k++)
								{
									// Accumulates in place. Example: begin_recvbl 100, sales 500,
									// receive amount+dc+usepoint 300 (returned as -300) gives 100
									// + 500 - 300 = 300. AcceptChanges clears the Modified state,
									// so the returned rows carry no pending edits.
									row[k][_beginField] = (Double.Parse(row[k][_beginField].ToString()) + Double.Parse(Dr["total"].ToString()));
									row[k].AcceptChanges();
								}
							}
						}
					}
				}


				dt = null;
				sqlBuy = "";

				if (_bAllSum)
				{
					// The money sum is negated in SQL so the same addition code subtracts it.
					// IFNULL turns an empty sum into 0 instead of a NULL that Double.Parse could
					// not read.
					sqlBuy += " select 0 as ccode, ifnull(sum(d.amount + d.dc + d.usepoint),0) * -1 as total ";
				}
				else
				{
					sqlBuy += " select d.ccode as ccode, ifnull(sum(d.amount + d.dc + d.usepoint),0) * -1 as total ";
				}
				sqlBuy += " from " + _money + " as d ";
				sqlBuy += " inner join customers as c on d.ccode = c.code ";
				sqlBuy += " where ";
				sqlBuy += " d.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
				sqlBuy += sqlWhere;
				if (!_bAllSum)
				{
					sqlBuy += " group by d.ccode";
				}

				dt = _db.GetDataTable(sqlBuy);
				if (dt != null)
				{
					if (dt.Rows.Count > 0)
					{
						for (int i = 0; i < dt.Rows.Count; i++)
						{
							DataRow Dr = dt.Rows[i];
							sqlFilter = " code = " + Dr["ccode"].ToString();
							DataRow[] row = dtRet.Select(sqlFilter);
							if (row.Length > 0)
							{
								for (int k = 0; k < row.Length; k++)
								{
									row[k][_beginField] = (Double.Parse(row[k][_beginField].ToString()) + Double.Parse(Dr["total"].ToString()));
									row[k].AcceptChanges();
								}
							}
						}
					}
				}
			}

			// Returns a Copy of the accumulated table, so the caller gets a separate DataTable
			// holding the same rows.
			dtRet = dtRet.Copy();

			return dtRet;
		}//of GetCustPrev

		/// <summary>
		/// 초기금액을 입력한다.
		/// </summary>
		/// <param name="_db"></param>
		/// <param name="_sCcode"></param>
		/// <param name="_dAmount_buy"></param>
		/// <param name="_dAmount_sale"></param>
		/// <param name="_dAmount_point"></param>
		/// <param name="_Mon">월구분 전월잔액(0)</param>
		/// <returns></returns>
		public static bool InsertBaseBaln(Database _db, string _sCcode, double _dAmount_buy, double _dAmount_sale, double _dAmount_point, string _Mon = "")
		{
			// Inserts one customer_begin_balance row for one month and one customer. _Mon defaults
			// to the current month as yyyyMM text. The code passes through ToCodeList, so
			// non-numeric input becomes NULL. Creator and updater are both the logged-in user.
			// Returns false when no row was inserted.
			string sql = string.Empty;
			StringBuilder sbWhere = new StringBuilder();
			if (_Mon == "")
			{
				_Mon = DateTime.Now.ToString("yyyyMM");
			}

			sql = "INSERT INTO customer_begin_balance (yyyymm, ccode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
			_db.InsertAppendN(sbWhere, _Mon);
			_db.InsertAppendN(sbWhere, ToCodeList(_sCcode));
			_db.InsertAppendN(sbWhere, _dAmount_buy);
			_db.InsertAppendN(sbWhere, _dAmount_sale);
			_db.InsertAppendN(sbWhere, _dAmount_point);
			_db.InsertAppendN(sbWhere, "NOW()");
			_db.InsertAppendN(sbWhere, GVar.LoginUser.UserCode);
			_db.InsertAppendN(sbWhere, GVar.LoginUser.UserCode);
			sbWhere.Append(")");
			sql += sbWhere.ToString();
			if (_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}//of InsertBaseBaln

		/// <summary>
		/// Overwrites cur_arrear and cur_recvbl with the given totals instead of adding to them.
		/// Only a negative result counts as failure, so an update that affects no row (for example
		/// an unknown code) still returns true.
		/// </summary>
		public static bool UpdateCurrentBalanceTotal(Database _db, string _sCcode, double _dAmount_buy, double _dAmount_sale)
		{
			string sql = string.Empty;
			StringBuilder sbWhere = new StringBuilder();

			sql = "UPDATE customers SET ";
			_db.UpdateAppendN(sbWhere, "cur_arrear", _dAmount_buy);
			_db.UpdateAppendN(sbWhere, "cur_recvbl", _dAmount_sale);
			sbWhere.AppendFormat(" WHERE code={0}", ToCodeList(_sCcode));
			sql += sbWhere.ToString();
			if (_db.ExecuteNonQuery(sql) < 0)
			{
				return false;
			}
			return true;
		}//of UpdateCurrentBalanceTotal


		/// <summary>
		/// One SQL statement that returns arrear, recvbl and pt per customer as of the day before
		/// _sBaseDate, ordered by ccode. An optional comma list of codes limits every branch.
		/// DateTime.Parse throws if _sBaseDate is not a readable date.
		/// </summary>
		public static DataTable GetCustAllPrev(Database _db, string _sBaseDate, string _sCcode="")
		{
			string sql = string.Empty;
			string begin_month = "";
			string begin_month_key = "";
			string dealDate = "";

			dealDate = GMod.AddDay(DateTime.Parse(_sBaseDate), -1, "yyyy-MM-dd");

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonth(_db, DateTime.Parse(_sBaseDate));
			begin_month_key = (begin_month != "0000-00") ? begin_month + "-01" : "0000-00-00";

			// The base date text is escaped before it is embedded in the point branches. dealDate
			// was already derived from the parsed value above.
			_sBaseDate = GVar.Db.AddSlashes(_sBaseDate).ToString();
			if (_sCcode != "")
			{
				_sCcode = ToCodeList(_sCcode);
			}

			sql = "";
			// The outer query sums the union branches below per customer. Each branch fills only
			// its own column and puts 0 in the others.
			sql += " select a.ccode, sum(arrear) as arrear, sum(a.recvbl) as recvbl, sum(pt) as pt ";
			sql += " from ";
			sql += " (select a.ccode, a.begin_arrear as arrear, a.begin_recvbl as recvbl, a.begin_pt as pt ";
			sql += " from customer_begin_balance as a ";
			sql += " where ";
			sql += " a.yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " union all ";
			// Purchase and sale totals run from the begin month's first day to the day before the
			// base date, the same range GetCustPrev uses.
			sql += " select a.ccode, sum(b.tot_amt) as arrear, 0 as recvbl, 0 as pt  ";
			sql += " from buy_m as a ";
			sql += " inner join buy_d as b  on a.midx = b.midx ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			sql += " select a.ccode, 0 as arrear, sum(b.tot_amt) as recvbl, 0 as pt  ";
			sql += " from sale_m as a ";
			sql += " inner join sale_d as b  on a.midx = b.midx ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			// Payments and receipts subtract amount + dc + usepoint, negated in SQL. IFNULL keeps
			// a customer with no money rows in the group at 0 rather than NULL.
			sql += " select a.ccode, ";
			sql += " ifnull(sum(a.amount + a.dc + a.usepoint),0) * -1 as arrear, ";
			sql += " 0 as recvbl, 0 as pt   ";
			sql += " from payment as a ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			sql += " select a.ccode, 0 as arrear, ";
			sql += " ifnull(sum(a.amount + a.dc + a.usepoint),0) * -1 as recvbl,";
			sql += " 0 as pt   ";
			sql += " from receive as a ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			// Points combine saved points minus used points from receive and adjustments from
			// point_edit. These use every date before _sBaseDate, not the begin-month range, and
			// are added to the carried begin_pt. Only customers with biztype 1 or 2 are counted.
			sql += " select a.ccode, 0 as arrear, 0 as recvbl, sum(a.sumval) as pt ";
			sql += " from ( ";
			sql += " select a.ccode, ";
			sql += " ifnull(sum(a.`savepoint`),0) as sumval  ";
			sql += " from receive as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`savepoint` <> 0  ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			sql += " select a.ccode, ";
			sql += " ifnull(sum(a.`usepoint`),0)*-1 as sumval ";
			sql += " from receive as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`usepoint` <> 0  ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode ";
			sql += " union all ";
			sql += " select a.ccode, ";
			sql += " ifnull(sum(a.`point`),0) as sumval  ";
			sql += " from point_edit as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`point` <> 0 ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode) as a ";
			sql += " group by a.ccode) as a ";
			sql += " group by a.ccode ";
			sql += " order by a.ccode ";

			return _db.GetDataTable(sql, true);
		}
		#endregion
		#endregion

		/// <summary>
		/// Checks whether adding _addAmount would exceed the customer's credit limit and returns a
		/// message describing the excess. The effective limit is limit_amt plus han_deposit_amt.
		/// Returns false when the customer is missing, the amount is zero or negative, the
		/// effective limit is 0, or limit_amt_off_yn is set. Because the deposit is added before
		/// the zero test, a customer with limit_amt 0 but a deposit is still checked against the
		/// deposit.
		/// </summary>
		public static bool IsOverCreditLimit_Han(Database _db, int _ccode, double _addAmount, bool _useWaitingOrder, out string _sMsg)
		{
			_sMsg = "";
			string sql = string.Empty;
			sql = "SELECT code, limit_amt, cur_recvbl, comp_alias, limit_amt_off_yn, limit_amt";
			sql += " , han_deposit_amt";
			sql += " FROM customers";
			sql += string.Format(" WHERE code = {0}", _ccode);

			DataRow dataRow = _db.GetDataRow(sql);
			if (dataRow == null) return false;

			double dCurRecvbl = (double)dataRow["cur_recvbl"];

			if (_addAmount <= 0) return false;

			bool limiyAmt = (bool)dataRow["limit_amt_off_yn"];
			double limit = (double)dataRow["limit_amt"];

			//한도에 선수금을 추가한다
			double dHanDepostAmt = (double)dataRow["han_deposit_amt"];
			limit = limit + dHanDepostAmt;

			if (limit == 0 || limiyAmt == true)
			{
				return false;
			}

			double dWaitingMstAmount = 0;
			// Optionally counts orders that are still pending. Their amount is looked up through
			// GVar.Db by the customer's key.
			if (_useWaitingOrder == true)
			{
				dWaitingMstAmount = SaleOrderMstTable.GetWaitOrderAmount(GVar.Db, BizMode.SALE, (int)dataRow[CustomersTable.BASE_TABLE_PK]);
			}

			// Example: limit 1000 plus deposit 200 gives 1200. Receivable 900, pending 100 and new
			// amount 300 sum to 1300, which exceeds 1200, so the method returns true with an
			// excess of 100.
			if (limit >= (dCurRecvbl + dWaitingMstAmount + _addAmount))
			{
				return false;
			}


			StringBuilder sbMsg = new StringBuilder();
			sbMsg.AppendFormat("『{0}』의 한도가 초과되었습니다.\n", dataRow["comp_alias"]);
			sbMsg.AppendFormat("한도금액: {0:#,##0.#####}\n", limit);
			sbMsg.AppendFormat("미수금액: {0:#,##0.#####}\n", dCurRecvbl);
			if (_useWaitingOrder == true)
			{
				sbMsg.AppendFormat("미납주문: {0:#,##0.#####}\n", dWaitingMstAmount);
			}
			sbMsg.AppendFormat("현재등록: {0:#,##0.#####}\n", _addAmount);
			sbMsg.AppendFormat("초과금액: {0:#,##0.#####}\n", (dCurRecvbl + dWaitingMstAmount + _addAmount) - limit);

			_sMsg = sbMsg.ToString();

			return true;
		}//of IsOverCreditLimit_Han


		/// <summary>
		/// Office-level version of GetCustAllPrev. It returns arrear, recvbl and pt per (ccode,
		/// ocode), takes opening balances from office_x_customer_begin_balance, and finds the begin
		/// month with the office variant of the lookup. Document, money and point branches group by
		/// the document's own ocode.
		/// </summary>
		public static DataTable GetOfficeCustAllPrev(Database _db, string _sBaseDate, string _sCcode = "")
		{
			string sql = string.Empty;
			string begin_month = "";
			string begin_month_key = "";
			string dealDate = "";

			dealDate = GMod.AddDay(DateTime.Parse(_sBaseDate), -1, "yyyy-MM-dd");

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonthAtOffice(_db, DateTime.Parse(_sBaseDate));
			begin_month_key = (begin_month != "0000-00") 
				? begin_month + "-01" 
				: "0000-00-00";

			_sBaseDate = GVar.Db.AddSlashes(_sBaseDate).ToString();
			if (_sCcode != "")
			{
				_sCcode = ToCodeList(_sCcode);
			}

			sql = "";
			sql += " select a.ccode, a.ocode, sum(a.arrear) as arrear, sum(a.recvbl) as recvbl, sum(a.pt) as pt ";
			sql += " from ";
			sql += " (select a.ccode, a.ocode, a.begin_arrear as arrear, a.begin_recvbl as recvbl, a.begin_pt as pt ";
			sql += " from office_x_customer_begin_balance as a ";
			sql += " where ";
			sql += " a.yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " union all ";
			sql += " select a.ccode, a.ocode, sum(b.tot_amt) as arrear, 0 as recvbl, 0 as pt  ";
			sql += " from buy_m as a ";
			sql += " inner join buy_d as b  on a.midx = b.midx ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode, 0 as arrear, sum(b.tot_amt) as recvbl, 0 as pt  ";
			sql += " from sale_m as a ";
			sql += " inner join sale_d as b  on a.midx = b.midx ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode, ";
			sql += " ifnull(sum(a.amount + a.dc + a.usepoint),0) * -1 as arrear, ";
			sql += " 0 as recvbl, 0 as pt   ";
			sql += " from payment as a ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode, 0 as arrear, ";
			sql += " ifnull(sum(a.amount + a.dc + a.usepoint),0) * -1 as recvbl,";
			sql += " 0 as pt   ";
			sql += " from receive as a ";
			sql += " where ";
			sql += " a.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode, 0 as arrear, 0 as recvbl, sum(a.sumval) as pt ";
			sql += " from ( ";
			sql += " select a.ccode, a.ocode, ";
			sql += " ifnull(sum(a.`savepoint`),0) as sumval  ";
			sql += " from receive as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`savepoint` <> 0  ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode, ";
			sql += " ifnull(sum(a.`usepoint`),0)*-1 as sumval ";
			sql += " from receive as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`usepoint` <> 0  ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " union all ";
			sql += " select a.ccode, a.ocode,";
			sql += " ifnull(sum(a.`point`),0) as sumval  ";
			sql += " from point_edit as a ";
			sql += " inner join customers as b on a.ccode = b.code ";
			sql += " where ";
			sql += " a.`point` <> 0 ";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			sql += " and (b.biztype = 1 or b.biztype = 2) ";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode ";
			sql += " ) as a ";
			sql += " group by a.ccode, a.ocode ";
			// The second half of the outer UNION applies balance moves between offices. Each move
			// subtracts its arrear, recvbl and pt from the source office ocode_o and adds them to
			// the target ocode_i. Example: a move of 100 recvbl from office 1 to office 2 gives
			// office 1 -100 and office 2 +100, so the customer's total is unchanged.
			sql += " UNION ALL";
			sql += " SELECT a.ccode, a.ocode, SUM(a.arrear) AS arrear, SUM(a.recvbl) AS recvbl, SUM(a.pt) AS pt";
			sql += " FROM (";
			sql += " SELECT a.ccode, a.ocode_o AS ocode";      
			sql += " , SUM(a.arrear) * -1 as arrear, SUM(a.recvbl) * -1 as recvbl, SUM(a.pt) * -1 as pt";
			sql += " FROM office_x_customer_move_balance AS a";
			// Moves count only if at least one amount is nonzero and the move is dated before the
			// base date. They are not limited to the begin-month range.
			sql += " WHERE (a.arrear <> 0 OR a.recvbl <> 0 OR a.pt <> 0)";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode_o ";
			sql += " UNION ALL";
			sql += " SELECT a.ccode, a.ocode_i AS ocode";
			sql += " , SUM(a.arrear) as arrear, SUM(a.recvbl) as recvbl, SUM(a.pt) as pt";
			sql += " FROM office_x_customer_move_balance AS a";
			sql += " WHERE (a.arrear <> 0 OR a.recvbl <> 0 OR a.pt <> 0)";
			sql += " and a.dealdate < '" + _sBaseDate + "'";
			if (_sCcode != "")
			{
				sql += " and a.ccode in (" + _sCcode + ")";
			}
			sql += " group by a.ccode, a.ocode_i ";
			sql += ") as a";
			// Both halves can return the same (ccode, ocode) pair, and the final GROUP BY adds
			// them into one row.
			sql += " group by a.ccode, a.ocode) as a ";
			sql += " group by a.ccode, a.ocode ";
			sql += " order by a.ccode, a.ocode ";

			return _db.GetDataTable(sql, true);
		}

		/// <summary>
		/// Office-level version of GetCustPrev. Rows come from office_x_customer_begin_balance and
		/// are matched in memory by both code and ocode. In each side pass, a third query also adds
		/// inter-office moves for that side's balance field, arrear or recvbl. Filters, null
		/// returns and the all-sum row of code 0 and ocode 0 work as in GetCustPrev.
		/// </summary>
		public static DataTable GetOfficeCustPrev(Database _db, DateTime _dtBasedate, string _sCcode, BizMode _bMode = BizMode.BOTH, bool _bAllSum = false, bool _bShowProgress = false, bool _bBothOnly = false, int _iCharge = -1, int _iChargeType = 0, int _iOcode = -1, string _sCmultiSel = "", int _iGroupCode = 0, bool _bHiddenExclude = false)
		{
			DataTable dtRet = null;
			DataTable dt = null;

			if (_sCcode != "")
			{
				_sCcode = ToCodeList(_sCcode);
			}

			string sqlBuy = string.Empty;
			string sqlWhere = string.Empty;
			string sqlFilter = string.Empty;
			int iStart, iLast;

			string _beginField = string.Empty;
			string _mode1 = string.Empty;
			string _mode2 = string.Empty;
			string _money = string.Empty;
			string _balanceField = string.Empty;

			string begin_month = "";
			string begin_month_key = "";
			string dealDate = "";

			int iOcode = 0;

			if (_iOcode == -1)
			{
				iOcode = GVar.LoginUser.OfficeCode;
			}
			else
			{
				iOcode = _iOcode;
			}

			dealDate = GMod.AddDay(_dtBasedate, -1, "yyyy-MM-dd");

			sqlWhere = "";

			if (_sCcode != "")
			{
				sqlWhere += " and c.code = " + _sCcode;
			}
			else if (_sCmultiSel != "")
			{
				sqlWhere += " and c.code " + _sCmultiSel;
			}
			else if (_iGroupCode > 0)
			{
				sqlWhere += " and c.cust_cate_code  = " + _iGroupCode;
			}
			else
			{
				if (iOcode > 0)
				{
					sqlWhere += " and (c.ocode  = " + iOcode.ToString() + " or c.custshare = true)";
				}

				if (_bHiddenExclude)
				{
					sqlWhere += " and c.hidden = 0";
				}
			}

			if (_bBothOnly)
			{
				sqlWhere += " and c.biztype = " + ((int)BizMode.BOTH).ToString();
			}

			if (_iCharge != -1)
			{
				if (_iChargeType == 0) //거래처 담당자
				{
					sqlWhere += " and c.charge_code = " + _iCharge.ToString();
				}
				else
				{
					sqlWhere += " and d.charge_code = " + _iCharge.ToString();
				}
			}

			//선택월까지 이월된 월 회계 시작일: yyyy-MM-01
			begin_month = Options.GetLastBeginMonthAtOffice(_db, _dtBasedate);
			if (begin_month != "0000-00")
			{
				begin_month_key = begin_month + "-01";
			}
			else
			{
				begin_month_key = "0000-00-00";
			}

			sqlBuy = "";
			if (_bAllSum)
			{
				sqlBuy += " select 0 as code, 0 as ocode, sum(b.begin_arrear) as begin_arrear, sum(b.begin_recvbl) as begin_recvbl, sum(b.begin_pt) as begin_pt, '' as comp_name, '' as comp_alias, '' as biztype ";
			}
			else
			{
				sqlBuy += " select c.code, b.ocode, b.begin_arrear, b.begin_recvbl, b.begin_pt, c.comp_name, c.comp_alias, c.biztype ";
			}
			sqlBuy += " from customers as c ";
			sqlBuy += " inner join office_x_customer_begin_balance as b on c.code = b.ccode ";
			sqlBuy += " where b.yyyymm = " + Convert.ToInt32(begin_month.Replace("-", "")).ToString();
			sqlBuy += sqlWhere.Replace("d.charge_code", "c.charge_code");

			dtRet = _db.GetDataTable(sqlBuy);	//전잔 데이타 가져오기
			if (dtRet == null)
			{
				return dtRet;
			}

			if (dtRet.Rows.Count == 0)
			{
				return null;
			}

			//메모리에서 합산
			iStart = 0;
			iLast = 2;
			if (_bMode == BizMode.BUY)
				iLast = 1;
			else if (_bMode == BizMode.SALE)
				iStart = 1;

			for (int j = iStart; j < iLast; j++)
			{
				dt = null;
				if (j == 0)
				{
					_mode1 = "buy_m";
					_mode2 = "buy_d";
					_money = "payment";
					_beginField = "begin_arrear";
					// _balanceField names the column of office_x_customer_move_balance that
					// matches the current side, and is used only by the move query below.
					_balanceField = "arrear";
				}
				else
				{
					_mode1 = "sale_m";
					_mode2 = "sale_d";
					_money = "receive";
					_beginField = "begin_recvbl";
					_balanceField = "recvbl";
				}
				sqlBuy = "";

				if (_bAllSum)
				{
					sqlBuy += " select 0 as ccode, 0 as ocode, sum(d.tot_amt) as total ";
				}
				else
				{
					sqlBuy += " select m.ccode, m.ocode, sum(d.tot_amt) as total ";
				}
				sqlBuy += " from ((" + _mode1 + " as m ";
				sqlBuy += " inner join " + _mode2 + " as d on m.midx = d.midx) ";
				sqlBuy += " inner join customers as c on m.ccode = c.code) ";
				sqlBuy += " where ";
				sqlBuy += " m.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
				sqlBuy += sqlWhere;
				if (!_bAllSum)
				{
					sqlBuy += " group by m.ccode, m.ocode";
				}

				dt = _db.GetDataTable(sqlBuy);
				if (dt != null)
				{
					if (dt.Rows.Count > 0)
					{
						for (int i = 0; i < dt.Rows.Count; i++)
						{
							DataRow Dr = dt.Rows[i];
							// Rows are matched on code and ocode together, so totals from one
							// office never land on another office's begin row.
							sqlFilter = string.Format(" code = {0} AND ocode = {1}", Dr["ccode"], Dr["ocode"]);
							DataRow[] row = dtRet.Select(sqlFilter);
							if (row.Length > 0)
							{
								for (int k = 0; k < row.Length; k++)
								{
									row[k][_beginField] = (Double.Parse(row[k][_beginField].ToString()) 
										+ Double.Parse(Dr["total"].ToString()));
									row[k].AcceptChanges();
								}
							}
						}
					}
				}


				dt = null;
				sqlBuy = "";
				if (_bAllSum)
				{
					sqlBuy += " select 0 as ccode, 0 as ocode, ifnull(sum(d.amount + d.dc + d.usepoint),0) * -1 as total ";
				}
				else
				{
					sqlBuy += " select d.ccode as ccode, d.ocode, ifnull(sum(d.amount + d.dc + d.usepoint),0) * -1 as total ";
				}
				sqlBuy += " from " + _money + " as d ";
				sqlBuy += " inner join customers as c on d.ccode = c.code ";
				sqlBuy += " where ";
				sqlBuy += " d.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
				sqlBuy += sqlWhere;
				if (!_bAllSum)
				{
					sqlBuy += " group by d.ccode, d.ocode";
				}

				dt = _db.GetDataTable(sqlBuy);
				if (dt != null)
				{
					if (dt.Rows.Count > 0)
					{
						for (int i = 0; i < dt.Rows.Count; i++)
						{
							DataRow Dr = dt.Rows[i];
							sqlFilter = string.Format(" code = {0} AND ocode = {1}", Dr["ccode"], Dr["ocode"]);
							DataRow[] row = dtRet.Select(sqlFilter);
							if (row.Length > 0)
							{
								for (int k = 0; k < row.Length; k++)
								{
									row[k][_beginField] = (Double.Parse(row[k][_beginField].ToString()) + Double.Parse(Dr["total"].ToString()));
									row[k].AcceptChanges();
								}
							}
						}
					}
				}

			// Still inside the side loop, so the move query runs once per side with that side's
			// field. The outgoing moves (ocode_o, negated) and incoming moves (ocode_i) come back
			// as separate rows, and both add into the same begin field.
			sqlBuy = "";
			if (_bAllSum)
			{
				sqlBuy = sqlBuy + " select 0 as ccode, 0 as ocode, sum(m." + _balanceField+ ") * -1 as total ";
			}
			else
			{
				sqlBuy = sqlBuy + " select m.ccode, m.ocode_o" + " as ocode, sum(m." + _balanceField + ") * -1 as total ";
			}
			sqlBuy += " from (office_x_customer_move_balance as m ";
			sqlBuy += " inner join customers as c on m.ccode = c.code) ";
			sqlBuy += " where ";
			sqlBuy += " m.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			// The move table has no alias d, so a document-charge filter is rewritten onto the
			// customer's charge_code here too.
			sqlBuy += sqlWhere.Replace("d.charge_code", "c.charge_code");
			if (!_bAllSum)
			{
				sqlBuy += " group by m.ccode, m.ocode_o";
			}

			sqlBuy += " UNION ALL";
			if (_bAllSum)
			{
				sqlBuy = sqlBuy + " select 0 as ccode, 0 as ocode, sum(m." + _balanceField + ") as total ";
			}
			else
			{
				sqlBuy = sqlBuy + " select m.ccode, m.ocode_i" + " as ocode, sum(m." + _balanceField + ") as total ";
			}
			sqlBuy += " from (office_x_customer_move_balance as m ";
			sqlBuy += " inner join customers as c on m.ccode = c.code) ";
			sqlBuy += " where ";
			sqlBuy += " m.dealdate between '" + begin_month_key + "' and '" + dealDate + "'";
			sqlBuy += sqlWhere.Replace("d.charge_code", "c.charge_code");
			if (!_bAllSum)
			{
				sqlBuy += " group by m.ccode, m.ocode_i";
			}

			dt = _db.GetDataTable(sqlBuy);
			if (dt != null)
			{
				if (dt.Rows.Count > 0)
				{
					for (int i = 0; i < dt.Rows.Count; i++)
					{
						DataRow Dr = dt.Rows[i];
						sqlFilter = string.Format(" code = {0} AND ocode = {1}", Dr["ccode"], Dr["ocode"]);
						DataRow[] row = dtRet.Select(sqlFilter);
						if (row.Length > 0)
						{
							for (int k = 0; k < row.Length; k++)
							{
								row[k][_beginField] = (Double.Parse(row[k][_beginField].ToString()) + Double.Parse(Dr["total"].ToString()));
								row[k].AcceptChanges();
							}
						}
					}
				}
			}
			}

			dt = null;
			dtRet = dtRet.Copy();

			return dtRet;
		}

		/// <summary>
		/// Insert order matters: the customers insert assigns the key and code1 on the row, and
		/// every later step reads that key. If a later step fails, the method returns false while
		/// the customers row already exists, because this method runs no transaction.
		/// </summary>
		public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
			{
				return false;
			}

			if (!InsertCustomersTable(_dtRow))
			{
				return false;
			}

			if (!InsertCustomerBeginBalanceTable(_dtRow))
			{
				return false;
			}

			// The image upload runs only when the shared config value parses as true. bool.Parse
			// throws on any non-boolean text.
			if (bool.Parse(GVar.ConfigDB.GetValue("거래처이미지웹공유", "False")))
			{
				UpLoadProd(_dtRow, false);
			}

			if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
			{
				// Creates the per-office begin and current balance rows for the new key when the
				// office add-on is enabled. Their results are not checked.
				OfficeXCustomerBalanceTable.InsertOfficeXCustomerBeginBalanceTable(m_db, GMod.ConvertToInt(_dtRow[KeyField]), null);
				OfficeXCustomerBalanceTable.InsertOfficeXCustomerCurrentBalanceTable(m_db, GMod.ConvertToInt(_dtRow[KeyField]), null);
			}

			return true;
		}//of InsertRow

		/// <summary>
		/// Inserts the customers row, generating code1 when it is blank. When a code1 of '999999'
		/// already exists, the next code cannot be max + 1, so it searches for a gap instead.
		/// Otherwise it asks GetNextCodeNum for the next six-digit value. On success, the new key
		/// and any generated code1 are written back to the row.
		/// </summary>
		private bool InsertCustomersTable(DataRow _dtRow)
		{
			string newCode1 = string.Empty;
			string sql;
			StringBuilder sbValues;

			if (string.IsNullOrEmpty(_dtRow["code1"].ToString()))
			{
				string sqlLast = string.Format("SELECT code1 as cnt FROM customers WHERE code1='999999'");
				object lastCode = GVar.Db.ExecuteScalarObject(sqlLast);
				// The probe returns '999999' or nothing. Nothing converts to 0, so only an
				// existing top code sends the search into the window scan.
				if (GMod.ConvertToInt(lastCode) > 0)
				{
					int iNextCode;
					if (lastCode.ToString() == "999999")
					{
						// Scans up to 100 windows of 10000 codes (000001-010000, 010001-020000,
						// and so on) for the first window whose highest code is below its upper
						// bound. The six-digit zero padding makes the text BETWEEN order the same
						// as the numbers.
						int iRangeFrom = 1;
						int iRangeTo = 10000;
						for (int i = 0; i < 100; i++)
						{
							string sqlRange = string.Format("SELECT MAX(code1) FROM customers WHERE code1 between '{0}' and '{1}'",
								string.Format("{0:000000}", iRangeFrom), string.Format("{0:000000}", iRangeTo));
							object rangeMax = GVar.Db.ExecuteScalarObject(sqlRange);
							// An empty window makes lastCode one below its start. For the second
							// window that is '010000', so the new code becomes 010001.
							if (GMod.ConvertToInt(rangeMax.ToString()) == 0)
							{
								lastCode = string.Format("{0:000000}", iRangeFrom - 1);
								break;
							}

							// A window that is not full continues from its highest code. For
							// example, a highest code of 004512 in the first window gives 004513.
							if (GMod.ConvertToInt(rangeMax.ToString()) < iRangeTo)
							{
								lastCode = rangeMax;
								break;
							}

							iRangeFrom += 10000;
							iRangeTo += 10000;
							// The last window is capped at 999999. If every window is full,
							// lastCode keeps '999999' and the next value computed is 1000000.
							if (iRangeTo >= 1000000)
							{
								iRangeTo = 999999;
							}
						}
					}

					iNextCode = int.Parse(lastCode.ToString());
					iNextCode++;
					newCode1 = iNextCode.ToString().PadLeft(6, '0');
				}
				else
				{
					newCode1 = m_db.GetNextCodeNum(BASE_TABLE, "code1", 6, "");
				}

				// An empty result from the code generator aborts the insert before any SQL runs.
				if (newCode1.Equals(string.Empty))
				{
					return false;
				}
			}
			else
			{
				newCode1 = _dtRow["code1"].ToString();
			}

			sbValues = new StringBuilder();
			// The VALUES appended below must follow this column list in exactly the same order.
			// Adding a column means adding it in both places at the same position.
			sql = "INSERT INTO customers (cust_ocode, cust_cate_code, cust_cate2_code, cust_cate3_code, biztype, code1, code2, ocode, charge_code, comp_name, comp_alias, ceo_name, comp_sn, sub_comp_sn, opendate, zipcode, addr_m, addr_d, biz_status, biz_item, telno, telno2, telno3, telno4, hpno, faxno, email, hidden, remarks, `memo`, tax_charge_name, tax_charge_hpno, tax_charge_email, tax_charge_name2, tax_charge_hpno2, tax_charge_email2, tradestop_yn, custshare, vattype, buy_dcrate, sale_dcrate, cur_arrear, cur_recvbl, cur_pt, data_created, data_creator, data_updater, bankbook_code_sale, bankbook_code_buy, cust_bankbook";
			sql += ", cust_bankcode, cust_accountholder, cust_bank_remarks";
			sql += ", pic1, pic2, pic3";
			sql += ", taxptype";
			sql += ", tax_charge_main_add_email1, tax_charge_main_add_email2, tax_charge_main_add_email3, tax_charge_main_add_email4";
			sql += ", tax_charge_main_add_bigo1, tax_charge_main_add_bigo2, tax_charge_main_add_bigo3, tax_charge_main_add_bigo4";
			sql += ", tax_charge_sub_add_email1, tax_charge_sub_add_email2, tax_charge_sub_add_email3, tax_charge_sub_add_email4";
			sql += ", tax_charge_sub_add_bigo1, tax_charge_sub_add_bigo2, tax_charge_sub_add_bigo3, tax_charge_sub_add_bigo4";
			sql += ", tax_charge_main_base, tax_charge_sub_base ";
			sql += ", dealtype ";
			sql += ", cus_id, cus_passwd";
			sql += ") VALUES (";

			// The N helpers append values unquoted (they also carry NOW(), NULL and SHA2(...)
			// expressions), while the A helpers are used for text. The D helper is used for the
			// date column.
			m_db.InsertAppendN(sbValues, _dtRow["cust_ocode"]);
			m_db.InsertAppendN(sbValues, _dtRow["cust_cate_code"]);
			m_db.InsertAppendN(sbValues, _dtRow["cust_cate2_code"]);
			m_db.InsertAppendN(sbValues, _dtRow["cust_cate3_code"]);
			m_db.InsertAppendN(sbValues, _dtRow["biztype"]);
			m_db.InsertAppendA(sbValues, newCode1);
			m_db.InsertAppendA(sbValues, _dtRow["code2"]);
			m_db.InsertAppendN(sbValues, _dtRow["ocode"]);
			m_db.InsertAppendN(sbValues, _dtRow["charge_code"]);
			m_db.InsertAppendA(sbValues, GMod.CnvSQLData(_dtRow["comp_name"].ToString(), false));
			m_db.InsertAppendA(sbValues, GMod.CnvSQLData(_dtRow["comp_alias"].ToString(), false));
			m_db.InsertAppendA(sbValues, _dtRow["ceo_name"]);
			m_db.InsertAppendA(sbValues, _dtRow["comp_sn"]);
			m_db.InsertAppendA(sbValues, _dtRow["sub_comp_sn"]);
			m_db.InsertAppendD(sbValues, _dtRow["opendate"]);
			m_db.InsertAppendA(sbValues, _dtRow["zipcode"]);
			m_db.InsertAppendA(sbValues, _dtRow["addr_m"]);
			m_db.InsertAppendA(sbValues, _dtRow["addr_d"]);
			m_db.InsertAppendA(sbValues, _dtRow["biz_status"]);
			m_db.InsertAppendA(sbValues, _dtRow["biz_item"]);
			m_db.InsertAppendA(sbValues, _dtRow["telno"]);
			m_db.InsertAppendA(sbValues, _dtRow["telno2"]);
			m_db.InsertAppendA(sbValues, _dtRow["telno3"]);
			m_db.InsertAppendA(sbValues, _dtRow["telno4"]);
			m_db.InsertAppendA(sbValues, _dtRow["hpno"]);
			m_db.InsertAppendA(sbValues, _dtRow["faxno"]);
			m_db.InsertAppendA(sbValues, _dtRow["email"]);
			m_db.InsertAppendN(sbValues, _dtRow["hidden"]);
			m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
			m_db.InsertAppendA(sbValues, _dtRow["memo"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_name"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_hpno"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_email"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_name2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_hpno2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_email2"]);
			m_db.InsertAppendN(sbValues, _dtRow["tradestop_yn"]);
			m_db.InsertAppendN(sbValues, _dtRow["custshare"]);
			m_db.InsertAppendN(sbValues, _dtRow["vattype"]);
			m_db.InsertAppendN(sbValues, _dtRow["buy_dcrate"]);
			m_db.InsertAppendN(sbValues, _dtRow["sale_dcrate"]);
			m_db.InsertAppendN(sbValues, _dtRow["cur_arrear"]);
			m_db.InsertAppendN(sbValues, _dtRow["cur_recvbl"]);
			m_db.InsertAppendN(sbValues, _dtRow["cur_pt"]);
			m_db.InsertAppendN(sbValues, "NOW()");
			m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
			m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);

			// An empty bankbook code is stored as SQL NULL rather than an empty string.
			// GetSelectQuery turns NULL back into '' with IFNULL, so the form round-trips.
			if (string.IsNullOrEmpty(_dtRow["bankbook_code_sale"].ToString()))
			{
				m_db.InsertAppendN(sbValues, "NULL");
			}
			else
			{
				m_db.InsertAppendN(sbValues, _dtRow["bankbook_code_sale"]);
			}

			if (string.IsNullOrEmpty(_dtRow["bankbook_code_buy"].ToString()))
			{
				m_db.InsertAppendN(sbValues, "NULL");
			}
			else
			{
				m_db.InsertAppendN(sbValues, _dtRow["bankbook_code_buy"]);
			}

			m_db.InsertAppendA(sbValues, _dtRow["cust_bankbook"]);
			m_db.InsertAppendA(sbValues, _dtRow["cust_bankcode"]);
			m_db.InsertAppendA(sbValues, _dtRow["cust_accountholder"]);
			m_db.InsertAppendA(sbValues, _dtRow["cust_bank_remarks"]);
			m_db.InsertAppendA(sbValues, _dtRow["pic1"]);
			m_db.InsertAppendA(sbValues, _dtRow["pic2"]);
			m_db.InsertAppendA(sbValues, _dtRow["pic3"]);
			m_db.InsertAppendN(sbValues, _dtRow["taxptype"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_email1"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_email2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_email3"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_email4"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_bigo1"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_bigo2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_bigo3"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_main_add_bigo4"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_email1"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_email2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_email3"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_email4"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_bigo1"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_bigo2"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_bigo3"]);
			m_db.InsertAppendA(sbValues, _dtRow["tax_charge_sub_add_bigo4"]);
			m_db.InsertAppendN(sbValues, _dtRow["tax_charge_main_base"]);
			m_db.InsertAppendN(sbValues, _dtRow["tax_charge_sub_base"]);
			m_db.InsertAppendN(sbValues, _dtRow["dealtype"]);
			m_db.InsertAppendA(sbValues, _dtRow["cus_id"]);

			// With a login id, the database computes a SHA2-256 hash of the escaped password text.
			// Without an id, the password column is NULL.
			if (string.IsNullOrEmpty(_dtRow["cus_id"].ToString()))
			{
				m_db.InsertAppendN(sbValues, "NULL");
			}
			else
			{
				m_db.InsertAppendN(sbValues, string.Format("SHA2('{0}', 256)", GVar.Db.AddSlashes(_dtRow["cus_passwd"])));
			}

			sbValues.Append(")");
			sql += sbValues.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			// The generated key is written into the row. InsertCustomerBeginBalanceTable and the
			// office balance calls read it from there.
			_dtRow[KeyField] = m_db.GetLastInsertID();

			// A generated code1 is copied back so the caller's row shows the code that was
			// actually saved.
			if (string.IsNullOrEmpty(_dtRow["code1"].ToString()))
			{
				_dtRow["code1"] = newCode1;
			}

			return true;
		}//of InsertCustomersTable

		/// <summary>
		/// Gives a new customer one begin-balance row for every month already present in
		/// customer_begin_balance, each with the same begin amounts. The balance queries inner-join
		/// on yyyymm, so a missing month would hide the customer. When the table has no rows at
		/// all, a single initial row with yyyymm 0 is written. Stops at the first failed insert and
		/// returns false.
		/// </summary>
		private bool InsertCustomerBeginBalanceTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			StringBuilder sbValues = new StringBuilder();
			DataTable dtMonths = null;

			sql = "SELECT DISTINCT YYYYMM AS yyyymm FROM customer_begin_balance";
			dtMonths = m_db.GetDataTable(sql, true);

			if (dtMonths != null && dtMonths.Rows.Count > 0)
			{
				foreach (DataRow drMonth in dtMonths.Rows)
				{
					sbValues.Clear();
					sql = "INSERT INTO customer_begin_balance (yyyymm, ccode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
					m_db.InsertAppendN(sbValues, drMonth["yyyymm"]);
					m_db.InsertAppendN(sbValues, _dtRow[KeyField]);
					m_db.InsertAppendN(sbValues, _dtRow["begin_arrear"]);
					m_db.InsertAppendN(sbValues, _dtRow["begin_recvbl"]);
					m_db.InsertAppendN(sbValues, _dtRow["begin_pt"]);
					m_db.InsertAppendN(sbValues, "NOW()");
					m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
					m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
					sbValues.Append(")");
					sql += sbValues.ToString();

					if (m_db.ExecuteNonQuery(sql) <= 0)
					{
						return false;
					}
				}
			}
			else
			{
				sbValues.Clear();
				sql = "INSERT INTO customer_begin_balance (yyyymm, ccode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
				m_db.InsertAppendN(sbValues, 0);
				m_db.InsertAppendN(sbValues, _dtRow[KeyField]);
				m_db.InsertAppendN(sbValues, _dtRow["begin_arrear"]);
				m_db.InsertAppendN(sbValues, _dtRow["begin_recvbl"]);
				m_db.InsertAppendN(sbValues, _dtRow["begin_pt"]);
				m_db.InsertAppendN(sbValues, "NOW()");
				m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
				m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
				sbValues.Append(")");
				sql += sbValues.ToString();

				if (m_db.ExecuteNonQuery(sql) <= 0)
				{
					return false;
				}
			}

			return true;
		}//of InsertCustomerBeginBalanceTable

		/// <summary>
		/// Writes the customers row first, then optional image upload, then, if any balance flag is
		/// set, the initial begin-balance row. Each step returns false on failure, leaving earlier
		/// steps in place.
		/// </summary>
		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
			{
				return false;
			}

			if (!UpdateCustomersTable(_dtRow))
			{
				return false;
			}

			if (bool.Parse(GVar.ConfigDB.GetValue("거래처이미지웹공유", "False")))
			{
				UpLoadProd(_dtRow, false);
			}

			if (bAmtUpdate_Sale || bAmtUpdate_Buy || bAmtUpdate_Pt)
			{
				if (!UpdateCustomerBeginBalanceTable(_dtRow))
				{
					return false;
				}
			}

			return true;
		}//of UpdateRow

		/// <summary>
		/// Rewrites every editable customers column from the row by key. The current balance
		/// columns are included only when their flag is set, so a caller can save other fields
		/// without overwriting balances that other code keeps up to date. Zero affected rows
		/// returns false, and the change log is written only after a successful update.
		/// </summary>
		private bool UpdateCustomersTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			StringBuilder sbSet = new StringBuilder();

			sql = "UPDATE customers SET ";
			m_db.UpdateAppendN(sbSet, _dtRow, "cust_ocode");
			m_db.UpdateAppendN(sbSet, _dtRow, "cust_cate_code");
			m_db.UpdateAppendN(sbSet, _dtRow, "cust_cate2_code");
			m_db.UpdateAppendN(sbSet, _dtRow, "cust_cate3_code");
			m_db.UpdateAppendN(sbSet, _dtRow, "biztype");
			m_db.UpdateAppendA(sbSet, _dtRow, "code2");
			m_db.UpdateAppendN(sbSet, _dtRow, "ocode");
			m_db.UpdateAppendN(sbSet, _dtRow, "charge_code");
			m_db.UpdateAppendA(sbSet, _dtRow, "comp_name");
			m_db.UpdateAppendA(sbSet, _dtRow, "comp_alias");
			m_db.UpdateAppendA(sbSet, _dtRow, "ceo_name");
			m_db.UpdateAppendA(sbSet, _dtRow, "comp_sn");
			m_db.UpdateAppendA(sbSet, _dtRow, "sub_comp_sn");
			m_db.UpdateAppendA(sbSet, _dtRow, "zipcode");
			m_db.UpdateAppendA(sbSet, _dtRow, "addr_m");
			m_db.UpdateAppendA(sbSet, _dtRow, "addr_d");
			m_db.UpdateAppendA(sbSet, _dtRow, "biz_status");
			m_db.UpdateAppendA(sbSet, _dtRow, "biz_item");
			m_db.UpdateAppendA(sbSet, _dtRow, "telno");
			m_db.UpdateAppendA(sbSet, _dtRow, "telno2");
			m_db.UpdateAppendA(sbSet, _dtRow, "telno3");
			m_db.UpdateAppendA(sbSet, _dtRow, "telno4");
			m_db.UpdateAppendA(sbSet, _dtRow, "hpno");
			m_db.UpdateAppendA(sbSet, _dtRow, "faxno");
			m_db.UpdateAppendA(sbSet, _dtRow, "email");
			m_db.UpdateAppendD(sbSet, _dtRow, "opendate");
			m_db.UpdateAppendN(sbSet, _dtRow, "hidden");
			m_db.UpdateAppendA(sbSet, _dtRow, "remarks");
			m_db.UpdateAppendA(sbSet, _dtRow, "memo");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_name");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_hpno");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_email");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_name2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_hpno2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_email2");
			m_db.UpdateAppendN(sbSet, _dtRow, "tradestop_yn");
			m_db.UpdateAppendN(sbSet, _dtRow, "custshare");
			m_db.UpdateAppendN(sbSet, _dtRow, "vattype");
			m_db.UpdateAppendN(sbSet, _dtRow, "buy_dcrate");
			m_db.UpdateAppendN(sbSet, _dtRow, "sale_dcrate");

			if (bAmtUpdate_Buy)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "cur_arrear");
			}

			if (bAmtUpdate_Sale)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "cur_recvbl");
			}

			if (bAmtUpdate_Pt)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "cur_pt");
			}

			m_db.UpdateAppendN(sbSet, _dtRow, "data_updater");
			m_db.UpdateAppendA(sbSet, _dtRow, "cus_id");

			// A blank login id clears the stored password. An id with a new non-empty password
			// stores a fresh SHA2 hash. An id with an empty password keeps the stored hash,
			// because GetSelectQuery loads cus_passwd as '' and an untouched form therefore saves
			// nothing.
			if (string.IsNullOrEmpty(_dtRow["cus_id"].ToString()))
			{
				m_db.UpdateAppendN(sbSet, "cus_passwd", "NULL");
			}
			else if (!string.IsNullOrEmpty(_dtRow["cus_passwd"].ToString()))
			{
				// Appended directly with its own leading comma, which relies on cus_id having been
				// appended just before.
				sbSet.AppendFormat(", cus_passwd = SHA2('{0}', 256)", GVar.Db.AddSlashes(_dtRow["cus_passwd"]));
			}

			if (string.IsNullOrEmpty(_dtRow["bankbook_code_sale"].ToString()))
			{
				m_db.UpdateAppendN(sbSet, "bankbook_code_sale", "NULL");
			}
			else
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "bankbook_code_sale");
			}

			if (string.IsNullOrEmpty(_dtRow["bankbook_code_buy"].ToString()))
			{
				m_db.UpdateAppendN(sbSet, "bankbook_code_buy", "NULL");
			}
			else
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "bankbook_code_buy");
			}

			m_db.UpdateAppendA(sbSet, _dtRow, "cust_bankbook");
			m_db.UpdateAppendA(sbSet, _dtRow, "cust_bankcode");
			m_db.UpdateAppendA(sbSet, _dtRow, "cust_accountholder");
			m_db.UpdateAppendA(sbSet, _dtRow, "cust_bank_remarks");
			m_db.UpdateAppendA(sbSet, _dtRow, "pic1");
			m_db.UpdateAppendA(sbSet, _dtRow, "pic2");
			m_db.UpdateAppendA(sbSet, _dtRow, "pic3");
			m_db.UpdateAppendN(sbSet, _dtRow, "taxptype");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_email1");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_email2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_email3");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_email4");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_bigo1");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_bigo2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_bigo3");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_main_add_bigo4");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_email1");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_email2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_email3");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_email4");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_bigo1");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_bigo2");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_bigo3");
			m_db.UpdateAppendA(sbSet, _dtRow, "tax_charge_sub_add_bigo4");
			m_db.UpdateAppendN(sbSet, _dtRow, "tax_charge_main_base");
			m_db.UpdateAppendN(sbSet, _dtRow, "tax_charge_sub_base");
			m_db.UpdateAppendN(sbSet, _dtRow, "dealtype");
			m_db.UpdateAppendN(sbSet, _dtRow, "update_version");
			m_db.UpdateAppendN(sbSet, _dtRow, "charge_code2");
			m_db.UpdateAppendN(sbSet, _dtRow, "smsnonuse");
			m_db.UpdateAppendN(sbSet, _dtRow, "sale_price_no");
			m_db.UpdateAppendN(sbSet, _dtRow, "limit_amt");
			m_db.UpdateAppendN(sbSet, _dtRow, "min_order_amt");
			m_db.UpdateAppendN(sbSet, _dtRow, "print_recvbl");
			m_db.UpdateAppendN(sbSet, _dtRow, "settlement_day");
			m_db.UpdateAppendN(sbSet, _dtRow, "limit_amt_off_yn");
			m_db.UpdateAppendN(sbSet, _dtRow, "buy_price_no");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define1");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define2");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define3");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define4");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define5");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define6");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define7");
			m_db.UpdateAppendA(sbSet, _dtRow, "user_define8");
			m_db.UpdateAppendN(sbSet, _dtRow, "deliverysaleyn");
			// The WHERE clause goes on the builder after the SET list, so any new column must be
			// appended above this point.
			sbSet.AppendFormat(" WHERE code = {0}", _dtRow[BASE_TABLE_PK]);

			sql += sbSet.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			// The log compares each column's Original and Current values, so the caller must not
			// call AcceptChanges on the row before UpdateRow runs.
			WriteUpdatedLog(_dtRow, "");

			return true;
		}//of UpdateCustomersTable

		/// <summary>
		/// Updates only the initial balance row (yyyymm 0). Rows for carried-forward months are
		/// left unchanged. Each begin column is written only when its flag is set, and data_updater
		/// is always set, so the SET list is never empty. Returns false if the customer has no
		/// initial row.
		/// </summary>
		private bool UpdateCustomerBeginBalanceTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			StringBuilder sbSet = new StringBuilder();

			sql = "UPDATE customer_begin_balance SET ";

			if (bAmtUpdate_Buy)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "begin_arrear");
			}

			if (bAmtUpdate_Sale)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "begin_recvbl");
			}

			if (bAmtUpdate_Pt)
			{
				m_db.UpdateAppendN(sbSet, _dtRow, "begin_pt");
			}

			m_db.UpdateAppendN(sbSet, _dtRow, "data_updater");
			sbSet.AppendFormat(" WHERE ccode={0} AND yyyymm=0", _dtRow[BASE_TABLE_PK]);

			sql += sbSet.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}//of UpdateCustomerBeginBalanceTable

		/// <summary>
		/// Runs inside a transaction. It removes begin balances and contacts, clears product_d
		/// links to the customer, reads code1, alias and biztype for the log, and then deletes the
		/// customer. The dependent deletes are not checked; only the final delete decides between
		/// commit and rollback. The delete log is written after commit, using the alias (column 1)
		/// and biztype (column 2) read beforehand.
		/// </summary>
		public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidDelete(_code))
			{
				return false;
			}

			DataRow dtRowCust;
			using (DbTransaction t = m_db.BeginTransaction())
			{
				m_db.ExecuteDeleteN("customer_begin_balance", "ccode", _code);
				m_db.ExecuteDeleteN("customer_contact", "ccode", _code);
				m_db.ExecuteNonQuery("UPDATE product_d SET cust_buy_code_d = null WHERE cust_buy_code_d = " + ToCodeList(_code));

				dtRowCust = GVar.Db.GetDataRow("SELECT code1, comp_alias, biztype FROM customers WHERE code = " + ToCodeList(_code));

				// If the customers delete removes no row, the earlier dependent deletes are rolled
				// back as well and a message box is shown.
				if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
				{
					t.Rollback();
					MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
					return false;
				}
				t.Commit();
			}

			WriteDeleteLogRow(_code, dtRowCust[1].ToString(), dtRowCust[2].ToString());

			return true;
		}//of DeleteRow

		/// <summary>
		/// Checks run in a fixed order: base checks, maximum lengths, required fields, formats,
		/// ranges, uniqueness, then the code1 prefix rule. The first failure returns false. Labels
		/// in messages follow m_BizMode. comp_sn may be up to 20 characters when OptOverCompSn is
		/// on, otherwise 14.
		/// </summary>
		public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
		{
			if (!base.IsValidInput(_saveMode, _dtRow)) return false;

			// 최대 길이 체크
			if (!IsValidCaseMaxLength("코드", "code1", _dtRow, 6)) return false;
			if (!IsValidCaseMaxLength("관리코드", "code2", _dtRow, GVar.ConfigDB.g_iCCode2MAXLength)) return false;

			string nameTitle = (m_BizMode == BizMode.SALE) ? "고객명" : "상호명";
			string aliasTitle = (m_BizMode == BizMode.SALE) ? "별칭" : "상호약칭";

			if (!IsValidCaseMaxLength(nameTitle, "comp_name", _dtRow, 70)) return false;
			if (!IsValidCaseMaxLength(aliasTitle, "comp_alias", _dtRow, 70)) return false;
			if (!IsValidCaseMaxLength("대표자명", "ceo_name", _dtRow, 30)) return false;

			if (!GVar.ConfigDB.OptOverCompSn)
			{
				if (!IsValidCaseMaxLength("사업,주민번호", "comp_sn", _dtRow, 14)) return false;
			}
			else
			{
				if (!IsValidCaseMaxLength("사업,주민번호", "comp_sn", _dtRow, 20)) return false;
			}

			if (!IsValidCaseMaxLength("종사업장번호", "sub_comp_sn", _dtRow, 4)) return false;
			if (!IsValidCaseMaxLength("우편번호", "zipcode", _dtRow, 7)) return false;
			if (!IsValidCaseMaxLength("주소동명", "addr_m", _dtRow, 150)) return false;
			if (!IsValidCaseMaxLength("주소번지", "addr_d", _dtRow, 100)) return false;
			if (!IsValidCaseMaxLength("업태", "biz_status", _dtRow, 40)) return false;
			if (!IsValidCaseMaxLength("종목", "biz_item", _dtRow, 40)) return false;
			if (!IsValidCaseMaxLength("전화번호", "telno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전화번호2", "telno2", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전화번호3", "telno3", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전화번호4", "telno4", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("휴대전화", "hpno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("팩스번호", "faxno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("이메일", "email", _dtRow, 50)) return false;
			if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
			if (!IsValidCaseMaxLength("전자계산서 주담당자", "tax_charge_name", _dtRow, 30)) return false;
			if (!IsValidCaseMaxLength("전자계산서 주담당자 휴대전화", "tax_charge_hpno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전자계산서 주담당자 이메일", "tax_charge_email", _dtRow, 50)) return false;
			if (!IsValidCaseMaxLength("전자계산서 부담당자", "tax_charge_name2", _dtRow, 30)) return false;
			if (!IsValidCaseMaxLength("전자계산서 부담당자 휴대전화", "tax_charge_hpno2", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전자계산서 부담당자 이메일", "tax_charge_email2", _dtRow, 50)) return false;

			// 필수 입력 체크
			if (_saveMode != SaveMode.ADDNEW && !IsValidCaseRequired("코드", "code1", _dtRow)) return false;
			if (!IsValidCaseRequired(nameTitle, "comp_name", _dtRow)) return false;
			if (!IsValidCaseRequired(aliasTitle, "comp_alias", _dtRow)) return false;

			// 형식 체크
			if (!IsSkipValidation("comp_sn") && !IsValidFormat(new IsValidHandler(DataVerify.IsValidSaUpJuMinNumb), "사업,주민번호", "comp_sn", _dtRow, true)) return false;
			if (!IsSkipValidation("sub_comp_sn") && !IsValidFormatSubCompSn("종사업장번호", "sub_comp_sn", _dtRow)) return false;
			if (!IsSkipValidation("zipcode") && !IsValidFormat(new IsValidHandler(DataVerify.IsValidZipCode), "우편번호", "zipcode", _dtRow, true)) return false;
			if (!IsSkipValidation("email") && !IsValidFormat(new IsValidHandler(DataVerify.IsValidEmail), "이메일", "email", _dtRow, true)) return false;
			if (!IsSkipValidation("tax_charge_email") && !IsValidFormat(new IsValidHandler(DataVerify.IsValidEmail), "전자세금계산서 주담당자 이메일", "tax_charge_email", _dtRow, true)) return false;
			if (!IsSkipValidation("tax_charge_email2") && !IsValidFormat(new IsValidHandler(DataVerify.IsValidEmail), "전자세금계산서 부담당자 이메일", "tax_charge_email2", _dtRow, true)) return false;

			// 범위 체크
			if (!IsValidCaseRange("거래구분", "biztype", _dtRow, 0, 2)) return false;
			if (!IsValidCaseRange("거래중지 여부", "tradestop_yn", _dtRow, 0, 1)) return false;
			if (!IsValidCaseRange("거래처 통합관리 여부", "custshare", _dtRow, 0, 1)) return false;
			if (!IsValidCaseRange("부가세구분", "vattype", _dtRow, 0, 3)) return false;
			if (!IsValidCaseRange("매입할인율", "buy_dcrate", _dtRow, -100, 100)) return false;
			if (!IsValidCaseRange("정비할인율", "sale_dcrate", _dtRow, -100, 100)) return false;
			if (!IsValidCaseRange("자료숨김", "hidden", _dtRow, 0, 1)) return false;
			if (!IsValidCaseRange("계산서형태", "taxptype", _dtRow, 0, 5)) return false;

			// 중복 체크
			string officeWhere = string.Format("(ocode = {0} OR custshare = true)", _dtRow["ocode"]);

			if (!IsValidCaseUniq("관리코드", "code2", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("상호명", "comp_name", _dtRow, bShwoUniqCheckMsg, true, _saveMode, officeWhere, false, false)) return false;
			if (!IsValidCaseUniq("상호약칭", "comp_alias", _dtRow, bShwoUniqCheckMsg, true, _saveMode, officeWhere, false, false)) return false;
			if (!IsValidCaseUniq("사업자번호", "comp_sn", _dtRow, bShwoUniqCheckMsg, true, _saveMode, officeWhere, false, false)) return false;
			if (!IsValidCaseUniq("전화번호", "telno", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("전화번호2", "telno2", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("전화번호3", "telno3", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("전화번호4", "telno4", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("팩스번호", "faxno", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("휴대전화", "hpno", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("이메일", "email", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("전자세금계산서 주담당자 이메일", "tax_charge_email", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			if (!IsValidCaseUniq("전자세금계산서 부담당자 이메일", "tax_charge_email2", _dtRow, bShwoUniqCheckMsg, true, _saveMode, "", false, false)) return false;
			// The login id uniqueness check passes false for the message flag, so a duplicate id
			// fails without a popup even when bShwoUniqCheckMsg is true.
			if (!IsValidCaseUniq("예약로그인아이디", "cus_id", _dtRow, false, true, _saveMode, "", false, false)) return false;

			// A code1 typed in for a new customer must be unique, and may not start with XB, XC or
			// XD. That rejection sets SYSTEM_DATA with its own message and field name.
			if (_saveMode == SaveMode.ADDNEW && _dtRow["code1"] != DBNull.Value)
			{
				if (!IsValidCaseUniq("코드", "code1", _dtRow, false, false, _saveMode, "", false, false)) return false;

				string code1 = _dtRow["code1"].ToString();
				if (code1.StartsWith("XB") || code1.StartsWith("XC") || code1.StartsWith("XD"))
				{
					LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
					LastInvalidErrMessage = "XB, XC, XD로 시작하는 거래처코드는 사용할 수 없습니다.\n회계관리에서 사용됩니다.";
					LastInvalidErrField = "code1";
					return false;
				}
			}

			return true;
		}//of IsValidInput

		/// <summary>
		/// Runs the base check, rejects a null code with a message, and then refuses the delete if
		/// any listed table still has a row whose ccode equals the code. The third column of each
		/// entry is the label used in the refusal.
		/// </summary>
		public override bool IsValidDelete(string _code)
		{
			if (!base.IsValidDelete(_code)) return false;

			if (_code == null)
			{
				MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
				return false;
			}

			string[,] foreignKeys = new string[,]
			{
				{ "sale_m", "ccode", "정비전표" },
				{ "buy_m", "ccode", "매입전표" },
				{ "receive", "ccode", "입금전표" },
				{ "payment", "ccode", "출금전표" },
				{ "customer_car", "ccode", "고객차량" },
				{ "customer_car_insurance", "ccode", "고객차량보험" },
				{ "car_estimate_m", "ccode", "견적서" },
				{ "car_workord_m", "ccode", "작업지시서" },
				{ "point_edit", "ccode", "포인트조정" },
				{ "reserve_m", "ccode", "예약정비" },
			};

			if (!IsOkForeignKeyChecks(_code, foreignKeys, true)) return false;

			return true;
		}//of IsValidDelete

		/// <summary>
		/// The default "-1" passes ToCodeList unchanged, because it parses as a long. It matches no
		/// customer and so returns an empty table with the full column set, which suits a
		/// new-record form. Returns false only when the query itself fails.
		/// </summary>
		public bool LoadDataTable(out DataTable dataTable, string _code = "-1")
		{
			dataTable = GVar.Db.GetDataTable(GetSelectQuery(_code, BASE_TABLE_PK), true);
			if (dataTable == null) return false;

			return true;
		}

		/// <summary>
		/// With a field other than "code", the value is compared as quoted text, which allows
		/// lookups by code1 or code2.
		/// </summary>
		public bool LoadDataRow(out DataRow dataRow, string _code = "-1", string _field = "code")
		{
			dataRow = GVar.Db.GetDataRow(GetSelectQuery(_code, _field));
			if (dataRow == null) return false;

			return true;
		}

		/// <summary>
		/// Builds the detail query for one customer. The INNER JOINs require an initial
		/// begin-balance row (yyyymm 0) and employee rows for the charge person, creator and
		/// updater, so a customer missing any of them returns no row.
		/// </summary>
		private string GetSelectQuery(string _code, string _field = "code")
		{
			string sql = string.Empty;

			sql += "SELECT ";
			sql += " a.code, a.code1, a.code2, a.cust_ocode, co.comp_name as cust_office_comp_name, a.cust_cate_code, a.cust_cate2_code, a.cust_cate3_code";
			sql += ", a.biztype, a.ocode, a.charge_code, a.comp_name, a.comp_alias, a.ceo_name, a.comp_sn, a.sub_comp_sn";
			sql += ", a.zipcode, a.addr_m, a.addr_d, a.biz_status, a.biz_item, a.telno, a.telno2, a.telno3, a.telno4, a.hpno, a.faxno, a.email, a.opendate, a.hidden, a.remarks, a.memo";
			sql += ", a.tax_charge_name, a.tax_charge_hpno, a.tax_charge_email, a.tax_charge_name2, a.tax_charge_hpno2, a.tax_charge_email2";
			sql += ", a.tradestop_yn, a.custshare, a.vattype, a.data_created, a.data_creator, a.data_updated, a.data_updater";
			sql += ", a.buy_dcrate";
			sql += ", a.sale_dcrate";
			sql += ", a.cur_arrear, a.cur_recvbl, a.cur_pt";
			sql += ", IFNULL(a.bankbook_code_sale, '') AS bankbook_code_sale";
			sql += ", IFNULL(a.bankbook_code_buy, '') AS bankbook_code_buy";
			sql += ", a.cust_bankbook";
			sql += ", b.begin_arrear";
			// The *_old columns keep the loaded begin amounts alongside the editable ones, so
			// later code can compare them.
			sql += ", b.begin_arrear AS begin_arrear_old";
			sql += ", b.begin_recvbl";
			sql += ", b.begin_recvbl AS begin_recvbl_old";
			sql += ", b.begin_pt";
			sql += ", b.begin_pt As begin_pt_old";
			sql += ", c.name AS charge_name";
			sql += ", e.name AS data_creator_name";
			sql += ", f.name AS data_updater_name";
			sql += ", IFNULL(g.name, '') AS bankbook_name_sale";
			sql += ", IFNULL(h.name, '') AS bankbook_name_buy";
			sql += ", '' AS cust_cate_name";
			sql += ", '' AS cust_cate2_name";
			sql += ", '' AS cust_cate3_name";
			sql += ", a.cust_bankcode, a.cust_accountholder, a.cust_bank_remarks";
			sql += ", '' AS cust_bankname";
			sql += ", a.pic1, a.pic2, a.pic3";
			// The pic*_change flags start at 0 and are read by UpLoadProd. The pic*_back columns
			// keep the loaded image values.
			sql += ", 0 as pic1_change, 0 as pic2_change, 0 as pic3_change";
			sql += ", a.pic1 as pic1_back, a.pic2 as pic2_back, a.pic3 as pic3_back";
			sql += ", a.taxptype";
			sql += ", a.tax_charge_main_add_email1, a.tax_charge_main_add_email2, a.tax_charge_main_add_email3, a.tax_charge_main_add_email4";
			sql += ", a.tax_charge_main_add_bigo1, a.tax_charge_main_add_bigo2, a.tax_charge_main_add_bigo3, a.tax_charge_main_add_bigo4";
			sql += ", a.tax_charge_sub_add_email1, a.tax_charge_sub_add_email2, a.tax_charge_sub_add_email3, a.tax_charge_sub_add_email4";
			sql += ", a.tax_charge_sub_add_bigo1, a.tax_charge_sub_add_bigo2, a.tax_charge_sub_add_bigo3, a.tax_charge_sub_add_bigo4";
			sql += ", a.tax_charge_main_base, a.tax_charge_sub_base ";
			sql += ", a.dealtype ";
			// The password is returned blank so the form never shows it. The stored hash is
			// available separately as chk_cus_passwd.
			sql += ", a.cus_id, '' as cus_passwd, a.cus_passwd as chk_cus_passwd";
			sql += ", a.update_version";
			sql += ", a.usesmartphone, a.login_id, a.login_passwd, a.usequickorder, a.quickorder_id, a.quickorder_passwd";
			sql += ", a.charge_code2, a.smsnonuse, a.sale_price_no, a.limit_amt, a.min_order_amt, a.print_recvbl, a.settlement_day, a.limit_amt_off_yn, a.buy_price_no";
			sql += ", a.user_define1, a.user_define2, a.user_define3, a.user_define4, a.user_define5, a.user_define6, a.user_define7, a.user_define8, a.deliverysaleyn";
			sql += " FROM customers AS a";
			sql += " INNER JOIN customer_begin_balance AS b ON a.code = b.ccode";
			sql += " LEFT JOIN customer_offices AS co ON a.cust_ocode = co.code";
			sql += " INNER JOIN employees AS c ON a.charge_code = c.code";
			sql += " INNER JOIN employees AS e ON a.data_creator = e.code";
			sql += " INNER JOIN employees AS f ON a.data_updater = f.code";
			sql += " LEFT JOIN bankbook AS g ON a.bankbook_code_sale = g.nidx";
			sql += " LEFT JOIN bankbook AS h ON a.bankbook_code_buy = h.nidx";

			// The key field goes through ToCodeList. Any other field is quoted after CnvSQLData.
			if (_field == BASE_TABLE_PK)
			{
				sql += string.Format(" WHERE a.{0} = {1}", _field, ToCodeList(_code));
			}
			else
			{
				sql += string.Format(" WHERE a.{0} = '{1}'", _field, GMod.CnvSQLData(_code, false));
			}

			sql += " AND b.yyyymm = 0";

			return sql;
		}//of GetSelectQuery

		/// <summary>
		/// Reads the running balance through RepairListTable.LastValue. BOTH returns the sale-side
		/// value minus the buy-side value.
		/// </summary>
		public static double GetCurnBalance(int _ccode, BizMode _bizMode)
		{
			double dBalance = 0;

			switch (_bizMode)
			{
				case BizMode.SALE:
					dBalance = RepairListTable.LastValue(_ccode, _bizMode, -1);
					break;
				case BizMode.BUY:
					dBalance = RepairListTable.LastValue(_ccode, _bizMode, -1);
					break;
				case BizMode.BOTH:
					dBalance = RepairListTable.LastValue(_ccode, BizMode.SALE, -1) - RepairListTable.LastValue(_ccode, BizMode.BUY, -1);
					break;
			}

			return dBalance;
		}

		/// <summary>
		/// Returns the stored cur_pt, or 0 when the customer does not exist.
		/// </summary>
		public static double GetCurnPoint(int _code)
		{
			string sql = string.Empty;
			sql += "SELECT cur_pt ";
			sql += " FROM customers ";
			sql += " WHERE code = " + _code.ToString();

			DataRow dataRow = GVar.Db.GetDataRow(sql);
			if (dataRow == null) return 0;

			return Convert.ToDouble(dataRow["cur_pt"]);
		}

		/// <summary>
		/// Defaults for a new customer: no customer office, vattype 1, biztype 1, taxptype 0, and
		/// the logged-in user's office.
		/// </summary>
		public override DataRow GetNewRow(DataTable _dtTable)
		{
			DataRow dtRow = base.GetNewRow(_dtTable);

			dtRow["cust_ocode"] = DBNull.Value;
			dtRow["vattype"] = 1;
			dtRow["ocode"] = GVar.LoginUser.OfficeCode;
			dtRow["biztype"] = 1;
			dtRow["taxptype"] = 0;

			return dtRow;
		}

		public static string GetName(string _code, Database _db)
		{
			// Returns comp_name or comp_alias according to the same user setting the find box
			// uses.
			string sql = string.Format("SELECT {0} FROM customers WHERE code = {1}", GetNameField(), ToCodeList(_code));
			return _db.ExecuteScalar(sql, false);
		}

		public static string GetNameField()
		{
			// Compares the stored text with exactly "True". The default is true.ToString(), so an
			// unset value selects comp_name.
			if (GMod.GetUserConfig("CustomersFindWindow", 1).GetValue("거래처검색_상호명보기", true.ToString()) == "True")
			{
				return "comp_name";
			}

			return "comp_alias";
		}

		public static int GetChargeCode(Database _db, int _code)
		{
			string sql = string.Format("SELECT charge_code FROM customers WHERE code = {0}", _code);
			object chargeCode = _db.ExecuteScalarObject(sql);
			// -1 when no customer matches. Otherwise the value is cast directly to int.
			if (chargeCode == null) return -1;

			return (int)chargeCode;
		}

		public static sbyte GetVatType(Database _db, int _code)
		{
			string sql = string.Format("SELECT vattype FROM customers WHERE code = {0}", _code);
			object vatType = _db.ExecuteScalarObject(sql);
			// -1 when no customer matches. Otherwise the value is converted to int and narrowed to
			// sbyte.
			if (vatType == null) return -1;

			return (sbyte)GMod.ConvertToInt(vatType);
		}

		public string GetNewCode()
		{
			// Asks the helper for the next six-digit code1. The 999999 window scan that
			// InsertCustomersTable performs is not applied here.
			return m_db.GetNextCodeNum(BASE_TABLE, "code1", 6, "");
		}

		public static bool UpdateCurnPoint(Database _db, int _Ccode, double _AddPoint, int _Ocode = -1)
		{
			// A zero delta succeeds at once without touching the database.
			if (_AddPoint == 0) return true;

			string sql = string.Empty;
			// The delta is added in SQL, so concurrent increments are not lost. data_updated is
			// assigned to itself, as in UpdateCurrentBalance.
			sql = "UPDATE customers SET  cur_pt = cur_pt + " + _AddPoint.ToString() + ", data_updated = data_updated where code = " + _Ccode.ToString();

			if (_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			// 본점 or 공유 거래처일경우
			if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _Ocode > 0)
			{
				OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(_db, _Ccode, _Ocode, "pt", _AddPoint);
			}

			return true;
		}

		/// <summary>
		/// Returns the customer code configured as the POS default for the user's office, or "".
		/// When POS_CCODE_SET is "False" (the default), the value comes from the shared DB config;
		/// otherwise it comes from the user's PosSetUpWindow settings. The key is "POS_CCODE_" plus
		/// the office code.
		/// </summary>
		public static string GetPosBaseCCode()
		{
			string posCcode = "";
			string sql = string.Empty;

			if (GVar.ConfigDB.GetValue("POS_CCODE_SET", false.ToString()) == false.ToString())
			{
				posCcode = GVar.ConfigDB.GetValue("POS_CCODE_" + GVar.LoginUser.OfficeCode.ToString(), "");
			}
			else
			{
				posCcode = GMod.GetUserConfig("PosSetUpWindow", 1).GetValue("POS_CCODE_" + GVar.LoginUser.OfficeCode.ToString(), "");
			}

			// The configured value is used only if exactly one customer has that code. A
			// non-numeric value becomes NULL through ToCodeList, matches nothing, and yields "".
			if (posCcode != "")
			{
				sql = "select code from customers where code = " + ToCodeList(posCcode);
				DataTable dt = GVar.Db.GetDataTable(sql, true);
				if (dt == null)
				{
					posCcode = "";
				}
				else if (dt.Rows.Count != 1)
				{
					posCcode = "";
				}
			}

			return posCcode;
		}

		public static bool IsSaleStopYn(Database _db, int _Ccode)
		{
			bool bStop;
			string sql = string.Format("SELECT tradestop_yn, comp_alias FROM customers WHERE code = {0}", _Ccode);
			DataTable dt = _db.GetDataTable(sql, true);
			// A missing customer is treated as not stopped.
			if (dt == null || dt.Rows.Count == 0) return false;

			bStop = (bool)dt.Rows[0]["tradestop_yn"];

			return IsSaleStopYn(dt.Rows[0]["comp_alias"].ToString(), bStop);
		}

		/// <summary>
		/// Returns true when the caller must block the transaction. A stopped customer still passes
		/// (returns false) for admins when OptAllowTStop is on, but a notice is shown first.
		/// Otherwise the configured stop text, or a default message, is shown together with the
		/// name.
		/// </summary>
		public static bool IsSaleStopYn(string _name, bool _isStop)
		{
			if (!_isStop) return false;

			if (GVar.ConfigDB.OptAllowTStop && GVar.LoginUser.IsAdmin)
			{
				MsgBox.ShowInformation(string.Format("거래중지 업체지만 환경설정에 의해 관리자는 처리가능합니다.\n거래처명: {0}", _name), "확인");
				return false;
			}

			string sMsg = string.Empty;
			string sStopText = GVar.ConfigDB.GetValue("거래처_거래중지문구", "");
			if (string.IsNullOrEmpty(sStopText))
			{
				sMsg = string.Format("거래중지 업체입니다.\n거래처명: {0}", _name);
			}
			else
			{
				sMsg = sStopText + "\n거래처: " + _name;
			}

			MsgBox.ShowInformation(sMsg, "확인");

			return true;
		}

		/// <summary>
		/// Writes one customers_log row (part 0) per changed column of a Modified row, all in one
		/// multi-row INSERT. Returns false without writing when the config disables logging, so
		/// false does not always mean an error. Returns true without writing when nothing relevant
		/// changed.
		/// </summary>
		public static bool WriteUpdatedLog(DataRow _dtRowCust, string _remarks)
		{
			if (GVar.ConfigDB.GetValue("거래처정보수정/삭제시로그미기록", "0") == "1")
			{
				return false;
			}

			string colums = string.Empty;
			string beforeData = string.Empty;
			string afterData = string.Empty;
			bool bChanged = false;
			string sql = string.Empty;
			StringBuilder sbValues = new StringBuilder();

			sql = "INSERT INTO customers_log (part, ccode, colums, before_data, after_data, windowname, methodname, remarks, pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";

			string windowName = string.Empty;
			string methodName = string.Empty;
			string remarks = _remarks;

			// Walks the call stack and records the first frame whose declaring type name contains
			// neither "Table" nor "GVar". If no frame qualifies, the last frame examined is
			// recorded.
			StackTrace stackTrace = new StackTrace();
			for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				windowName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name;
				methodName = stackTrace.GetFrame(i).GetMethod().Name;
				if (!windowName.Contains("Table") && !windowName.Contains("GVar"))
				{
					break;
				}
			}

			if (_dtRowCust.RowState == DataRowState.Modified)
			{
				for (int i = 0; i < _dtRowCust.Table.Columns.Count; i++)
				{
					string columnName = _dtRowCust.Table.Columns[i].ToString();

					// Skips the image change flags, the updater, and the current balances, which
					// other code changes all the time.
					if (columnName.Contains("pic") && columnName.Contains("change"))
					{
						continue;
					}

					if (columnName.Equals("data_updater") || columnName.Equals("cur_arrear")
						|| columnName.Equals("cur_recvbl") || columnName.Equals("cur_pt"))
					{
						continue;
					}

					// Equals on the boxed values compares by value, and two DBNull values count as
					// equal, so only real changes are logged.
					if (_dtRowCust[i, DataRowVersion.Current].Equals(_dtRowCust[i, DataRowVersion.Original]))
					{
						continue;
					}

					colums = columnName;
					beforeData = _dtRowCust[i, DataRowVersion.Original].ToString();
					afterData = _dtRowCust[i, DataRowVersion.Current].ToString();

					// 암호는 기록하지 않는다
					if (columnName.Contains("passwd"))
					{
						beforeData = "-";
						afterData = "-";
					}

					bChanged = true;

					// After the first tuple, sbValues is non-empty, so a comma is added to sql and
					// the builder is cleared before the next tuple. Two changed columns produce
					// "VALUES (…), (…)".
					if (!sbValues.ToString().Equals(""))
					{
						sql += ", ";
						sbValues.Clear();
					}

					sql += "(";
					GVar.Db.InsertAppendN(sbValues, 0);
					GVar.Db.InsertAppendN(sbValues, _dtRowCust[BASE_TABLE_PK]);
					GVar.Db.InsertAppendA(sbValues, colums);
					GVar.Db.InsertAppendA(sbValues, beforeData);
					GVar.Db.InsertAppendA(sbValues, afterData);
					GVar.Db.InsertAppendA(sbValues, windowName);
					GVar.Db.InsertAppendA(sbValues, methodName);
					GVar.Db.InsertAppendA(sbValues, remarks);
					GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MacAddress);
					GVar.Db.InsertAppendA(sbValues, GVar.MyPC.ExternalIPAddress);
					GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MyComputerName);
					GVar.Db.InsertAppendA(sbValues, GVar.AppVer);
					GVar.Db.InsertAppendN(sbValues, 20);
					GVar.Db.InsertAppendN(sbValues, "NOW()");
					GVar.Db.InsertAppendN(sbValues, GVar.LoginUser.UserCode);
					sbValues.Append(")");
					sql += sbValues.ToString();
				}
			}

			if (!bChanged)
			{
				return true;
			}

			if (GVar.Db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}//of WriteUpdatedLog

		/// <summary>
		/// Logs a single field change (part 0) for callers outside the row-based save. Returns
		/// false without writing when logging is disabled or the before and after values are equal.
		/// The caller is found the same way as in WriteUpdatedLog.
		/// </summary>
		public static bool WriteUpdatedLogRow(string _field, string _beforedata, string _afterdata, string _ccode, string _remarks = "")
		{
			if (GVar.ConfigDB.GetValue("거래처정보수정/삭제시로그미기록", "0") == "1")
			{
				return false;
			}

			if (_beforedata == _afterdata)
			{
				return false;
			}

			string sql = string.Empty;
			string windowName = string.Empty;
			string methodName = string.Empty;
			string remarks = _remarks;
			StringBuilder sbValues;

			StackTrace stackTrace = new StackTrace();
			for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				windowName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name;
				methodName = stackTrace.GetFrame(i).GetMethod().Name;
				if (!windowName.Contains("Table") && !windowName.Contains("GVar"))
				{
					break;
				}
			}

			MakeDataTable();

			sbValues = new StringBuilder();
			sql = "INSERT INTO customers_log (part, ccode, colums, before_data, after_data, windowname, methodname, remarks, pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";
			sql += "(";
			GVar.Db.InsertAppendN(sbValues, 0);
			GVar.Db.InsertAppendN(sbValues, _ccode);
			GVar.Db.InsertAppendA(sbValues, _field);
			GVar.Db.InsertAppendA(sbValues, _beforedata);
			GVar.Db.InsertAppendA(sbValues, _afterdata);
			GVar.Db.InsertAppendA(sbValues, windowName);
			GVar.Db.InsertAppendA(sbValues, methodName);
			GVar.Db.InsertAppendA(sbValues, remarks);
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MacAddress);
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.ExternalIPAddress);
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MyComputerName);
			GVar.Db.InsertAppendA(sbValues, GVar.AppVer);
			GVar.Db.InsertAppendN(sbValues, 20);
			GVar.Db.InsertAppendN(sbValues, "NOW()");
			GVar.Db.InsertAppendN(sbValues, GVar.LoginUser.UserCode);
			sbValues.Append(")");
			sql += sbValues.ToString();

			if (GVar.Db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}//of WriteUpdatedLogRow

		private static DataTable MakeDataTable()
		{
			DataTable dtFields = new DataTable();

			DataColumn colField = new DataColumn();
			colField.DataType = typeof(string);
			colField.ColumnName = "Field";
			dtFields.Columns.Add(colField);

			DataColumn colComment = new DataColumn();
			colComment.DataType = typeof(string);
			colComment.ColumnName = "Comment";
			dtFields.Columns.Add(colComment);

			string[,] fields = new string[,]
			{
				{ "code1", "코드" },
				{ "cust_cate_code", "거래처 분류1" },
				{ "cust_cate2_code", "거래처 분류2" },
				{ "cust_cate3_code", "거래처 분류3" },
				{ "biztype", "거래 구분" },
				{ "code2", "관리코드" },
				{ "ocode", "사업장" },
				{ "charge_code", "주담당자" },
				{ "charge_code2", "부담당자" },
				{ "comp_name", "상호명" },
				{ "comp_alias", "상호약칭" },
				{ "ceo_name", "대표자명" },
				{ "comp_sn", "사업/주민번호" },
				{ "sub_comp_sn", "종사업장번호" },
				{ "zipcode", "우편번호" },
				{ "addr_m", "주소동명" },
				{ "addr_d", "주소번지" },
				{ "biz_status", "업태" },
				{ "biz_item", "종목" },
				{ "telno", "전화번호" },
				{ "telno2", "전화번호2" },
				{ "telno3", "전화번호3" },
				{ "telno4", "전화번호4" },
				{ "hpno", "휴대전화번호" },
				{ "faxno", "팩스번호" },
				{ "email", "이메일" },
				{ "opendate", "개업일자" },
				{ "hidden", "자료종결" },
				{ "remarks", "비고" },
				{ "memo", "메모" },
				{ "tax_charge_name", "계산서 주담당자명" },
				{ "tax_charge_hpno", "계산서 주담당자 휴대전화번호" },
				{ "tax_charge_email", "계산서 주담당자 이메일" },
				{ "tax_charge_name2", "계산서 부담당자명" },
				{ "tax_charge_hpno2", "계산서 부담당자 휴대전화번호" },
				{ "tax_charge_email2", "계산서 부담당자 이메일" },
				{ "tradestop_yn", "계산서 주담당자 휴대전화번호" },
				{ "tax_charge_hpno", "거래중지 여부" },
				{ "custshare", "거래처 통합관리(사업장간 공유)" },
				{ "usesmartphone", "스마트폰 발주 사용여부" },
				{ "vattype", "부가세구분" },
				{ "buy_dcrate", "매입 할인율" },
				{ "sale_dcrate", "정비 할인율" },
				{ "limit_amt", "한도금액" },
				{ "limit_amt_off_yn", "한도금액 해제 여부" },
				{ "bankbook_code_sale", "수금통장계좌" },
				{ "bankbook_code_buy", "지불통장계좌" },
				{ "cust_bankbook", "거래처계좌" },
				{ "settlement_day", "결제일" },
				{ "print_recvbl", "미수금 인쇄 구분" },
				{ "cur_arrear", "현재 미불금" },
				{ "cur_recvbl", "현재 미수금" },
				{ "cur_pt", "현재 포인트" },
				{ "acnt_code_sale", "정비 계정과목코드" },
				{ "acnt_code_buy", "매입 계정과목코드" },
				{ "bef_arrear", "현재 미불금" },
				{ "bef_recvbl", "현재 미수금" },
				{ "bef_date", "이전 잔액일자" },
				{ "cms_bankcode", "CMS은행코드" },
				{ "cms_acntnumber", "CMS코드" },
				{ "cms_accountholder", "CMS예금주" },
				{ "cms_bank_remarks", "CMS비고" },
				{ "cust_bankcode", "거래처은행코드" },
				{ "cust_accountholder", "거래처예금주" },
				{ "cust_bank_remarks", "거래처은행비고" },
				{ "pic1", "이미지1" },
				{ "pic2", "이미지2" },
				{ "pic3", "이미지3" },
				{ "acnt_code_dc_sale", "입금 할인 계정과목코드" },
				{ "acnt_code_dc_buy", "출금 할인 게정과목코드" },
				{ "taxptype", "계산서형태" },
				{ "acnt_etax_buy", "[국세청매입]처리시 계정과목코드" },
				{ "min_order_amt", "최소 주문금액" },
				{ "quickorder_id", "발주퀵 로그인 id " },
				{ "quickorder_passwd", "발주퀵 로그인 암호" },
				{ "usequickorder", "발주퀵 사용여부" },
			};

			for (int i = 0; i < fields.GetLength(0); i++)
			{
				DataRow dtRow = dtFields.NewRow();
				dtRow["Field"] = fields[i, 0];
				dtRow["Comment"] = fields[i, 1];
				dtFields.Rows.Add(dtRow);
			}

			return dtFields;
		}//of MakeDataTable

		/// <summary>
		/// Logs a deletion as part 1, with blank column and data fields and a remark built from the
		/// code and name. A biztype of "1" selects the customer-name label; every other value
		/// selects the company-name label.
		/// </summary>
		public static bool WriteDeleteLogRow(string _ccode, string _cname, string _bizType)
		{
			if (GVar.ConfigDB.GetValue("거래처정보수정/삭제시로그미기록", "0") == "1")
			{
				return false;
			}

			string sql = string.Empty;
			string windowName = string.Empty;
			string methodName = string.Empty;
			string nameTitle;
			StringBuilder sbValues;

			StackTrace stackTrace = new StackTrace();
			for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				windowName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name;
				methodName = stackTrace.GetFrame(i).GetMethod().Name;
				if (!windowName.Contains("Table") && !windowName.Contains("GVar"))
				{
					break;
				}
			}

			nameTitle = (_bizType == "1") ? "고객명" : "상호명";

			sbValues = new StringBuilder();
			sql = "INSERT INTO customers_log (part, ccode, colums, before_data, after_data, windowname, methodname, remarks, pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";
			sql += "(";
			GVar.Db.InsertAppendN(sbValues, 1);
			GVar.Db.InsertAppendN(sbValues, _ccode);
			GVar.Db.InsertAppendA(sbValues, "");
			GVar.Db.InsertAppendA(sbValues, "");
			GVar.Db.InsertAppendA(sbValues, "");
			GVar.Db.InsertAppendA(sbValues, windowName);
			GVar.Db.InsertAppendA(sbValues, methodName);
			GVar.Db.InsertAppendA(sbValues, "자료 삭제(코드: " + _ccode + ", " + nameTitle + ": " + _cname + ")");
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MacAddress);
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.ExternalIPAddress);
			GVar.Db.InsertAppendA(sbValues, GVar.MyPC.MyComputerName);
			GVar.Db.InsertAppendA(sbValues, GVar.AppVer);
			GVar.Db.InsertAppendN(sbValues, 20);
			GVar.Db.InsertAppendN(sbValues, "NOW()");
			GVar.Db.InsertAppendN(sbValues, GVar.LoginUser.UserCode);
			sbValues.Append(")");
			sql += sbValues.ToString();

			if (GVar.Db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}//of WriteDeleteLogRow

		private static bool DoesFieldExist(DataRow dataRow, string fieldName)
		{
			return dataRow.Table.Columns.Contains(fieldName);
		}

		/// <summary>
		/// Turns a code or comma list into a SQL number list. It splits on commas, trims spaces and
		/// single quotes, keeps only entries that parse as long, and joins them with commas. "
		/// '12', 7 ,x" becomes "12,7". Null, empty or all-invalid input becomes "NULL", so "code =
		/// NULL" or "in (NULL)" matches no row.
		/// </summary>
		private static string ToCodeList(string _codes)
		{
			string[] codes = (_codes ?? string.Empty).Split(',')
				.Select(s => s.Trim().Trim('\'').Trim())
				.Where(s => { long n; return long.TryParse(s, out n); })
				.ToArray();

			return codes.Length > 0 ? string.Join(",", codes) : "NULL";
		}

		public static FillComboBoxData GetFillComboBoxCate2Data(string _where = "")
		{
			// Combo source over customer_category2: the value is the code column, the display text
			// is "[code] name", and items are sorted by name. The optional WHERE text is passed
			// through as given.
			return new FillComboBoxData()
			{
				TableName = "customer_category2",
				ValueField = BASE_TABLE_PK,
				DisplayField = "name",
				SqlSelect = "CONCAT('[', code, '] ', name) AS name",
				SqlOrderBy = "name",
				SqlWhere = _where
			};
		}

		/// <summary>
		/// Text that does not contain "file" anywhere is prefixed with "C:\". For example,
		/// "img\a.png" becomes "C:\img\a.png". The check is case-sensitive, so "File" does not
		/// count.
		/// </summary>
		public static string GetImageUri(string _sUri)
		{
			string sUri = string.Empty;

			if (!_sUri.Contains("file"))
			{
				sUri = "C:\\" + _sUri;
			}
			else
			{
				sUri = _sUri;
			}

			return sUri;
		}

		/// <summary>
		/// Acts only on rows loaded with the pic*_change columns, such as GetSelectQuery rows. A
		/// single upload runs when any of the three flags is 1, however many images changed.
		/// int.Parse throws if a flag is not integer text.
		/// </summary>
		private void UpLoadProd(DataRow _dtRow, bool _bMutilSaveYn = false)
		{
			bool bChanged = false;

			if (_dtRow.Table.Columns.Contains("pic1_change"))
			{
				if (!bChanged && int.Parse(_dtRow["pic1_change"].ToString()) == 1)
				{
					bChanged = true;
				}

				if (!bChanged && int.Parse(_dtRow["pic2_change"].ToString()) == 1)
				{
					bChanged = true;
				}

				if (!bChanged && int.Parse(_dtRow["pic3_change"].ToString()) == 1)
				{
					bChanged = true;
				}

				if (bChanged)
				{
					ModCustImage.Upload(_dtRow, _bMutilSaveYn, true);
				}
			}
		}

		public static DataTable GetGridComboBoxItemsName(Database _db)
		{
			// Reloads when nothing is cached or the change flag is set. On a flag-driven reload,
			// the old table is disposed and the flag cleared first. If the query returns null, the
			// next call tries again.
			if (m_dtGridComboBoxItems == null || m_bComboItemsChanged)
			{
				if (m_bComboItemsChanged)
				{
					if (m_dtGridComboBoxItems != null)
					{
						m_dtGridComboBoxItems.Dispose();
					}
					m_bComboItemsChanged = false;
				}

				StringBuilder sbSql = new StringBuilder();
				sbSql.Append("SELECT code, code1, comp_name FROM customers");
				sbSql.Append(" ORDER BY code");

				m_dtGridComboBoxItems = _db.GetDataTable(sbSql.ToString(), true);
			}

			return m_dtGridComboBoxItems;
		}

		/// <summary>
		/// BUY reads buy_dcrate. SALE and BOTH both read sale_dcrate.
		/// </summary>
		public static double GetDcRate(Database _db, int _ccode, BizMode _bizMode)
		{
			string sql = "SELECT ";
			if (_bizMode == BizMode.BUY)
			{
				sql += "buy_dcrate";
			}
			else
			{
				sql += "sale_dcrate";
			}
			sql += " FROM customers";
			sql += string.Format(" WHERE code = {0}", _ccode);

			return GMod.ConvertToDouble(_db.ExecuteScalarObject(sql));
		}

		public static int GetOcode(Database m_db, int _ccode)
		{
			// -1 when the customer does not exist.
			int iOcode = -1;

			string sql = "SELECT *";
			sql += " FROM customers";
			sql += string.Format(" WHERE code = {0}", _ccode);

			DataRow dataRow = m_db.GetDataRow(sql);
			if (dataRow != null)
			{
				iOcode = GMod.ConvertToInt(dataRow["ocode"]);
			}

			return iOcode;
		}

		public string GetTitle()
		{
			// Only BUY gets the purchase-side title. SALE and BOTH both get the customer title.
			if (m_BizMode == BizMode.BUY)
			{
				return "매입처";
			}

			return "고객";
		}

		public static DataTable GetCustomerIdPw(string _code, Database _db)
		{
			// Returns the login id, the stored password hash (not the plain password) and
			// update_version for the given code.
			string sql = string.Format("SELECT cus_id, cus_passwd, update_version FROM customers WHERE code = {0}", ToCodeList(_code));
			return _db.GetDataTable(sql, true);
		}
	}
}//of namespace
