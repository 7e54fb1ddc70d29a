/*
 * Shows a dialog for adding or editing one credit card record, held as the single row of a
 * DataTable loaded by its nidx key. On load the window runs the shared setup, fills the card
 * company list when the card billing add-on is on, and loads the row. For a new entry it adds a
 * blank row whose starting values are accepted, so they do not count as edits. RefreshData copies
 * the row to the controls and AssignData copies them back. Saving runs AssignData, validation,
 * then insert or update, and reports the key and mode to CallerHandler.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace Fenvonix
{
	/// <summary>
	/// CreditCardSaveWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CreditCardSaveWindow : Window
	{
		private const int CODE_MAX_LENGTH = 4;

		#region Field
		/// <summary>
		/// Table object that builds new rows, validates them and writes them through its insert and
		/// update calls.
		/// </summary>
		private Fenvonix.DbObject.CreditCardTable m_dbObject = null;
		/// <summary>
		/// Holds the record being edited; every method reads and writes only Rows[0].
		/// </summary>
		private DataTable m_dtTable = null;
		/// <summary>
		/// Per-window user settings, loaded here and used again by the shared load and closing
		/// helpers and by the continue-save checkbox.
		/// </summary>
		private ZalneVia.IConfigManager m_cfgForm = null;
		private SaveMode m_saveMode;
		private int m_iOcode;

		#endregion

		#region Property
		/// <summary>
		/// Key of the record as text; "-1" is used for a new entry, and after an insert it holds
		/// the new row's nidx.
		/// </summary>
		public string Code { get; set; }
		public BizMode BizType { get; set; }
		/// <summary>
		/// Only matters for new entries; it decides whether the continue-save checkbox is shown.
		/// </summary>
		public bool IsShowContinue { private get; set; }
		/// <summary>
		/// 값의 입력, 수정, 삭제등의 액션이 발생할때, 호출할 callback 메소드를 저장하기 위한 객체의 레퍼런스 변수.
		/// </summary>
		public SaveWindowDelegate CallerHandler { private get; set; }

		#endregion

		#region Instance Member

		/// <summary>
		/// Callers set Code, BizType and IsShowContinue after construction; Window_Loaded reads
		/// them, so they must be set before the window is shown.
		/// </summary>
		public CreditCardSaveWindow(SaveMode _saveMode, int _iOcode = -1)
		{
			InitializeComponent();

			m_iOcode = GVar.LoginUser.OfficeCode;
			m_saveMode = _saveMode;
			m_dbObject = new Fenvonix.DbObject.CreditCardTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
			Code = "-1";	// 최소한 -1로 채운다. (예외처리)
		}

		#endregion

		#region Events

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the shared load step fails, the window closes before any data is loaded.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				this.Close();
				return;
			}

			// 카드청구내역 AddOn
			if (GVar.ConfigDB.AddonCardBuyReport)
			{
				// The add-on section and its card company list exist only when this flag is set;
				// LoadDataTable, RefreshData and AssignData check the same flag, so the extra
				// columns are read and written only then.
				CardReport.Visibility = Visibility.Visible;

				//카드사 명 추가
				Modules.FillComboBoxUtil.Fill(cmbCreditCard,
					GetFillComboBoxCardData(),
					Modules.FillComboBoxUtil.TopItemType.NONE);
			}

			Set_MaxLength();

			// For a new entry Code is "-1", so this loads the row with nidx -1, and the blank row
			// is added below.
			if (!this.LoadDataTable(this.Code))
			{
				this.Close();
				return;
			}

			// 신규등록인 경우
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					{
						this.Title += "- 『신규등록』";
						// Adds the blank row that becomes Rows[0] for the rest of the window's
						// life.
						m_dbObject.GetNewRow(m_dtTable);

						// 초기값을 추가해 준다.
						if (this.BizType == BizMode.BOTH)
						{
							// With BOTH allowed, the form starts on index 0 and the user may
							// change it; otherwise the type is fixed by the caller and the combo
							// is locked.
							m_dtTable.Rows[0]["biztype"] = 0;   // '매입'으로 시작
							Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
						}
						else
						{
							cmbBizType.IsEnabled = false;
							m_dtTable.Rows[0]["biztype"] = (int)this.BizType;
							if ((int)this.BizType == (int)BizMode.BUY)
							{
								Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
							}
							else
							{
								Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE, true);
							}
						}
						// Accepting the starting values puts the row back to Unchanged, so closing
						// an untouched new form does not ask to confirm discarding changes.
						m_dtTable.Rows[0].AcceptChanges();
						break;
					}

				case SaveMode.EDIT:
					// The business type of an existing record cannot be changed.
					cmbBizType.IsEnabled = false;
					this.Title += "- 『수정』";
					break;
			}

			// 데이터 화면에 새로 고쳐준다.
			if (!this.RefreshData())
			{
				this.Close();
				return;
			}

			// 신규 등록인 경우에만 사용할 수 있다.
			if (m_saveMode == SaveMode.ADDNEW && this.IsShowContinue)
			{
				chkContinueSave.Visibility = System.Windows.Visibility.Visible;
				// The saved setting is the text of a bool; any value other than "False" checks the
				// box, and a missing setting counts as "False".
				if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
				{
					chkContinueSave.IsChecked = false;
				}
				else
				{
					chkContinueSave.IsChecked = true;
				}
			}
			else
			{
				chkContinueSave.Visibility = System.Windows.Visibility.Hidden;
			}

			txtName.Focus();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// A true DialogResult means a save already went through, so no prompt is needed then.
			if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)       // 저장 또는 삭제의 경우가 아닐때만 확인한다.
			{
				// 변경된 내용이 있는지 확인
				if (this.AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
				{
					MessageBoxResult r = ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인");
					if (r == MessageBoxResult.No)
					{
						e.Cancel = true;
						return;
					}
				}
			}
			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F2 with no modifier keys acts like clicking the save button, so it goes through the
			// same checks.
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				Modules.ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Runs after the window is drawn; without input permission on the card management
			// screen the window closes at once.
			if (!GVar.Auth.CheckAuth("CreditCardManageUC", Fenvonix.DbObject.AuthorityType.INPUT, false, true, true)) Close();
		}

		#endregion

		#region Methods
		private void Set_MaxLength()
		{
			// These limits apply only to typing in the text boxes, not to values loaded from the
			// row.
			txtName.MaxLength = 50;
			txtCardnumber.MaxLength = 30;
			txtRemarks.MaxLength = 100;
		}

		private bool LoadDataTable(string _code)
		{
			long iNidx;
			// A Code that is not a whole number stops loading and closes the window; only the
			// parsed number goes into the query.
			if (!long.TryParse(_code, out iNidx)) return false;

			string sSql = " select ";

			sSql = sSql + " a.nidx,  ";
			sSql = sSql + " a.ocode,  ";
			sSql = sSql + " a.biztype,  ";
			sSql = sSql + " a.name, ";
			sSql = sSql + " a.cardnumber, ";
			sSql = sSql + " a.fee, ";
			sSql = sSql + " a.setday, ";
			sSql = sSql + " a.remarks, ";
			sSql = sSql + " a.hidden, ";
			sSql = sSql + " a.data_created, ";
			sSql = sSql + " a.data_creator, ";
			sSql = sSql + " a.data_updated, ";
			sSql = sSql + " a.data_updater, ";
			sSql = sSql + " c.name as data_creator_name, ";
			sSql = sSql + " d.name as data_updater_name ";

			// 카드청구내역 AddOn 항목 추가
			if (GVar.ConfigDB.AddonCardBuyReport)
			{
				// 사이트 코드, 로그인 타입, 인증서 이름, 인증서 비밀번호, 웹 아이디, 웹 비밀번호, 개인사업자번호
				sSql = sSql + ", a.aType, a.loginType, a.abCert, a.abCertPass, a.abID, a.abPwd, a.uIDNum";
				// 추가메모, 업체확인(S|B)
				sSql = sSql + ", a.sToMemo, a.drive, a.sbType";
				// 입력완료여부, 입력일시, 카드코드
				sSql = sSql + ", a.resultType, a.edate, a.cardcode";
			}

			sSql = sSql + " from  ";
			sSql = sSql + " credit_card a  ";
			// Left joins keep the card row even when the creator or updater has no matching
			// employee; the name columns are then empty.
			sSql = sSql + " left join employees c on a.data_creator = c.code ";
			sSql = sSql + " left join employees d on a.data_updater = d.code ";

			sSql = sSql + " WHERE a.nidx=" + iNidx;
			m_dtTable = GVar.Db.GetDataTable(sSql, true);
			// An empty result still counts as success; for a new entry the row is added
			// afterwards.
			if (m_dtTable == null) return false;
			return true;
		}

		private bool RefreshData()
		{
			// 첫행을 사용한다.
			DataRow oRow = m_dtTable.Rows[0];

			this.txtNidx.Text = oRow["nidx"].ToString();
			// The stored biztype is used directly as the combo index, so 0 selects the first item
			// and shows the BUY background, and any other value shows SALE.
			this.cmbBizType.SelectedIndex = int.Parse(oRow["biztype"].ToString());

			// 배경색
			if (int.Parse(oRow["biztype"].ToString()) == 0)
			{
				Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
			}
			else
			{
				Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE, true);
			}

			this.txtFee.Text = oRow["fee"].ToString();
			this.txtSetday.Text = oRow["setday"].ToString();
			// For a new entry the name box is left as it is, so continued entry keeps the last
			// typed name.
			if (m_saveMode != SaveMode.ADDNEW) this.txtName.Text = oRow["name"].ToString();
			this.txtCardnumber.Text = oRow["cardnumber"].ToString();
			this.txtRemarks.Text = oRow["remarks"].ToString();
			// The cast needs hidden to be a non-null bool; a DBNull value throws here.
			chkHideData.IsChecked = (bool)(oRow["hidden"]);
			// 카드청구내역 AddOn
			if (GVar.ConfigDB.AddonCardBuyReport)
			{
				this.cmbAType.SelectedIndex = int.Parse(oRow["aType"].ToString());
				this.cmbLoginType.SelectedIndex = int.Parse(oRow["loginType"].ToString());
				// Login type 0 shows the web ID and password columns; any other type shows the
				// certificate name and password columns in the same two boxes.
				this.txtID.Text = oRow[this.cmbLoginType.SelectedIndex == 0 ? "abID" : "abCert"].ToString();
				this.txtPwd.Password = oRow[this.cmbLoginType.SelectedIndex == 0 ? "abPwd" : "abCertPass"].ToString();
				this.txtIDNum.Password = oRow["uIDNum"].ToString();
				// sToMemo holds the 3-digit CVC number followed by the card password (see AssignData)
				string sToMemo = oRow["sToMemo"].ToString();
				int iCvcLen = Math.Min(3, sToMemo.Length);
				this.txtCvcNum.Text = sToMemo.Substring(0, iCvcLen);
				this.txtCardPwd.Password = sToMemo.Substring(iCvcLen);

                if (!string.IsNullOrEmpty(oRow["cardcode"].ToString()))
                {
                    // cardcode is stored one above the list position, so a stored 3 selects the
                    // third item at index 2; this undoes the +1 in AssignData.
                    this.cmbCreditCard.SelectedIndex = int.Parse(oRow["cardcode"].ToString())-1;
                }
               
                // The extra login-type panel shows only when a card is selected, the first combo
                // is at index 1 and the card's value is 508.
                if (cmbCreditCard.SelectedIndex != -1 && cmbAType.SelectedIndex == 1 && (int)cmbCreditCard.SelectedValue == 508)
				{
					dpLotteLoginType.Visibility = Visibility.Visible;
				}
				else
				{
					dpLotteLoginType.Visibility = Visibility.Hidden;
				}
				// An empty sbType falls back to the first item.
				if (!string.IsNullOrEmpty(oRow["sbType"].ToString()))
				{
					this.cmbSbType.SelectedIndex = int.Parse(oRow["sbType"].ToString());
				}
				else
				{
					this.cmbSbType.SelectedIndex = 0;
				}
			}

			if (m_saveMode != SaveMode.ADDNEW)
			{
				// Audit fields exist only for saved records, so they are filled only when editing.
				txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", oRow["data_created"]);
				txtDataCreatorName.Text = oRow["data_creator_name"].ToString();
				txtDataCreator.Text = string.Format(" ({0})", oRow["data_creator"]);
				txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", oRow["data_updated"]);
				txtDataUpdaterName.Text = oRow["data_updater_name"].ToString();
				txtDataUpdater.Text = string.Format(" ({0})", oRow["data_updater"]);
			}

			return true;
		}

		/// <summary>
		/// Returns false only when the add-on is on and no card company is chosen; every other path
		/// copies the screen into the row and returns true.
		/// </summary>
		private bool AssignData()
		{
			// 첫행을 사용한다.
			DataRow oRow = m_dtTable.Rows[0];

			// 화면 정보를 변환해서 row에 집어 넣는다.
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "ocode", GVar.LoginUser.OfficeCode);
			// The combo position becomes the stored biztype, matching how RefreshData turns it
			// back into a position.
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "biztype", this.cmbBizType.SelectedIndex);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "name", this.txtName.Text);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "cardnumber", this.txtCardnumber.Text);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "fee", this.txtFee.Value);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "setday", this.txtSetday.Value);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "remarks", this.txtRemarks.Text);
			Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "hidden", this.chkHideData.IsChecked);
			// 카드청구내역 Addon
			if (GVar.ConfigDB.AddonCardBuyReport)
			{
                //2020.02.18 카드사 미선택시 팝업표시
                if (this.cmbCreditCard.SelectedIndex < 0)
                {
                    MessageBox.Show("카드사를 선택해주시기 바랍니다.");
                    return false;
                }
                else {
                    // Stores the list position plus one, so the first item is saved as 1.
                    Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "cardcode", this.cmbCreditCard.SelectedIndex+1);
                }

				// Only the pair that matches the login type is written; the other pair keeps its
				// stored values.
				if (cmbLoginType.SelectedIndex == 0)
				{
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "abID", this.txtID.Text);
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "abPwd", this.txtPwd.Password);
				}
				else
				{
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "abCert", this.txtID.Text);
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "abCertPass", this.txtPwd.Password);
				}

				Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "uIDNum", this.txtIDNum.Password);
				// The CVC text and card password are joined into one value; RefreshData splits the
				// first three characters back off.
				Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "sToMemo", this.txtCvcNum.Text + this.txtCardPwd.Password);


				// sbType keeps the chosen value only while its panel is visible, and is reset to 0
				// otherwise.
				if (dpLotteLoginType.Visibility == System.Windows.Visibility.Visible)
				{
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "sbType", this.cmbSbType.SelectedIndex);
				}
				else
				{
					Fenvonix.DbObject.TableBase.ChangedAssign(oRow, "sbType", 0);
				}
			}

			return true;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			//마지막으로 커서가 머물렀던 텍스트박스안의 내용이 저장되지 않을때가 있어 버튼 클릭을 이벤트를 강제로 일으킨다.
			if (!btnSave.IsFocused) btnSave.Focus();

			// 화면의 내용을 수집
			if (!this.AssignData()) return;
			// Validation runs on the row after AssignData, so it checks the values just copied
			// from the screen.
			if (!this.IsValid()) return;

			bool bResult = false;
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					bResult = this.DbInsert();
					break;

				case SaveMode.EDIT:
					bResult = this.DbUpdate();
					break;
			}

			// A false result covers both a failed write and an update with nothing to change,
			// hence the shared message.
			if (bResult == false)
			{
				MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}
			MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner);

			// 강제 업데이트 요청이 있는 경우
			if (CallerHandler != null) CallerHandler(this.Code, m_saveMode);

			// 계속 입력인 경우 초기화 후 계속 입력
			if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
			{
				// Continued entry keeps the window open and skips setting DialogResult.
				this.ContinueAddNew();
				return;
			}

			this.DialogResult = true;
		}

		/// <summary>
		/// 신규자료를 계속 저장하기 위해 입력 폼을 초기화 해 준다.
		/// </summary>
		private void ContinueAddNew()
		{
			// Resets the key so a later save is treated as a new record.
			this.Code = "-1";

			// 변경 정보가 저장되지 않도록 DataTable을 초기화
			m_dtTable.Rows.Clear();
			m_dbObject.GetNewRow(m_dtTable);
			// Keeps the business type the user last chose, and AcceptChanges makes that the
			// unchanged starting state.
			m_dtTable.Rows[0]["biztype"] = this.cmbBizType.SelectedIndex;
			m_dtTable.Rows[0].AcceptChanges();

			if (!this.RefreshData())
			{
				this.Close();
				return;
			}
			txtName.Focus();
		}

		private bool IsValid()
		{
			// 필수입력 확인 및 규칙 유효성 확인등을 위해 사용
			if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
			{
				// An empty message is not shown, but the focus step still runs.
				if (m_dbObject.LastInvalidErrMessage != "")
					MessageBox.Show(m_dbObject.LastInvalidErrMessage);

				// Maps the failing field name to its control so the user lands on the field to
				// correct.
				Control oControl = Modules.ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (oControl != null && oControl.Focusable == true) oControl.Focus();
				return false;
			}
			return true;
		}

		private bool DbInsert()
		{
			// Creator and updater are both set to the logged-in user before the first write.
			m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
			m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

			if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true)) return false;
			// Code is read back from the row's nidx after InsertRow and passed to CallerHandler.
			Code = m_dtTable.Rows[0]["nidx"].ToString(); //신규자료의 코드를 반환한다.
			return true;
		}

		private bool DbUpdate()
		{
			// Changed된 정보에서 data_updater를 로긴이이디로 변경한다.
			m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

			return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
		}

		#endregion

		#region Event_Handlers



		private void cmbBizType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// With nothing removed, such as the first selection from an empty combo, the handler
			// does nothing.
			if (e.RemovedItems.Count == 0 || this.cmbBizType.Items.Count == 0) return;

			// 화면의 배경색도 변경한다.
			if (this.cmbBizType.SelectedIndex == 0)
			{
				Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
				return;
			}
			Modules.ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE, true);
		}

		private void cmbAType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || this.cmbAType.Items.Count == 0) return;

			// Writes straight to the row, so this change counts as an edit for the closing check.
			m_dtTable.Rows[0]["aType"] = this.cmbAType.SelectedIndex;

			// Same rule as RefreshData: the login-type panel needs index 1 here and a selected
			// card with value 508.
			if (cmbAType.SelectedIndex == 1 && cmbCreditCard.SelectedIndex != -1 && (int)cmbCreditCard.SelectedValue == 508)
			{
				dpLotteLoginType.Visibility = Visibility.Visible;
			}
			else
			{
				dpLotteLoginType.Visibility = Visibility.Hidden;
			}
		}

		private void cmbLoginType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || this.cmbLoginType.Items.Count == 0) return;

			if (this.cmbLoginType.SelectedIndex == 0)
			{
				lblID.Content = "웹 아이디:";
				lblPwd.Content = "웹 비밀번호:";
			}
			else
			{
				lblID.Content = "인증서 이름:";
				lblPwd.Content = "인증서 비밀번호:";
			}

			// Like aType, the login type goes straight into the row, while AssignData later picks
			// the ID and password columns from it.
			m_dtTable.Rows[0]["loginType"] = this.cmbLoginType.SelectedIndex;
		}

		private void chkContinueSave_Click(object sender, RoutedEventArgs e)
		{
			// Saves the checkbox state at once, so the next new-entry window starts with the same
			// choice.
			m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
		}
		#endregion

		private void txtPwd_KeyDown(object sender, KeyEventArgs e)
		{
			// Checks caps lock on each key press in the password box.
			GMod.CheckCapsLock(txtPwd);
		}

		private void txtPwd_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			txtPwd.SelectAll();
		}

		private void txtPwd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Modules.ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
		}

		private void txtPwd_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			Modules.ControlsUtil.MyMoveFocus(sender, e, false);
		}

		private void txtName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// 카드사정보 로드
		/// </summary>
		private Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxCardData()
		{
			// The card company list comes from the cardtype table ordered by code, shows
			// creditcomp and keeps code as each item's value.
			return new Modules.FillComboBoxUtil.FillComboBoxData()
			{
				TableName = "cardtype",
				ValueField = "code",
				DisplayField = "creditcomp",
				SqlSelect = "creditcomp",
				SqlOrderBy = "code"
			};
		}

		private void cmbCreditCard_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || this.cmbBizType.Items.Count == 0) return;

            // Stored as list position plus one, the same mapping AssignData uses.
            m_dtTable.Rows[0]["cardcode"] = this.cmbCreditCard.SelectedIndex + 1;

            // No selected value means the section panels are left as they are.
            if (cmbCreditCard.SelectedValue == null) return;
            // Value 508 shows the lotte1 and lotte2 sections and hides kbstar; the login-type
            // panel also depends on the first combo being at index 1.
            if ((int)cmbCreditCard.SelectedValue == 508)        // 롯데
			{
				lotte1.Visibility = Visibility.Visible;
				lotte2.Visibility = Visibility.Visible;
				kbstar.Visibility = Visibility.Hidden;
				
				if (cmbAType.SelectedIndex == 1)
				{
					dpLotteLoginType.Visibility = Visibility.Visible;
				}
				else
				{
					dpLotteLoginType.Visibility = Visibility.Hidden;
				}
			}
			else if ((int)cmbCreditCard.SelectedValue == 502)	//국민
			{
				lotte1.Visibility = Visibility.Hidden;
				lotte2.Visibility = Visibility.Hidden;
				kbstar.Visibility = Visibility.Visible;
				dpLotteLoginType.Visibility = Visibility.Hidden;
			}
			else
			{
				lotte1.Visibility = Visibility.Hidden;
				lotte2.Visibility = Visibility.Hidden;
				kbstar.Visibility = Visibility.Hidden;
				dpLotteLoginType.Visibility = Visibility.Hidden;
			}
		}
	}
}
