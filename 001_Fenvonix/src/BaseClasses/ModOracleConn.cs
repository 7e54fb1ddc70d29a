/*
 * Reads and writes receipt rows in the view V_RCPT_ALLALOR010 and calls one stored procedure, over
 * two static Oracle connections, each with its own connection string. Callers must run the
 * matching Open method before any query method, because every command reads the static connection
 * field directly and a field that was never opened is still null. The invoice check, the invoice
 * lookup, the insert and Select_Test all use the OPENDBT connection; only Procedure_Test uses
 * CGISDEV. Each query builds its SQL text, binds values as Oracle parameters, and either fills a
 * local DataTable through an OracleDataAdapter or, for the insert, runs it inside its own
 * transaction.
 */
using ZalneVia;
using System;
using System.Data;
using System.Windows;
using FluentFTP;
using Oracle.ManagedDataAccess.Client;
using MjWpfForms;

namespace Fenvonix.BaseClasses
{
	/// <summary>
	/// Both connection fields are static, so every caller in the process shares the same two
	/// connections, and each shared connection is whichever one the matching Open method built most
	/// recently.
	/// </summary>
	public static class ModOracleConn
	{
		#region [Oracle DB Connection - OPENDBT]
		/// <summary>
		/// Set only by OpenDb_OPENDBT and read by every OPENDBT query below; null until the first
		/// open.
		/// </summary>
		private static OracleConnection m_Db_OPENDBT;
		/// <summary>
		/// 24.03.16. 오라클 DB(OPENDBT) 연결
		/// </summary>
		private static string DB_OPENDBT = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=203.0.113.10)(PORT=1523)))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME=OPENDBT)));User Id=app_user;Password=<password>;";

		public static void OpenDb_OPENDBT()
		{
			// Each call builds a new connection object and stores it before opening it. If Open
			// then throws, the field keeps that unopened object rather than the previous one.
			m_Db_OPENDBT = new OracleConnection(DB_OPENDBT);
			m_Db_OPENDBT.Open();
		}
		public static void CloseDb_OPENDBT()
		{
			// Throws NullReferenceException if OpenDb_OPENDBT never ran. After Close, SaveCjRcpt
			// fails at BeginTransaction, while the adapter-based queries open and close a closed
			// connection themselves during Fill, as DbDataAdapter does.
			m_Db_OPENDBT.Close();
		}

		/// <summary>
		/// Set only by OpenDb_CGISDEV; in this class only Procedure_Test reads it.
		/// </summary>
		private static OracleConnection m_Db_CGISDEV;

		private static string DB_CGISDEV = @"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=203.0.113.11)(PORT=1521)))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME=CGISDEV)));User Id=app_user;Password=<password>;";

		public static void OpenDb_CGISDEV()
		{
			// Same pattern as OpenDb_OPENDBT: a fresh connection object replaces the field on
			// every call, and it is assigned before Open can fail.
			m_Db_CGISDEV = new OracleConnection(DB_CGISDEV);
			m_Db_CGISDEV.Open();
		}
		public static void CloseDb_CGISDEV()
		{
			// Throws NullReferenceException if OpenDb_CGISDEV was never called.
			m_Db_CGISDEV.Close();
		}
		/// <summary>
		/// Returns true when no row in the view has the given invoice number, and false when at
		/// least one row already has it. Example: a count of 0 gives true; a count of 3 gives
		/// false.
		/// </summary>
		public static bool GetInvcUseYn(string _sInvcNo)
		{
			string sSql = string.Empty;
			DataTable dt = new DataTable();

			// COUNT(*) without GROUP BY yields one row, so the result normally has a single cnt
			// column in its first row.
			sSql = "SELECT COUNT(*) AS cnt FROM V_RCPT_ALLALOR010 a";
			sSql += " WHERE";
			sSql += " a.INVC_NO =:invcno";
			
			OracleCommand _Command = new OracleCommand()
			{
				Connection = m_Db_OPENDBT,
				CommandText = sSql,
			};
			// The name matches the :invcno placeholder. With one parameter, the binding mode makes
			// no difference here.
			_Command.Parameters.Add(new OracleParameter("invcno", _sInvcNo));
		

			OracleDataAdapter Adapter = new OracleDataAdapter(_Command);
			Adapter.Fill(dt);

			if (dt == null)
			{
				return false;
			}
			if (dt.Rows.Count == 0)
			{
				return false;
			}
			// cnt is read through ToString and int.Parse, so the code does not depend on which
			// .NET numeric type the provider returns for the Oracle NUMBER.
			if (int.Parse(dt.Rows[0]["cnt"].ToString()) == 0)
			{
				return true;
			}
			else
			{
				return false;
			}

		}
		/// <summary>
		/// 23.10.17. CJ접수정보 Insert 작업
		/// </summary>
		/// <param name="nRow">DataRow</param>
		/// <returns>bool</returns>
		public static bool SaveCjRcpt(DataRow nRow)
		{
			// Inserts one row built from every named column of nRow and returns true only after
			// the commit succeeds. nRow must contain a column for every name bound below.
			string sSql = string.Empty;

			// The column list and the VALUES placeholders below are written in the same order.
			// ODP.NET binds by position by default, so a column added here needs its placeholder
			// and its Parameters.Add call at the same position in all three lists.
			sSql = "INSERT INTO V_RCPT_ALLALOR010";
			sSql += " (";
			sSql += " CUST_ID, RCPT_YMD, CUST_USE_NO, RCPT_DV, WORK_DV_CD, REQ_DV_CD, MPCK_KEY,";
			sSql += " MPCK_SEQ, CAL_DV_CD, FRT_DV_CD, CNTR_ITEM_CD, BOX_TYPE_CD, BOX_QTY, FRT,";
			sSql += " CUST_MGMT_DLCM_CD, SENDR_NM, SENDR_TEL_NO1, SENDR_TEL_NO2, SENDR_TEL_NO3, SENDR_CELL_NO1, SENDR_CELL_NO2,";
			sSql += " SENDR_CELL_NO3, SENDR_SAFE_NO1, SENDR_SAFE_NO2, SENDR_SAFE_NO3, SENDR_ZIP_NO, SENDR_ADDR, SENDR_DETAIL_ADDR,";
			sSql += " RCVR_NM, RCVR_TEL_NO1, RCVR_TEL_NO2, RCVR_TEL_NO3, RCVR_CELL_NO1, RCVR_CELL_NO2, RCVR_CELL_NO3,";
			sSql += " RCVR_SAFE_NO1, RCVR_SAFE_NO2, RCVR_SAFE_NO3, RCVR_ZIP_NO, RCVR_ADDR, RCVR_DETAIL_ADDR, ORDRR_NM,";
			sSql += " ORDRR_TEL_NO1, ORDRR_TEL_NO2, ORDRR_TEL_NO3, ORDRR_CELL_NO1, ORDRR_CELL_NO2, ORDRR_CELL_NO3, ORDRR_SAFE_NO1,";
			sSql += " ORDRR_SAFE_NO2, ORDRR_SAFE_NO3, ORDRR_ZIP_NO, ORDRR_ADDR, ORDRR_DETAIL_ADDR, INVC_NO, ORI_INVC_NO,";
			sSql += " ORI_ORD_NO, COLCT_EXPCT_YMD, COLCT_EXPCT_HOUR, SHIP_EXPCT_YMD, SHIP_EXPCT_HOUR, PRT_ST, ARTICLE_AMT,";
			sSql += " REMARK_1, REMARK_2, REMARK_3, COD_YN, GDS_CD, GDS_NM, GDS_QTY,";
			sSql += " UNIT_CD, UNIT_NM, GDS_AMT, ETC_1, ETC_2, ETC_3, ETC_4,";
			sSql += " ETC_5, DLV_DV, RCPT_ERR_YN, RCPT_ERR_MSG, EAI_PRGS_ST, EAI_ERR_MSG, REG_EMP_ID,";
			sSql += " REG_DTIME, MODI_EMP_ID, MODI_DTIME";
			sSql += " )";
			sSql += " VALUES (";
			sSql += " :CUST_ID, :RCPT_YMD, :CUST_USE_NO, :RCPT_DV, :WORK_DV_CD, :REQ_DV_CD, :MPCK_KEY,";
			sSql += " :MPCK_SEQ, :CAL_DV_CD, :FRT_DV_CD, :CNTR_ITEM_CD, :BOX_TYPE_CD, :BOX_QTY, :FRT,";
			sSql += " :CUST_MGMT_DLCM_CD, :SENDR_NM, :SENDR_TEL_NO1, :SENDR_TEL_NO2, :SENDR_TEL_NO3, :SENDR_CELL_NO1, :SENDR_CELL_NO2,";
			sSql += " :SENDR_CELL_NO3, :SENDR_SAFE_NO1, :SENDR_SAFE_NO2, :SENDR_SAFE_NO3, :SENDR_ZIP_NO, :SENDR_ADDR, :SENDR_DETAIL_ADDR,";
			sSql += " :RCVR_NM, :RCVR_TEL_NO1, :RCVR_TEL_NO2, :RCVR_TEL_NO3, :RCVR_CELL_NO1, :RCVR_CELL_NO2, :RCVR_CELL_NO3,";
			sSql += " :RCVR_SAFE_NO1, :RCVR_SAFE_NO2, :RCVR_SAFE_NO3, :RCVR_ZIP_NO, :RCVR_ADDR, :RCVR_DETAIL_ADDR, :ORDRR_NM,";
			sSql += " :ORDRR_TEL_NO1, :ORDRR_TEL_NO2, :ORDRR_TEL_NO3, :ORDRR_CELL_NO1, :ORDRR_CELL_NO2, :ORDRR_CELL_NO3, :ORDRR_SAFE_NO1,";
			sSql += " :ORDRR_SAFE_NO2, :ORDRR_SAFE_NO3, :ORDRR_ZIP_NO, :ORDRR_ADDR, :ORDRR_DETAIL_ADDR, :INVC_NO, :ORI_INVC_NO,";
			sSql += " :ORI_ORD_NO, :COLCT_EXPCT_YMD, :COLCT_EXPCT_HOUR, :SHIP_EXPCT_YMD, :SHIP_EXPCT_HOUR, :PRT_ST, :ARTICLE_AMT,";
			sSql += " :REMARK_1, :REMARK_2, :REMARK_3, :COD_YN, :GDS_CD, :GDS_NM, :GDS_QTY,";
			sSql += " :UNIT_CD, :UNIT_NM, :GDS_AMT, :ETC_1, :ETC_2, :ETC_3, :ETC_4,";
			sSql += " :ETC_5, :DLV_DV, :RCPT_ERR_YN, :RCPT_ERR_MSG, :EAI_PRGS_ST, :EAI_ERR_MSG, :REG_EMP_ID,";
			sSql += " :REG_DTIME, :MODI_EMP_ID, :MODI_DTIME";
			sSql += ")";
			OracleCommand _Command = new OracleCommand();
			// The transaction covers only this insert. It begins before any parameter is read, so
			// it already exists if a later step throws.
			OracleTransaction trans = m_Db_OPENDBT.BeginTransaction(IsolationLevel.ReadCommitted);
			_Command.Transaction = trans;
			_Command.Connection = m_Db_OPENDBT;
			_Command.CommandText = sSql;
			// Values pass through unconverted, so a DBNull in nRow is sent as a database NULL. A
			// column missing from nRow makes the DataRow indexer throw ArgumentException here,
			// outside the try, so it reaches the caller instead of becoming a false return.
			_Command.Parameters.Add(new OracleParameter("CUST_ID", nRow["CUST_ID"]));
			_Command.Parameters.Add(new OracleParameter("RCPT_YMD", nRow["RCPT_YMD"]));
			_Command.Parameters.Add(new OracleParameter("CUST_USE_NO", nRow["CUST_USE_NO"]));
			_Command.Parameters.Add(new OracleParameter("RCPT_DV", nRow["RCPT_DV"]));
			_Command.Parameters.Add(new OracleParameter("WORK_DV_CD", nRow["WORK_DV_CD"]));
			_Command.Parameters.Add(new OracleParameter("REQ_DV_CD", nRow["REQ_DV_CD"]));
			_Command.Parameters.Add(new OracleParameter("MPCK_KEY", nRow["MPCK_KEY"]));
			_Command.Parameters.Add(new OracleParameter("MPCK_SEQ", nRow["MPCK_SEQ"]));
			_Command.Parameters.Add(new OracleParameter("CAL_DV_CD", nRow["CAL_DV_CD"]));
			_Command.Parameters.Add(new OracleParameter("FRT_DV_CD", nRow["FRT_DV_CD"]));
			_Command.Parameters.Add(new OracleParameter("CNTR_ITEM_CD", nRow["CNTR_ITEM_CD"]));
			_Command.Parameters.Add(new OracleParameter("BOX_TYPE_CD", nRow["BOX_TYPE_CD"]));
			_Command.Parameters.Add(new OracleParameter("BOX_QTY", nRow["BOX_QTY"]));
			_Command.Parameters.Add(new OracleParameter("FRT", nRow["FRT"]));
			_Command.Parameters.Add(new OracleParameter("CUST_MGMT_DLCM_CD", nRow["CUST_MGMT_DLCM_CD"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_NM", nRow["SENDR_NM"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_TEL_NO1", nRow["SENDR_TEL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_TEL_NO2", nRow["SENDR_TEL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_TEL_NO3", nRow["SENDR_TEL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_CELL_NO1", nRow["SENDR_CELL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_CELL_NO2", nRow["SENDR_CELL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_CELL_NO3", nRow["SENDR_CELL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_SAFE_NO1", nRow["SENDR_SAFE_NO1"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_SAFE_NO2", nRow["SENDR_SAFE_NO2"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_SAFE_NO3", nRow["SENDR_SAFE_NO3"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_ZIP_NO", nRow["SENDR_ZIP_NO"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_ADDR", nRow["SENDR_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("SENDR_DETAIL_ADDR", nRow["SENDR_DETAIL_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_NM", nRow["RCVR_NM"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_TEL_NO1", nRow["RCVR_TEL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_TEL_NO2", nRow["RCVR_TEL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_TEL_NO3", nRow["RCVR_TEL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_CELL_NO1", nRow["RCVR_CELL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_CELL_NO2", nRow["RCVR_CELL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_CELL_NO3", nRow["RCVR_CELL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_SAFE_NO1", nRow["RCVR_SAFE_NO1"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_SAFE_NO2", nRow["RCVR_SAFE_NO2"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_SAFE_NO3", nRow["RCVR_SAFE_NO3"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_ZIP_NO", nRow["RCVR_ZIP_NO"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_ADDR", nRow["RCVR_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("RCVR_DETAIL_ADDR", nRow["RCVR_DETAIL_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_NM", nRow["ORDRR_NM"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_TEL_NO1", nRow["ORDRR_TEL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_TEL_NO2", nRow["ORDRR_TEL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_TEL_NO3", nRow["ORDRR_TEL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_CELL_NO1", nRow["ORDRR_CELL_NO1"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_CELL_NO2", nRow["ORDRR_CELL_NO2"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_CELL_NO3", nRow["ORDRR_CELL_NO3"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_SAFE_NO1", nRow["ORDRR_SAFE_NO1"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_SAFE_NO2", nRow["ORDRR_SAFE_NO2"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_SAFE_NO3", nRow["ORDRR_SAFE_NO3"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_ZIP_NO", nRow["ORDRR_ZIP_NO"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_ADDR", nRow["ORDRR_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("ORDRR_DETAIL_ADDR", nRow["ORDRR_DETAIL_ADDR"]));
			_Command.Parameters.Add(new OracleParameter("INVC_NO", nRow["INVC_NO"]));
			_Command.Parameters.Add(new OracleParameter("ORI_INVC_NO", nRow["ORI_INVC_NO"]));
			_Command.Parameters.Add(new OracleParameter("ORI_ORD_NO", nRow["ORI_ORD_NO"]));
			_Command.Parameters.Add(new OracleParameter("COLCT_EXPCT_YMD", nRow["COLCT_EXPCT_YMD"]));
			_Command.Parameters.Add(new OracleParameter("COLCT_EXPCT_HOUR", nRow["COLCT_EXPCT_HOUR"]));
			_Command.Parameters.Add(new OracleParameter("SHIP_EXPCT_YMD", nRow["SHIP_EXPCT_YMD"]));
			_Command.Parameters.Add(new OracleParameter("SHIP_EXPCT_HOUR", nRow["SHIP_EXPCT_HOUR"]));
			_Command.Parameters.Add(new OracleParameter("PRT_ST", nRow["PRT_ST"]));
			_Command.Parameters.Add(new OracleParameter("ARTICLE_AMT", nRow["ARTICLE_AMT"]));
			_Command.Parameters.Add(new OracleParameter("REMARK_1", nRow["REMARK_1"]));
			_Command.Parameters.Add(new OracleParameter("REMARK_2", nRow["REMARK_2"]));
			_Command.Parameters.Add(new OracleParameter("REMARK_3", nRow["REMARK_3"]));
			_Command.Parameters.Add(new OracleParameter("COD_YN", nRow["COD_YN"]));
			_Command.Parameters.Add(new OracleParameter("GDS_CD", nRow["GDS_CD"]));
			_Command.Parameters.Add(new OracleParameter("GDS_NM", nRow["GDS_NM"]));
			_Command.Parameters.Add(new OracleParameter("GDS_QTY", nRow["GDS_QTY"]));
			_Command.Parameters.Add(new OracleParameter("UNIT_CD", nRow["UNIT_CD"]));
			_Command.Parameters.Add(new OracleParameter("UNIT_NM", nRow["UNIT_NM"]));
			_Command.Parameters.Add(new OracleParameter("GDS_AMT", nRow["GDS_AMT"]));
			_Command.Parameters.Add(new OracleParameter("ETC_1", nRow["ETC_1"]));
			_Command.Parameters.Add(new OracleParameter("ETC_2", nRow["ETC_2"]));
			_Command.Parameters.Add(new OracleParameter("ETC_3", nRow["ETC_3"]));
			_Command.Parameters.Add(new OracleParameter("ETC_4", nRow["ETC_4"]));
			_Command.Parameters.Add(new OracleParameter("ETC_5", nRow["ETC_5"]));
			_Command.Parameters.Add(new OracleParameter("DLV_DV", nRow["DLV_DV"]));
			_Command.Parameters.Add(new OracleParameter("RCPT_ERR_YN", nRow["RCPT_ERR_YN"]));
			_Command.Parameters.Add(new OracleParameter("RCPT_ERR_MSG", nRow["RCPT_ERR_MSG"]));
			_Command.Parameters.Add(new OracleParameter("EAI_PRGS_ST", nRow["EAI_PRGS_ST"]));
			_Command.Parameters.Add(new OracleParameter("EAI_ERR_MSG", nRow["EAI_ERR_MSG"]));
			_Command.Parameters.Add(new OracleParameter("REG_EMP_ID", nRow["REG_EMP_ID"]));
			_Command.Parameters.Add(new OracleParameter("REG_DTIME", nRow["REG_DTIME"]));
			_Command.Parameters.Add(new OracleParameter("MODI_EMP_ID", nRow["MODI_EMP_ID"]));
			_Command.Parameters.Add(new OracleParameter("MODI_DTIME", nRow["MODI_DTIME"]));

			try
			{
				// A successful insert is committed at once, so a later call with the same data is
				// a separate, already-committed insert.
				_Command.ExecuteNonQuery();
				trans.Commit();
			}
			catch (Exception ex)
			{
				// On any failure of the insert or the commit, the message box shows the exception
				// text and blocks until it is dismissed. Only then does Rollback run, and the
				// method returns false.
				MessageBox.Show(ex.Message);
				trans.Rollback();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Looks up the invoice number stored for a receipt, identified by eight key columns:
		/// customer, receipt date, customer-use number, receipt type, work type, request type, pack
		/// key and pack sequence. Returns an empty string when no row matches.
		/// </summary>
		public static string CheckCjinvc_No(DataRow _nRow)
		{
			
			string sResult = string.Empty;
			string sSql = string.Empty;
			DataTable dt = new DataTable();

			// The eight WHERE placeholders are listed in the same order as the parameters added
			// below, which positional binding needs.
			sSql = "SELECT INVC_NO From V_RCPT_ALLALOR010";
			sSql += " WHERE";
			sSql += " CUST_ID =:CUST_ID";
			sSql += " and RCPT_YMD =:RCPT_YMD";
			sSql += " and CUST_USE_NO =:CUST_USE_NO";
			sSql += " and RCPT_DV =:RCPT_DV";
			sSql += " and WORK_DV_CD =:WORK_DV_CD";
			sSql += " and REQ_DV_CD =:REQ_DV_CD";
			sSql += " and MPCK_KEY =:MPCK_KEY";
			sSql += " and MPCK_SEQ =:MPCK_SEQ";

			OracleCommand _Command = new OracleCommand()
			{
				Connection = m_Db_OPENDBT,
				CommandText = sSql,
			};
			// Each key is converted with ToString, so a DBNull key in the row is sent as an empty
			// string and a numeric key as its text form.
			_Command.Parameters.Add(new OracleParameter("CUST_ID", _nRow["CUST_ID"].ToString()));
			_Command.Parameters.Add(new OracleParameter("RCPT_YMD", _nRow["RCPT_YMD"].ToString()));
			_Command.Parameters.Add(new OracleParameter("CUST_USE_NO", _nRow["CUST_USE_NO"].ToString()));
			_Command.Parameters.Add(new OracleParameter("RCPT_DV", _nRow["RCPT_DV"].ToString()));
			_Command.Parameters.Add(new OracleParameter("WORK_DV_CD", _nRow["WORK_DV_CD"].ToString()));
			_Command.Parameters.Add(new OracleParameter("REQ_DV_CD", _nRow["REQ_DV_CD"].ToString()));
			_Command.Parameters.Add(new OracleParameter("MPCK_KEY", _nRow["MPCK_KEY"].ToString()));
			_Command.Parameters.Add(new OracleParameter("MPCK_SEQ", _nRow["MPCK_SEQ"].ToString()));

			OracleDataAdapter Adapter = new OracleDataAdapter(_Command);
			Adapter.Fill(dt);

			if (dt == null)
			{
				return sResult;
			}
			if (dt.Rows.Count == 0)
			{
				return sResult;
			}
			// With several matching rows, the first row that Fill returns is used. The query has
			// no ORDER BY, so which row that is is not fixed. A NULL INVC_NO gives an empty
			// string, the same result as no match.
			sResult = dt.Rows[0]["INVC_NO"].ToString();
			return sResult;
		}
		/// <summary>
		/// 테스트로 조회해봄
		/// </summary>
		public static void Select_Test()
		{
			// Selects all columns of TB_POST010 for one fixed UP_BRAN_ID value into a local table
			// that is not returned.
			string sSql = string.Empty;
			DataTable dt = new DataTable();

			sSql = "SELECT * FROM TB_POST010 a";
			sSql += " WHERE";
			sSql += " a.UP_BRAN_ID = :sinvc";

			OracleCommand _Command = new OracleCommand()
			{
				Connection = m_Db_OPENDBT,
				CommandText = sSql,
			};
			// The parameter name differs from the column name, but it matches the :sinvc
			// placeholder, which is all the binding needs.
			_Command.Parameters.Add(new OracleParameter("sinvc", "A74"));

			OracleDataAdapter Adapter = new OracleDataAdapter(_Command);
			Adapter.Fill(dt);

		}
		/// <summary>
		/// 24.12.24. 프로시저 테스트
		/// </summary>
		public static void Procedure_Test()
		{
			// Calls a packaged stored procedure on the CGISDEV connection with fixed inputs and
			// registers its output parameters.
			DataTable dt = new DataTable();

			OracleCommand _Command = new OracleCommand()
			{
				Connection = m_Db_CGISDEV,
				CommandText = "PKG_RVAP_ADDRSEARCH.PR_RVAP_SEARCHADDRESS",
				CommandType = CommandType.StoredProcedure
			};

			//파라미터 생성 및 값 전달
			_Command.Parameters.Add("P_CLNTNUM", OracleDbType.Varchar2).Value = GVar.ConfigDB.GetValue("CJ택배고객ID", "");
			// The same configuration value from GVar.ConfigDB goes into two arguments, P_CLNTNUM
			// and P_CLNTMGMCUSTCD.
			_Command.Parameters.Add("P_CLNTMGMCUSTCD", OracleDbType.Varchar2).Value = GVar.ConfigDB.GetValue("CJ택배고객ID", "");
			// Fixed literal inputs. Their meaning is set by the procedure, not by this code.
			_Command.Parameters.Add("P_PRNGDIVCD", OracleDbType.Varchar2).Value = "01";
			_Command.Parameters.Add("P_CGOSTS", OracleDbType.Varchar2).Value = "91";
			_Command.Parameters.Add("P_ADDRESS", OracleDbType.Varchar2).Value = "서울 중구 예시로 100";

			//출력 파라미터 생성
			_Command.Parameters.Add("P_ZIPNUM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			// Output parameters are added after the inputs in one sequence. With positional
			// binding, this order must match the procedure's argument list. After execution their
			// values are readable from _Command.Parameters by name.
			_Command.Parameters.Add("P_ZIPID", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_OLDADDRESS", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_OLDADDRESSDTL", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_NEWADDRESS", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_NESADDRESSDTL", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_ETCADDR", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_SHORTADDR", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLSFADDR", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLVBRANCD", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLVBRANNM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLCBRANSHORTNM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLVEMPNUM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLVEMPNM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLLDLVEMPNICKNM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLSFCD", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_CLSFNM", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_SUBCLSFCD", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_RSPSDIV", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_NEWADDRYN", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_ERRORCD", OracleDbType.Varchar2).Direction = ParameterDirection.Output;
			_Command.Parameters.Add("P_ERRORMSG", OracleDbType.Varchar2).Direction = ParameterDirection.Output;

			// Fill runs the stored procedure through the adapter. The output values land in the
			// parameter collection, while dt receives only what the procedure returns as a result
			// set.
			OracleDataAdapter Adapter = new OracleDataAdapter(_Command);
			Adapter.Fill(dt);

		}
		#endregion

	}
}
