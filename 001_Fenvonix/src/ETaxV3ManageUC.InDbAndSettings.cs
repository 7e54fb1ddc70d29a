/*
 * Checks and creates internal DB records for the invoice rows in dataGrid1, and handles the
 * settings and help buttons beside them. Both checks look up sale_tax_m by approval number. The
 * check button flags selected rows that have no match through indbcheck. ViewInDBCheack queries
 * every loaded row at once and fills dbcheck, which the unbound status column turns into text.
 * Creation uses the same lookup to skip rows that already exist, then fetches each remaining row's
 * bill data by approval number, rebuilds its tables and saves it. The other handlers open the mail
 * and option dialogs and store control choices in m_cfgForm.
 */
using Fenvonix.BaseClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
	public partial class ETaxV3ManageUC : MdiChildCommon
	{
		#region Initialize/Terminate
		private void btnInDBChk_Click(object sender, RoutedEventArgs e)
		{
			if (System.Windows.MessageBox.Show(
				"내부DB 생성 여부를 확인하시겠습니까?" 
				+ Environment.NewLine 
				+ "내부DB 미발행 건은 글자색이 빨간색으로 표시 됩니다."
				, "확인", MessageBoxButton.YesNo)	== MessageBoxResult.No)
			{
				return;
			}

			// The count is kept as a double and passed as the progress total, and an empty
			// selection stops before the dialog opens.
			double dblSelectedItemCount = double.Parse(this.dataGrid1.SelectedItems.Count.ToString());
			if (dblSelectedItemCount <= 0)
			{
				System.Windows.MessageBox.Show("내부DB 생성 확인할 자료를 선택하세요.", "확인");
				return;
			}

			MjWpfForms.ProgressDialog oProgress = new MjWpfForms.ProgressDialog();
			oProgress.Show(this.Owner, "내부DB 생성 확인중...", dblSelectedItemCount);


			//20190121 세금계산서 승인번호 조회
			foreach (System.Data.DataRowView dataRowView in this.dataGrid1.SelectedItems)
			{
				// A row is flagged only when the lookup returns an empty string, meaning no
				// sale_tax_m row matched. An empty approval number returns "-1" after a warning,
				// so such rows stay unflagged.
				System.Data.DataRow dataRow = dataRowView.Row;
				// 20190127 전자세금계산서 미발행 당초승인번호 조회
				if (string.IsNullOrEmpty(GetTaxCodeByMGMT(dataRow["etaxbil_appv_no"].ToString())))
				{
					dataRow["indbcheck"] = "True";
				}
				// AcceptChanges stops the flag from counting as a pending edit of the table.
				dataRow.AcceptChanges();
				oProgress.Increase();
			}
			oProgress.Close();
			System.Windows.MessageBox.Show("내부DB 생성 확인이 완료되었습니다.","완료");

		}
		//20190121 세금계산서 승인번호 조회
		string GetTaxCodeByMGMT(string sMGMT)
		{
			// Returns midx as text, "" when no row matches, and "-1" after a warning when the
			// number is empty. Callers treat any non-empty result as an existing record.
			string sTaxCode = "";
			if (string.IsNullOrEmpty(sMGMT))
			{
				System.Windows.MessageBox.Show("관리번호가 공란입니다.");
				return "-1";
			}
			// Single quotes are doubled, so a number such as A'1 becomes 'A''1' inside the
			// literal.
			string sQuery = "SELECT midx FROM sale_tax_m WHERE etax_appv_no = '" + sMGMT.Replace("'", "''") + "'";
			System.Data.DataRow dtRow = GVar.Db.GetDataRow(sQuery);
			if(dtRow != null)
			{
				sTaxCode = dtRow["midx"].ToString();
			}			
			return sTaxCode;
		}

		private void btnInDbCreate_Click(object sender, RoutedEventArgs e)
		{
			if (ZalneVia.MsgBox.ShowYesNo(
				"선택된 수정 세금계산서 중 내부DB가 생성안된 건의 DB를 생성합니다. "
				+ Environment.NewLine
				+ Environment.NewLine
				+ "생성 후 삭제는 불가능합니다. " 
				+ Environment.NewLine
				+ Environment.NewLine
				+ "진행하시겠습니까?","", false) == MessageBoxResult.No)
			{
				return;
			}			
			DataTable dtChangeTable = null;
			DataTable dtPubCode = null;
			DataTable dtRegData = null;
			DataTable dtPubCodeRegData = null;
			foreach (System.Data.DataRowView dataRowView in this.dataGrid1.SelectedItems)
			{
				if (m_sTaxCngReason != "") //20191028 세금게산서 수정 전송 변경
					m_sTaxCngReason = "";
				if (m_sTaxCngAPPV != "") //20191028 세금게산서 수정 전송 변경
					m_sTaxCngAPPV = "";
				if (m_sTaxCngDate != "") //20191028 세금게산서 수정 전송 변경
					m_sTaxCngDate = "";

				// These fields hold the current row's revision reason code, approval number and
				// write date (formatted yyyyMMdd) for the rest of this iteration.
				m_sTaxCngReason = dataRowView.Row["etaxbil_rvs_cs_cd"].ToString();
				m_sTaxCngAPPV = dataRowView.Row["etaxbil_appv_no"].ToString();
				m_sTaxCngDate = Convert.ToDateTime(dataRowView.Row["write_dt"].ToString()).ToString("yyyyMMdd");
				// Any non-empty lookup skips the row, whether it is a found midx or "-1" for an
				// empty number, so only rows without an internal record go on to creation.
				if(GetTaxCodeByMGMT(m_sTaxCngAPPV) != "")
				{
					continue;
				}
				dtChangeTable = ModETax_OpenNet.OPNET_GetBillData(dataRowView.Row["etaxbil_appv_no"].ToString());
				// A failed fetch ends the whole loop with a message, and rows handled earlier in
				// the selection stay saved.
				if (dtChangeTable == null)
				{
					System.Windows.MessageBox.Show("당초 전자세금계산서 자료를 가져오지 못했습니다!", "확인");
					return;
				}
				System.Data.DataRow drPubCode = dtChangeTable.Rows[0];
				CheckAutoMinusTax(drPubCode["pubcode"].ToString());
				dtRegData = GetEtaxChangeDisPlayTable(dtChangeTable).Copy();
				dtPubCode = GetEtaxChangeTable(dtChangeTable).Copy();
				// The display and change tables are matched by index, so both need the same rows
				// in the same order. Remarks built on each change row are copied to its display
				// row.
				for (int i = 0; i < dtPubCode.Rows.Count; i++)
				{
					ModETax_OpenNet.GetChangeEtaxBigo(dtPubCode.Rows[i]);
					dtRegData.Rows[i]["remarks_m"] = dtPubCode.Rows[i]["remarks_m"];
				}
				dtRegData.Rows[0]["sappvno"] = m_sTaxCngAPPV;
				dtRegData.AcceptChanges();
				//20190509 수정세금계산서 전송후 자료가 실제로 수정이 되므로 DB생성 부분도 수정
				dtPubCode.Rows[0]["sappvno"] = m_sTaxCngAPPV; //20191030 인코딩된 값을 시스템 로직 - DB 값 비교시 연동시킴
				dtPubCode.AcceptChanges();
				dtPubCodeRegData = GetEtaxChangeSendTable(dtRegData).Copy();
				dtPubCodeRegData.Rows[0]["sappvno"] = m_sTaxCngAPPV;//20191030 인코딩된 값을 시스템 로직 - DB 값 비교시 연동시킴
				// Rows with an empty revision reason code are not saved and keep their indbcheck
				// value.
				if (m_sTaxCngReason != "")
				{
					if (Fenvonix.GMod.ConvertToInt(dataRowView.Row["tot_amt"]) > 0) // 20190515 양수인경우 당초 매출의 대한 midx 조회
					{
						// For positive totals, the original approval number is recovered from the
						// note by removing the prefix, hyphens and closing parenthesis. For
						// example, 당초 승인번호(1234-5678) becomes 12345678, and its midx is set on the
						// row to be saved.
						string sgetTaxCode = GetTaxCodeByMGMT(dataRowView.Row["etaxbil_note"].ToString().Replace("당초 승인번호(", "").Replace("-", "").Replace(")", ""));
						dtPubCodeRegData.Rows[0]["midx"] = sgetTaxCode;
						dtPubCodeRegData.AcceptChanges();
					}
					SaveAutoNewTax(dtPubCodeRegData, false);
					//20190121 내부DB 체크여부 체크 해제
					dataRowView.Row["indbcheck"] = "False";
					dataRowView.Row.AcceptChanges();
				}
				
			}
			System.Windows.MessageBox.Show("내부DB 생성이 완료되었습니다.", "완료");
		}
		private void btnMailSetting_Click(object sender, RoutedEventArgs e)
		{
			var sMailSetting = new EmailSMTPOptionWindow()
			{
				Owner = System.Windows.Window.GetWindow(this),
			};
			this.Cursor = Cursors.Arrow;
			string sUserid = Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetUserID();
			sMailSetting.UserId = sUserid;
			// Hyphens are stripped before parsing, so an empty or otherwise non-numeric box makes
			// double.Parse throw.
			sMailSetting.CompSn = double.Parse(txtOCompSn.Text.Replace("-", ""));

			sMailSetting.ShowDialog();
		}

		private void btnOption_Click(object sender, RoutedEventArgs e)
		{
			var oOp = new ETaxV3ManageSettingWindow(this.m_cfgForm)
			{
				Owner = System.Windows.Window.GetWindow(this),
			};
			var result = oOp.ShowDialog();

			if (result == true)
			{
				// The flag is re-read only when the dialog is accepted, and a missing key falls
				// back to False.
				this.m_bIsManualQuery = bool.Parse(this.m_cfgForm.GetValue("국세청_전자세금계산서_로그인_자동조회_사용안함", false.ToString()));
			}
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			ZalneVia.MsgBox.ShowInformation("조회된 발행 내용 중에서 발행당시 공급자 종사업장번호기준으로 조회하는 기능입니다.","");
		}

		#endregion

		#region Control Events
		private void cmbCName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// 이겆ㅇ을 강제로 호출하는 경우, Removed = 0
			if (e.RemovedItems.Count == 0) return;
			this.m_cfgForm.SetValue("거래처명_검색조건", this.cmbCName.SelectedIndex.ToString());
		}

		private void chkDBChk_Click(object sender, RoutedEventArgs e)
		{
			this.m_cfgForm.SetValue("chkDBChk", this.chkDBChk.IsChecked.ToString());
			// The setting is stored before the refresh.
			RefreshSheet(string.Empty);
		}

		//20210119 미발행건 체크했을 때 내부DB 생성여부 보여주기 추가
		private void dataGrid1_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			if (e.IsGetData)
			{
				string result = string.Empty;
				// dbcheck 0, 1 and 2 show as not checked, does not exist and exists. DBNull or any
				// other value leaves the cell empty.
				if (e.Column == this.col_dbchecknm)
				{
					if (e.GetListSourceFieldValue("dbcheck") != System.DBNull.Value)
					{
						int dbcheck = Convert.ToInt32(e.GetListSourceFieldValue("dbcheck"));
						
						if (dbcheck == 0)
						{
							result = "미확인";
						}
						else if (dbcheck == 1)
						{
							result = "존재안함";
						}
						else if (dbcheck == 2)
						{
							result = "존재함";
						}
					}

					e.Value = result;
				}
			}
		}

		private void ViewInDBCheack()
		{
			string appvNos = string.Empty; // 승인번호 콤마로 구분
			string query = string.Empty;   // 쿼리			
			DataTable temp_dt = null; // 임시 데이터 테이블

			foreach(DataRow r in this.m_dtTable.Rows)
			{
				if(appvNos.Length > 0)
				{
					appvNos += ",";
				}

				// Each number is quoted with single quotes doubled, so rows A1 and B'2 give
				// 'A1','B''2' for the IN list.
				appvNos += "'" + r["etaxbil_appv_no"].ToString().Replace("'", "''") + "'";
			}

			query = string.Format("SELECT a.midx, a.etax_appv_no FROM sale_tax_m AS a WHERE a.etax_appv_no IN ({0})", appvNos);

			temp_dt = GVar.Db.GetDataTable(query, true, true);

			// Rows missing from the query result keep this value, because the loop below only
			// touches matches.
			this.m_dtTable.AsEnumerable().ToList().ForEach(r => r["dbcheck"] = 1); //일단 다 존재안함으로 갱신

			if (temp_dt != null && temp_dt.Rows.Count > 0)
			{
				// 키: 승인번호, 값: 등록번호
				Dictionary<string, int> dict = temp_dt.Rows.Cast<DataRow>().ToDictionary(
					r => r["etax_appv_no"].ToString(), 
					r => int.Parse(r["midx"].ToString())
					);

				// The ToDictionary above needs each etax_appv_no at most once in the result and a
				// numeric midx. Matched rows receive that midx in tax_midx.
				foreach(DataRow r in this.m_dtTable.Rows)
				{
					string key = r["etaxbil_appv_no"].ToString();
					if (dict.ContainsKey(key))
					{
						r["tax_midx"] = dict[key];
						r["dbcheck"] = 2;//DB에 존재
					}
				}
			}
		}
		#endregion

	}
}
