/*
 * Shows a dialog for registering and removing add-on features, where an AddonItem counts as
 * registered when GVar.ConfigDB holds its RegNum under its KeyName. InitControls splits the items
 * from AddonItem.GetAll into a list to register and a list to remove. On first render a six-digit
 * device number is shown, taken from the drive serial or drawn at random. Registering needs the
 * user to type GetMD5toNum of that number plus the item's RegNum, while removal needs only the
 * RegNum. Some keys run schema or data steps against GVar.Db before the config key is written or
 * cleared, and a false result from any step stops the registration.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalneVia;

namespace Fenvonix
{
    public partial class AddonRegisterWindow : Window
    {
        /// <summary>
        /// Failed code entries from both save and remove share this counter, and at five the window
        /// closes. It is an instance field, so it starts again at zero each time the dialog is
        /// opened.
        /// </summary>
        int m_tryCount = 0;
        /// <summary>
        /// Built by a field initializer before the constructor body runs, so each window gets fresh
        /// AddonItem objects and the text suffix added in InitControls does not reach other
        /// windows.
        /// </summary>
        List<AddonItem> m_addonItemsAll = AddonItem.GetAll();
        /// <summary>
        /// Items not yet registered and not custom; bound to lstAddonNew and filtered in place by
        /// btnFindNew_Click.
        /// </summary>
        List<AddonItem> m_addonItemsNew = new List<AddonItem>();
        /// <summary>
        /// Items already registered; bound to lstAddonOld so they can be removed.
        /// </summary>
        List<AddonItem> m_addonItemsOld = new List<AddonItem>();

        public AddonRegisterWindow()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// If the shared load routine in GMod or InitControls reports failure, the window closes at
        /// once and no registration or removal can take place.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (false == GMod.WindowLoadedCommon(this))
            {
                Close();
                return;
            }

            if (false == InitControls())
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// Sorts each item by comparing the stored config value with its RegNum. A match goes to
        /// the remove list; a mismatch goes to the register list unless IsCustom is set, in which
        /// case the item appears in neither list. In the shown code it always returns true.
        /// </summary>
        private bool InitControls()
        {
            foreach (AddonItem item in m_addonItemsAll)
            {
                if (GVar.ConfigDB.GetValue(item.KeyName, string.Empty) == item.RegNum)
                {
                    if (false == item.IsRemoveable)
                    {
                        // The suffix only changes the display text of this window's copy;
                        // btnRemove_Click still checks IsRemoveable on its own.
                        item.Text += " (등록해제 불가)";
                    }
                    m_addonItemsOld.Add(item);
                }
                else if (item.IsCustom == false)
                {
                    m_addonItemsNew.Add(item);
                }
            }


            // 새기능
            lstAddonNew.ItemsSource = m_addonItemsNew;
            
            // With nothing to register, the code box and save button are disabled. Otherwise the
            // first item is preselected so btnSave_Click has a selection to work on.
            if (lstAddonNew.Items.Count > 0)
            {
                lstAddonNew.SelectedIndex = 0;
            }
            else
            {
                txtRegisterNum.IsEnabled = false;
                btnSave.IsEnabled = false;
            }

            // 등록해제
            lstAddonOld.ItemsSource = m_addonItemsOld;
            // Same handling for the remove list: preselect the first item, or disable the removal
            // code box and button when the list is empty.
            if (lstAddonOld.Items.Count > 0)
            {
                lstAddonOld.SelectedIndex = 0;
            }
            else
            {
                txtRemoveNum.IsEnabled = false;
                btnRemove.IsEnabled = false;
            }

            return true;
        }

        /// <summary>
        /// Builds the device number shown in txtPcNum. A drive serial of six or more characters is
        /// reduced by GetNumeric6Encoding; otherwise a random number is used, which differs on
        /// every opening, so a device code computed for one opening will not match the next.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            string PCNum = ZalneVia.MyPC.GetDriveSerialNumber(string.Empty);

            if (string.IsNullOrWhiteSpace(PCNum) || PCNum.Length < 6)
            {
                // 난수 6자리 발생
                System.Random nTempNum = new System.Random();
                // The upper bound of Next is exclusive, so the value lies between 100000 and
                // 999998 and always has six digits.
                PCNum = nTempNum.Next(100000, 999999).ToString();
            }
            else
            {
                PCNum = GetNumeric6Encoding(PCNum);
            }

            txtPcNum.Text = PCNum;
        }

        /// <summary>
        /// Produces the device code the user must type: the hash string of sData from
        /// ZalneVia.Crypto, folded to six digits by GetNumeric6Encoding. btnSave_Click treats an
        /// empty result as an error.
        /// </summary>
        private string GetMD5toNum(string sData)
        {
            // 6 자리로 변환
            string s = ZalneVia.Crypto.GetMD5Hash(sData);
            return GetNumeric6Encoding(s);
        }

        /// <summary>
        /// Folds a string to six digits. Each character becomes its ASCII code written in decimal,
        /// the digit string is cut into six-digit chunks (the last may be shorter), the chunks are
        /// summed, and the last six digits of the sum are kept. Example: "AB12CD" gives
        /// 65,66,49,50,67,68, so "656649506768"; the chunks 656649 and 506768 sum to 1163417, which
        /// yields "163417".
        /// </summary>
        private string GetNumeric6Encoding(string sData)
        {
            int length = sData.Length;
            string sMd5Num = string.Empty;
            for (int i = 0; i < length; ++i)
            {
                // Encoding.ASCII turns any character outside ASCII into '?', so each such
                // character contributes 63.
                byte[] asciiData = System.Text.Encoding.ASCII.GetBytes(sData.Substring(i, 1));
                sMd5Num += asciiData[0].ToString();
            }

            int resultNum = 0;
            // Stepping by six, and parsing the remainder when fewer than six digits are left,
            // covers every digit exactly once.
            for (int i = 0; i < sMd5Num.Length; i += 6)
            {
                if (i + 6 > sMd5Num.Length)
                {
                    resultNum += int.Parse(sMd5Num.Substring(i));
                }
                else
                {
                    resultNum += int.Parse(sMd5Num.Substring(i, 6));
                }
            }

            string s = resultNum.ToString();
            // Only the last six characters are returned, so the leading digits of a larger sum are
            // dropped.
            return s.Substring(s.Length - 6);
        }
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this);
        }

        /// <summary>
        /// Enter moves focus to the next control instead of submitting, so the device code is typed
        /// before the registration number. Setting Handled stops further processing of the key.
        /// </summary>
        private void txtSecurityNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtSecurityNum.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter triggers the save button through ControlsUtil.PerformClick, which runs the same
        /// checks as a mouse click.
        /// </summary>
        private void txtRegisterNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Fenvonix.Modules.ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter triggers the remove button the same way, going through every check in
        /// btnRemove_Click.
        /// </summary>
        private void txtRemoveNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Fenvonix.Modules.ControlsUtil.PerformClick(btnRemove);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs the search and then puts focus back in the search box so the user can refine
        /// the text.
        /// </summary>
        private void txtFindNew_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Fenvonix.Modules.ControlsUtil.PerformClick(btnFindNew);
                txtFindNew.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Filters the register list in place by setting IsHidden on each item, and an empty search
        /// clears every flag. The match is a case-sensitive substring test on Text. Items.Refresh
        /// makes the list re-read the items, because AddonItem raises no change notification when
        /// the property changes.
        /// </summary>
        private void btnFindNew_Click(object sender, RoutedEventArgs e)
        {
            if (txtFindNew.Text == string.Empty)
            {
                foreach (var addonItem in m_addonItemsNew)
                {
                    addonItem.IsHidden = false;
                }
            }
            else
            {
                foreach (var addonItem in m_addonItemsNew)
                {
                    addonItem.IsHidden = !addonItem.Text.Contains(txtFindNew.Text);
                }
            }
            lstAddonNew.Items.Refresh();
        }

        private void chkLimit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Removes a registered add-on after checks run in order: a selection exists, the item is
        /// removable, the config still holds its RegNum, and the typed code equals RegNum. Each
        /// failed check shows a message and returns without changing any data.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (null == lstAddonOld.SelectedItem)
            {
                MessageBox.Show("먼저 리스트에서 기능을 선택해 주세요.");
                return;
            }
            else
            {
                // The selected item is one of the AddonItem objects in m_addonItemsOld, the list
                // bound to lstAddonOld.
                AddonItem addonItem = (AddonItem)lstAddonOld.SelectedItem;
                if (false == addonItem.IsRemoveable)
                {
                    MessageBox.Show("등록해제가 불가능한 기능입니다.");
                    return;
                }
                else if (GVar.ConfigDB.GetValue(addonItem.KeyName, string.Empty) != addonItem.RegNum)
                {
                    MessageBox.Show("이미 등록해제 된 기능입니다.");
                    return;
                }
                else
                {
                    if (txtRemoveNum.Password == string.Empty)
                    {
                        MessageBox.Show("해제번호를 입력해주세요.");
                        txtRemoveNum.Focus();
                    }
                    else
                    {
                        if (txtRemoveNum.Password != addonItem.RegNum)   // 비밀번호 틀린경우
                        {
                            MessageBox.Show("해제번호가 맞지 않습니다.");

                            // Wrong removal codes count against the same limit as wrong
                            // registration codes; the fifth failure closes the window.
                            ++m_tryCount;
                            if (m_tryCount >= 5)
                            {
                                Close();
                            }
                            else
                            {
                                txtRemoveNum.Focus();
                            }
                        }
                        else
                        {
                            //세트부품 해제
                            switch (addonItem.KeyName)
                            {
                                // The first switch only runs checks and prompts, so a refusal or a
                                // No answer returns before any data is touched. The second switch
                                // makes the changes only after every check has passed.
                                case "addon_세트관리":
                                    // Removal is refused while product_set has rows, and the
                                    // message tells the user to delete them first.
                                    if (GVar.Db.IsExistRow("product_set"))
                                    {
                                        MessageBox.Show("세트부품이 존재하기 때문에 해당 기능을 제거할 수 없습니다.\n먼저 등록된 세트부품을 모두 삭제해야 합니다.");
                                        return;
                                    }
                                    break;

                                case "addon_거래처통합관리":
                                    // Answering No leaves both the customer data and the config
                                    // key unchanged.
                                    if (MsgBox.ShowYesNo("해당 옵션을 해제하려면 거래처 공유 설정을 모두 해제\r\n해야합니다.\r\n\r\n모두 해제 하시겠습니까?", "거래처공유삭제") == MessageBoxResult.No)
                                    {
                                        return;
                                    }
                                    break;
                            }

                            switch (addonItem.KeyName) 
                            {
                                // Nothing to change for this key; the row check above is its only
                                // step.
                                case "addon_세트관리":
                                    break;
                                
                                case "addon_거래처통합관리":
                                    // Clears the share setting on every customer that has one,
                                    // which the prompt above asked the user to accept.
                                    GVar.Db.ExecuteNonQuery(string.Format("UPDATE customers set custshare = 0 WHERE custshare <> 0"));
                                    break;
                            }

                            // 기능 해제
                            GVar.ConfigDB.SetValue(addonItem.KeyName, string.Empty);
                            // The config key has just been set to an empty string, which no longer
                            // matches RegNum, so the item reads as unregistered on the next load.
                            MessageBox.Show("추가기능 해제가 완료되었습니다.\n프로그램을 다시 시작해 주세요.");
                            // Setting DialogResult ends a dialog opened with ShowDialog and tells
                            // the caller that a change was made.
                            this.DialogResult = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the selected add-on. It checks for a selection and that the item is not
        /// already registered, then requires both codes. The device code is compared first with
        /// GetMD5toNum of the shown device number, then the registration number with RegNum. RegNum
        /// is written under KeyName only after both match and the key's data step succeeds.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (null == lstAddonNew.SelectedItem)
            {
                MessageBox.Show("먼저 리스트에서 기능을 선택해 주세요.");
                return;
            }
            else
            {
                AddonItem addonItem = (AddonItem)lstAddonNew.SelectedItem;
                // The lists are built only once, so this guards against the key having been set
                // after the window loaded.
                if (GVar.ConfigDB.GetValue(addonItem.KeyName, string.Empty) == addonItem.RegNum)
                {
                    MessageBox.Show("이미 등록 된 기능입니다.");
                    return;
                }
                else
                {
                    if (txtSecurityNum.Password == string.Empty)
                    {
                        MessageBox.Show("장치인증번호를 입력해주세요.");
                        txtSecurityNum.Focus();
                    }
                    else if (txtRegisterNum.Password == string.Empty)
                    {
                        MessageBox.Show("등록번호를 입력해주세요.");
                        txtRegisterNum.Focus();
                    }
                    else
                    {
                        // The expected device code is computed from txtPcNum.Text, the number
                        // shown to the user, which Window_ContentRendered fills in.
                        string s = GetMD5toNum(txtPcNum.Text);
                        if (s == string.Empty)
                        {
                            MessageBox.Show("장치인증번호 암호화 오류가 발생했습니다.");
                            return;
                        }
                        if (txtSecurityNum.Password != s)    // 비밀번호 틀린경우
                        {
                            MessageBox.Show("장치인증번호가 맞지 않습니다.");

                            // Shares m_tryCount with removal; the fifth wrong code of either kind
                            // closes the window.
                            ++m_tryCount;
                            if (m_tryCount >= 5)
                            {
                                Close();
                            }
                            else
                            {
                                txtSecurityNum.Focus();
                            }
                        }
                        else if (txtRegisterNum.Password != addonItem.RegNum)    // 비밀번호 틀린경우
                        {
                            MessageBox.Show("등록번호가 맞지 않습니다.");

                            ++m_tryCount;
                            if (m_tryCount >= 5)
                            {
                                Close();
                            }
                            else
                            {
                                txtRegisterNum.Focus();
                            }
                        }
                        else     // 비밀번호 맞는경우
                        {
                            // Some keys need database changes before they can be registered. When
                            // a step returns false the method returns before RegNum is written, so
                            // the add-on stays unregistered and can be tried again.
                            switch (addonItem.KeyName)
                            {
                                case "addon_신용카드자동정산":
                                    if (!DbUpdate_AutoCRCardRecv())
                                    {
                                        return;
                                    }
                                    break;

                                case "addon_사업장별거래처잔액관리":
                                    if (!DbUpdate_OfficeCustomerBalanceManage())
                                    {
                                        return;
                                    }
                                    break;

                                case "addon_총판관리옵션":
                                    if (!DbUpdate_OfficesDirector())
                                    {
                                        return;
                                    }
                                    break;

                                case "addon_카드매입내역조회":
                                    // The || chain stops at the first step that returns false, and
                                    // steps that already ran are not undone.
                                    if (!DbUpdate_CardType() || !DbInsert_CardType() || !DBAlter_CreditCard() || !DbUpdate_CardBuyReport())
                                    {
                                        return;
                                    }
                                    break;

                                case "addon_카드입금내역조회":
                                    if (!DbUpdate_CardSaleReport() || !DbUpdate_CardReport())
                                    {
                                        return;
                                    }
                                    break;

                                case "addon_창고그룹관리":
                                    // DbUpdate_StoreGroup creates the group table and column
                                    // before the key is stored.
                                    if (!DbUpdate_StoreGroup())
                                    {
                                        return;
                                    }
                                    break;
                            }

                            // 기능 등록
                            GVar.ConfigDB.SetValue(addonItem.KeyName, addonItem.RegNum);
                            // RegNum has just been stored under KeyName; that is the value
                            // InitControls and both buttons compare against.
                            MessageBox.Show("추가기능 등록이 완료되었습니다.\n프로그램을 다시 시작해 주세요.");
                            this.DialogResult = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true with no work, so it would never block a registration.
        /// </summary>
        private bool DbUpdate_01()
        {
            return true;
        }

        /// <summary>
        /// Also returns true with no work.
        /// </summary>
        private bool DbUpdate_AddonPeoplefish()
        {
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only confirms that the customers_s table exists, and if not
        /// it shows a message and returns false, which stops a registration.
        /// </summary>
        private bool DbUpdate_ShopMall()
        {
            // 쇼핑몰 테이블 확인
            if (false == GVar.Db.IsExistTable("customers_s"))
            {
                MessageBox.Show("아직 쇼핑몰 관련 테이블이 생성되지 않았습니다.\n\n쇼핑몰 담당자에게 확인 후 다시 시도하여 주십시오.", "확인");
                return false;
            }

            return true;
        }

        // 20200130, 이체신청시스템 추가
        private bool DbUpdate_AddonWeblink()
        {
            // Creates the bankbook_transfer table, adds authority items with view-only grants, and
            // adds delivery and distribution columns. It returns true whatever each statement
            // returns. The CREATE TABLE has no IF NOT EXISTS and the ALTER statements add fixed
            // columns, so it assumes none of these objects exist yet.
            string sql = string.Empty;

            sql = "CREATE TABLE `bankbook_transfer` (";
            sql += " `nidx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '자동번호',";
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `dealdate` DATE NOT NULL COMMENT '신청일자',";
            sql += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            sql += " `brief` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '적요내용',";
            sql += " `arrear_baln` DOUBLE NOT NULL DEFAULT '0' COMMENT '미불금',";
            sql += " `account_baln` DOUBLE NOT NULL DEFAULT '0' COMMENT '회계관리잔액',";
            sql += " `arrear_account_baln` DOUBLE NOT NULL DEFAULT '0' COMMENT '매입-회계차액',";
            sql += " `approval_amt` DOUBLE NOT NULL DEFAULT '0' COMMENT '결제실행금액',";
            sql += " `state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '진행상태{0:미요청, 1:요청, 2:완료}',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY (`nidx`),";
            sql += " INDEX `fk_bankbook_transfer__ocode` (`ocode`),";
            sql += " INDEX `fk_bankbook_transfer__ccode` (`ccode`),";
            // The foreign keys need customers.code and offices.code to exist; ON UPDATE CASCADE
            // carries code changes into this table.
            sql += " CONSTRAINT `fk_bankbook_transfer__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE,";
            sql += " CONSTRAINT `fk_bankbook_transfer__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE";
            sql += ")";
            sql += " COMMENT='이체신청관리'";

            GVar.Db.ExecuteNonQuery(sql);


            // 이체 신청 권한
            sql = "";
            sql += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            sql += " VALUES";
            sql += " (1, 0, 0, 0, 0, 0, NOW(), 20, 'BankbookTransferSaveUC', '이체 신청')";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            // INSERT with SELECT DISTINCT gives every group already present in authority_set one
            // view-only row for the new item; groups with no rows there get nothing.
            sql += " SELECT DISTINCT auth_group_code, 'BankbookTransferSaveUC', 1, 0, 0, 0, NOW() FROM authority_set";
            GVar.Db.ExecuteNonQuery(sql);


            // 이체 관리 권한
            sql = "";
            sql += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            sql += " VALUES";
            sql += " (1, 0, 0, 0, 0, 0, NOW(), 20, 'BankbookTransferAdminSaveUC', '이체 관리')";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            sql += " SELECT DISTINCT auth_group_code, 'BankbookTransferAdminSaveUC', 1, 0, 0, 0, NOW() FROM authority_set";
            GVar.Db.ExecuteNonQuery(sql);


            // 배송담당자 칼럼 추가
            sql = "";
            // Both order header tables get the same column with a default of 0, so existing rows
            // need no values.
            sql += "ALTER TABLE `sale_ord_m`";
            sql += " ADD COLUMN `charge_code_delivery` INT NOT NULL DEFAULT '0' COMMENT '배송담당자 코드'";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "ALTER TABLE `buy_ord_m`";
            sql += " ADD COLUMN `charge_code_delivery` INT NOT NULL DEFAULT '0' COMMENT '배송담당자 코드'";
            GVar.Db.ExecuteNonQuery(sql);


            // 유형별 주문현황 권한
            sql = "";
            sql += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            sql += " VALUES";
            sql += " (1, 0, 0, 0, 0, 0, NOW(), 40, 'BuySaleOrderTypeReportUC_BUY', '유형별 주문현황 (발주)')";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            sql += " VALUES";
            sql += " (1, 0, 0, 0, 0, 0, NOW(), 40, 'BuySaleOrderTypeReportUC_SALE', '유형별 주문현황 (수주)')";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            sql += " SELECT DISTINCT auth_group_code, 'BuySaleOrderTypeReportUC_BUY', 1, 0, 0, 0, NOW() FROM authority_set";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            sql += " SELECT DISTINCT auth_group_code, 'BuySaleOrderTypeReportUC_SALE', 1, 0, 0, 0, NOW() FROM authority_set";
            GVar.Db.ExecuteNonQuery(sql);


            // 유통이력신고 권한
            sql = "";
            sql += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            sql += " VALUES";
            sql += " (1, 0, 0, 0, 0, 0, NOW(), 30, 'DistributionHistoryReportUC', '유통이력신고')";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            sql += " SELECT DISTINCT auth_group_code, 'DistributionHistoryReportUC', 1, 0, 0, 0, NOW() FROM authority_set";
            GVar.Db.ExecuteNonQuery(sql);


            // 유통이력 칼럼 추가
            sql = "";
            // Existing sale_d rows receive the defaults, including the fixed default datetime for
            // the processing time.
            sql += " ALTER TABLE `sale_d`";
            sql += " ADD COLUMN `history_no` VARCHAR(40) NOT NULL DEFAULT '' COMMENT '유통이력번호',";
            sql += " ADD COLUMN `distribution_state` TINYINT NOT NULL DEFAULT 0 COMMENT '유통이력상태',";
            sql += " ADD COLUMN `distribution_creator` INT NOT NULL DEFAULT 0 COMMENT '유통이력처리자',";
            sql += " ADD COLUMN `distribution_created` DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00' COMMENT '유통이력처리시간'";
            GVar.Db.ExecuteNonQuery(sql);

            return true;
        }

        /// <summary>
        /// Adds return-tracking columns to sale_ord_m, creates a stock-check table if missing, and
        /// registers three POS restriction items through UpdateAuthorityItem. It returns true
        /// whatever the statements return.
        /// </summary>
        private bool DbUpdate_ToolSmart()
        {
            string sql = string.Empty;

            // 회수처리 칼럼 추가
            sql = "ALTER TABLE `sale_ord_m` ADD COLUMN `tools_returned` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '툴스마트 회수여부', ADD COLUMN `tools_return_user` INT NOT NULL DEFAULT '0' COMMENT '툴스마트 회수 처리자'";
            GVar.Db.ExecuteNonQuery(sql);

            // 툴스마트 재고실사 테이블 추가
            sql = "CREATE TABLE IF NOT EXISTS stock_check_toolsmart ( ";
            sql += "`nidx`          INT          NOT NULL AUTO_INCREMENT COMMENT '자동번호',";
            sql += "`pcode`         INT          NOT NULL             COMMENT '부품코드',";
            sql += "`scode`         INT          NOT NULL DEFAULT '1' COMMENT '창고코드',";
            sql += "`data_updated`  TIMESTAMP    NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += "`data_updater`  INT          NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += "INDEX idx_stock_check_toolsmart_pcode(pcode),";
            sql += "INDEX idx_stock_check_toolsmart_scode(scode),";
            sql += "PRIMARY KEY (`nidx`),";
            // Both foreign keys need product_m.code and storehouses.code to exist, and code
            // updates there cascade into this table.
            sql += "CONSTRAINT `fk_stock_check_toolsmart__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE,";
            sql += "CONSTRAINT `fk_stock_check_toolsmart__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE";
            sql += ") COMMENT = '툴스마트 재고실사 확장' ENGINE = InnoDB;";

            GVar.Db.ExecuteNonQuery(sql);


            // 정비기능 제한 권한
            this.UpdateAuthorityItem("PosLimitFunction", "POS정비기능제한", 0, false, false, false, false, false, string.Empty);
            this.UpdateAuthorityItem("PosSumtotalInvisible", "POS합계보기제한", 0, false, false, false, false, false, string.Empty);
            this.UpdateAuthorityItem("PosCustomerSerchLimit", "POS거래처변경제한", 0, false, false, false, false, false, string.Empty);

            return true;
        }

        // 창고그룹관리: 창고그룹 테이블과 창고의 그룹코드 칼럼 추가
        private bool DbUpdate_StoreGroup()
        {
            // Runs when the warehouse-group add-on is registered. A false result from AddColumn is
            // the only failure it reports, and that stops registration before the config key is
            // written.
            string sql = string.Empty;

            // IF NOT EXISTS lets this step run again after an earlier attempt created the table.
            sql = "CREATE TABLE IF NOT EXISTS `storehouses_category` (";
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '창고그룹명',";
            sql += " `remarks` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NULL DEFAULT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY (`code`)";
            sql += ") COMMENT='창고그룹'";
            GVar.Db.ExecuteNonQuery(sql);

            if (!GVar.Db.AddColumn(true, "storehouses", "store_cate_code", "INT", false, "1", "창고그룹코드"))
            {
                return false;
            }

            // 창고 조회는 창고그룹과 INNER JOIN 하므로, 기존 창고가 속할 기본 그룹을 둔다.
            if (!GVar.Db.IsExistRow("storehouses_category", "code = 1"))
            {
                // Group 1 is inserted only when missing, so a repeated run does not collide on the
                // primary key.
                GVar.Db.ExecuteNonQuery("INSERT INTO storehouses_category (code, name, data_created) VALUES (1, '기본', NOW())");
            }
            // Warehouses holding 0 are moved into group 1 so each matches a row in
            // storehouses_category.
            GVar.Db.ExecuteNonQuery("UPDATE storehouses SET store_cate_code = 1 WHERE store_cate_code = 0");

            return true;
        }

        // SQL 문자열 리터럴용 이스케이프
        private static string EscapeSqlLiteral(string value)
        {
            // Null is returned unchanged. Otherwise backslashes and single quotes are each
            // doubled; for example O'Brien\ becomes O''Brien\\.
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        // 정보 업뎃
        int UpdateAuthorityItem(string _authItemCode, string _authName, int _category, bool _inputEnabled, bool _editEnabled, bool _deleteEnabled, bool _usePda, bool _useAndroid, string _remarks, string _expressionExistUsers = "")
        {
            // 품목코드의 존재여부확인
            if (GVar.Db.IsExistRow("authority_item", string.Format("code='{0}'", EscapeSqlLiteral(_authItemCode))))
            {
                // When an item with this code exists, its name, category, permission flags and
                // remarks are overwritten through the GVar.Db update helpers, and view_auth_able
                // is always set to 1. The code is escaped before it goes into the WHERE clause.
                System.Text.StringBuilder QueryUppend = new System.Text.StringBuilder();
                string Query = "UPDATE authority_item SET ";

                GVar.Db.UpdateAppendA(QueryUppend, "name", _authName);
                GVar.Db.UpdateAppendN(QueryUppend, "auth_cate_code", _category);
                GVar.Db.UpdateAppendN(QueryUppend, "view_auth_able", 1);
                GVar.Db.UpdateAppendN(QueryUppend, "input_auth_able", _inputEnabled ? 1 : 0);
                GVar.Db.UpdateAppendN(QueryUppend, "edit_auth_able", _editEnabled ? 1 : 0);
                GVar.Db.UpdateAppendN(QueryUppend, "del_auth_able", _deleteEnabled ? 1 : 0);
                GVar.Db.UpdateAppendN(QueryUppend, "use_pda", _usePda ? 1 : 0);
                GVar.Db.UpdateAppendN(QueryUppend, "use_android", _useAndroid ? 1 : 0);
                GVar.Db.UpdateAppendA(QueryUppend, "remarks", _remarks);

                QueryUppend.AppendFormat(" WHERE code = '{0}'", EscapeSqlLiteral(_authItemCode));

                Query += QueryUppend.ToString();

                int ret = GVar.Db.ExecuteNonQuery(Query);

                // The affected-row count is capped at 1, so this path returns 0 or 1 (or the count
                // itself if below 0), which callers can tell apart from the 2 returned after an
                // insert.
                return (ret <= 1 ? ret : 1);
            }

            // Otherwise a new item is inserted, with data_created filled by the database's NOW().
            System.Text.StringBuilder QueryAppend = new System.Text.StringBuilder();

            string sQuery = "INSERT INTO authority_item (code, name, auth_cate_code, view_auth_able, input_auth_able, edit_auth_able, del_auth_able, use_pda, use_android, remarks, data_created) VALUES (";
            GVar.Db.InsertAppendA(QueryAppend, _authItemCode);
            GVar.Db.InsertAppendA(QueryAppend, _authName);
            GVar.Db.InsertAppendN(QueryAppend, _category);
            GVar.Db.InsertAppendN(QueryAppend, 1);
            GVar.Db.InsertAppendN(QueryAppend, _inputEnabled ? 1 : 0);
            GVar.Db.InsertAppendN(QueryAppend, _editEnabled ? 1 : 0);
            GVar.Db.InsertAppendN(QueryAppend, _deleteEnabled ? 1 : 0);
            GVar.Db.InsertAppendN(QueryAppend, _usePda ? 1 : 0);
            GVar.Db.InsertAppendN(QueryAppend, _useAndroid ? 1 : 0);
            GVar.Db.InsertAppendA(QueryAppend, _remarks);
            GVar.Db.InsertAppendN(QueryAppend, "NOW()");
            QueryAppend.Append(")");
            sQuery += QueryAppend.ToString();

            if (GVar.Db.ExecuteNonQuery(sQuery) <= 0)
            {
                // -1 means the insert affected no row, and no group grants are attempted then.
                return -1;
            }

            // "ALL_USERS" grants the item to every distinct group found in authority_set, with
            // view allowed and the other permissions matching the item's flags.
            if (_expressionExistUsers == "ALL_USERS")
            {
                QueryAppend.Clear();

                QueryAppend.Append("INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)");
                QueryAppend.AppendFormat("SELECT DISTINCT auth_group_code, '{0}'", EscapeSqlLiteral(_authItemCode));
                QueryAppend.Append(", 1");
                QueryAppend.AppendFormat(", {0}", _inputEnabled ? 1 : 0);
                QueryAppend.AppendFormat(", {0}", _editEnabled ? 1 : 0);
                QueryAppend.AppendFormat(", {0}", _deleteEnabled ? 1 : 0);
                QueryAppend.Append(", NOW()");
                QueryAppend.Append(" FROM authority_set");

                GVar.Db.ExecuteNonQuery(QueryAppend.ToString());
            }
            else if (_expressionExistUsers != string.Empty)
            {
                // Any other non-empty text is placed after WHERE as given. Without DISTINCT, one
                // row is inserted for each matching authority_set row.
                QueryAppend.Clear();

                QueryAppend.Append("INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)");
                QueryAppend.AppendFormat("SELECT auth_group_code, '{0}'", EscapeSqlLiteral(_authItemCode));
                QueryAppend.Append(", 1");
                QueryAppend.AppendFormat(", {0}", _inputEnabled ? 1 : 0);
                QueryAppend.AppendFormat(", {0}", _editEnabled ? 1 : 0);
                QueryAppend.AppendFormat(", {0}", _deleteEnabled ? 1 : 0);
                QueryAppend.Append(", NOW()");
                QueryAppend.Append(" FROM authority_set");
                QueryAppend.AppendFormat(" WHERE {0}", _expressionExistUsers);

                GVar.Db.ExecuteNonQuery(QueryAppend.ToString());
            }

            // 2 marks the insert path; the result of the grant statement is not checked.
            return 2;
        }
    }

    /// <summary>
    /// 추가기능 한 항목: 설정키(KeyName)에 등록번호(RegNum)가 저장되어 있으면 등록된 기능이다.
    /// </summary>
    public class AddonItem
    {
        public string KeyName { get; set; }
        /// <summary>
        /// Compared with the stored config value, with the removal code in btnRemove_Click and with
        /// the registration number typed in btnSave_Click.
        /// </summary>
        public string RegNum { get; set; }
        /// <summary>
        /// Display name; InitControls may append a suffix for items that cannot be removed.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// When false, the item can still appear in the remove list, but btnRemove_Click refuses to
        /// remove it.
        /// </summary>
        public bool IsRemoveable { get; set; }
        /// <summary>
        /// Custom items that are not yet registered are left out of the register list.
        /// </summary>
        public bool IsCustom { get; set; }
        /// <summary>
        /// Set by the search in the register window. Nothing in AddonItem raises a change
        /// notification, so the list must be refreshed after it changes.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// 등록번호를 코드가 가진 추가기능 (Options.LoadAllOptions 가 설정키의 값과 비교하는 번호). 표시명은 설정키의 이름.
        /// </summary>
        public static List<AddonItem> GetAll()
        {
            // Keys and numbers sit side by side and are read two at a time below, so the array
            // must have an even length.
            string[] keyAndNums =
            {
                "addon_포인트관리", "931745", "addon_사용자로그기록", "214778", "addon_국세청홈텍스연동", "190424",
                "addon_총판관리옵션", "190426", "addon_정비세금계산서일괄", "960707", "addon_원장다중메일", "210112",
                "addon_묶음할인", "210504", "addon_카드매입내역조회", "210614", "addon_카드입금내역조회", "210615",
                "addon_거래처복사", "220502", "addon_반품일자변경", "230119", "addon_전표행이동", "230921",
                "addon_입금엑셀가져오기", "240110", "addon_정비자료송장출력", "240311",
            };
            List<AddonItem> items = new List<AddonItem>();
            for (int i = 0; i < keyAndNums.Length; i += 2)
            {
                // Text drops the "addon_" prefix from the key, IsRemoveable is set to true for
                // every item built here, and IsCustom keeps its default of false.
                items.Add(new AddonItem { KeyName = keyAndNums[i], RegNum = keyAndNums[i + 1], Text = keyAndNums[i].Substring("addon_".Length), IsRemoveable = true });
            }
            return items;
        }
    }
}
