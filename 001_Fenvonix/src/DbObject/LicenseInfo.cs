using System;
using System.Text;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 라이센스 정보용 객체
    /// </summary>
    class LicenseInfo
    {
        public LicenseInfo()
        {
            // Every flag that ORs in IsDemoUser is granted while this stays true, so the real demo
            // state must be set before SetLicenseOptions or SetLicenseOptions_MDB runs.
            IsDemoUser = true;                      // 라이센스 정보 못읽어 올 경우(서버 장애, 정보 에러 등..) 데모 사용자가 된다...데모 라이센스 권한으로 주의!!
            ExpirationDate = new DateTime(1900,1,1);
            PdaLicenseNum = 0;
            UserLicenseNum = 0;
            
            DbSleepTimeOut = 300;
        }

        /// <summary>
        /// 웹상의 옵션값 받은것 을 파싱 해서 셋팅 값을 설정 한다...
        /// </summary>
        /// <param name="_optionsData"></param>
        public void SetLicenseOptions(string _optionsData)
        {
            // A null string throws here. An empty or blank string only shows the error, and every
            // flag keeps its previous value.
            if (_optionsData.Trim() == string.Empty)
            {
                ZalneVia.MsgBox.ShowError("추가옵션 설정값이 공란입니다.\n고객센터(1500-0000)에 문의바랍니다.", "");
                return;
            }
            // Fixed positions: 0 barcode, 1 POS use, 2 CID, 5-6 PDA count, 7 open market, 8-9 bank
            // count, 10 security pack. A string too short for a position yields an empty string,
            // which reads as false.
            IsBarcodeLicensed       = SafeSubstring(_optionsData, 0, 1) == "1" || IsDemoUser ; // 바코드 인식 라이센스 옵션
            // This makes one web request per MAC address until one is accepted, so the call blocks
            // on the network.
            IsPosLicensed           = this.PosRegYn() || IsDemoUser;                      // POS 연동 라이센스 옵션
            IsPosUsedYn             = (SafeSubstring(_optionsData, 1, 1) == "1")|| IsDemoUser; // POS 연동 사용여부 - 라이선스에는 포함되어 있어도 POS 사용을 안할 수도 있슴.
            IsCidLicensed           = SafeSubstring(_optionsData, 2, 1) == "1";             // CID     라이센스 옵션
            IsOpenMarketLicensed    = SafeSubstring(_optionsData, 7, 1) == "1";             // 온라인 마켓   라이센스 옵션
            IsSecurityPackLicensed  = SafeSubstring(_optionsData, 10, 1) == "1";            // 보증보험
            // With a demo user, "00" becomes 1 PDA. A count that is too short arrives as an empty
            // string, so GetLicenseNum shows an error and uses 0.
            PdaLicenseNum           = GetLicenseNum("PDA라이선스", SafeSubstring(_optionsData, 5, 2), 1); // 1 : 데모(PDA 1 라이선스) / 0 : 사용 불가
            // The default of -1 turns off demo substitution, so "00" stays 0 even for a demo user.
            OnlineBankLicenseNum    = GetLicenseNum("은행연계옵션 라이선스", SafeSubstring(_optionsData, 8, 2), -1); // -1 : 제한 없음(-1) / 0 : 연동 불가
            
            // POS연동 라이선스에도 바코드 옵션을 포함
            if (IsPosLicensed && IsBarcodeLicensed == false)
            {
                // A POS license always implies the barcode license, in both setup paths.
                IsBarcodeLicensed = true;
            }
        }


        /// <summary>
        /// 로컬 설정값으로 라이센스 옵션을 설정 한다...
        /// </summary>
        public void SetLicenseOptions_MDB()
        {
            // Without server option data, the barcode license comes only from demo state or from
            // the POS rule below.
            IsBarcodeLicensed   = IsDemoUser;                       // 바코드 인식 라이센스 옵션
            IsPosLicensed       = this.PosRegYn() || IsDemoUser;    // POS 연동 라이센스 옵션
            IsPosUsedYn         = IsPosLicensed;                    // POS 연동 사용여부 - 라이선스에는 포함되어 있어도 POS 사용을 안할 수도 있슴.
            PdaLicenseNum       = this.PdaLimitNum();               // 1 : 데모(PDA 1 라이선스) / 0 : 사용 불가
            
            // POS연동 라이선스에도 바코드 옵션을 포함
            if (IsPosLicensed && IsBarcodeLicensed == false)
            {
                IsBarcodeLicensed = true;
            }
        }
        /// <summary>
        /// POS 연동 여부
        /// </summary>
        /// <returns></returns>
        public bool PosRegYn()
        {
            bool bReturn = false;
            if (GVar.MyPC.MacAddressList.Split(',').Length > 0)
            {
                string[] states = GVar.MyPC.MacAddressList.Split(',');
                // Only the last address may clear the cached UsePosMac flag or show the expiry
                // message, so a failure on an earlier address does not reset it before the rest
                // are tried.
                int iMacCount = states.Length - 1; // 마지막 맥어드레스 인덱스

                for (int i = 0; i < states.Length; i++)
                {
                    if (i == iMacCount)
                    {
                        bReturn = PosRegYn_Det(states[i], true); //마지막 맥조회이므로 bLastYn true
                    }
                    else
                    {
                        bReturn = PosRegYn_Det(states[i], false);
                    }

                    // Stops at the first accepted address, so the later addresses are never
                    // checked.
                    if (bReturn)
                    {
                        break;
                    }
                }
            }
            else // 기존로직 재수행
            {
                bReturn = PosRegYn_Det(GVar.MyPC.MacAddress, true); //마지막맥조회이므로 bLastYn true
            }
            return bReturn;
        }
        
        private bool PosRegYn_Det(string _sMacAddress, bool bLastYn)
        {
            bool bReturn = false;
            string hResult = string.Empty;
            string hUrl = "http://" + GVar.MWAS_RALNETIA_URL + "/android_login/activation/check_act.php";
            // The registration key is the MAC followed directly by the drive serial, so the same
            // MAC on another disk is a different key.
            string hUserMacDrive = _sMacAddress + ZalneVia.MyPC.GetDriveSerialNumber("");
            string hParm = string.Format("&parm_user_mac={0}&parm_app_code={1}", hUserMacDrive, "047");
            string strRetVal = string.Empty;
            hResult = Fenvonix.Modules.NetUtil.GetWebPostResult(hUrl, hParm, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, false);

            var isUsePos = Fenvonix.Properties.Settings.Default.UsePosMac;

            // An empty reply falls back to the cached UsePosMac value; "1" keeps POS enabled.
            if (hResult == "")
            {
                if (isUsePos == "1") //과거에 인증 했을시 - 웹오류 등으로 잠시 
                {
                    bReturn = true;
                }
                else
                {
                    bReturn = false;
                    return bReturn;
                }
            }
            else
            {

                // The reply is made to start with ";" before "ret" is read. This relies on the
                // reply being non-empty, which was checked above.
                if (hResult.Substring(0, 1) != ";") //첫문자가 ";"인지 체크해서 아니면 붙여주기
                {
                    hResult = ";" + hResult;
                }

                strRetVal = Fenvonix.Modules.NetUtil.WebResultParseData(hResult, "ret");
                if (strRetVal != null)
                {
                    switch (strRetVal)
                    {
                        // A DB error returns false even when the cached flag is "1", unlike an
                        // unknown code or a missing "ret".
                        case "-1":  // DB 연결 오류
                            break;
                        case "0":   //등록되지 않은 PC
                            if (bLastYn)
                            {
                                Fenvonix.Properties.Settings.Default.UsePosMac = "0";
                                Fenvonix.Properties.Settings.Default.Save();
                            }
                            break;
                        case "1":   //해당 업체 아님
                            if (bLastYn)
                            {
                                Fenvonix.Properties.Settings.Default.UsePosMac = "0";
                                Fenvonix.Properties.Settings.Default.Save();
                            }
                            break;
                        case "2":   // 인증 COM_CODE = 047
                            bReturn = true;
                            break;
                        case "3":   //사용 기간 만료
                            if (bLastYn)
                            {
                                System.Windows.MessageBox.Show("POS정품 사용기한이 만료되었습니다.\n\n계속 사용을 원하시면 재등록 해 주시기 바랍니다.\n\n등록문의: 1500-0000감사합니다.", "확인");
                                Fenvonix.Properties.Settings.Default.UsePosMac = "0";
                                Fenvonix.Properties.Settings.Default.Save();
                            }
                            break;
                        default:    // 기타
                            if (isUsePos == "1") //과거에 인증 했을시 - 웹오류 등으로 잠시 
                            {
                                bReturn = true;
                            }
                            break;
                    }
                }
                else
                {
                    if (isUsePos == "1") //과거에 인증 했을시 - 웹오류 등으로 잠시 
                    {
                        bReturn = true;
                    }
                }

            }
            return bReturn;
        }

        #region MAC정보 등록 체크

        /// <summary>
        /// MACAddress 리스트중 하나라도 등록되어 있는지 체크하여 OR결과를 리턴함.
        /// </summary>
        /// <param name="app_code">016 : FrameMan </param>
        /// <param name="_title"></param>
        /// <param name="_prevRegisted"></param>
        /// <returns></returns>
        public bool IsMacOptionReg(string app_code, string _title, bool _prevRegisted)
        {
            bool bRet = false;
            bRet = IsMacOptionReg_Det(app_code, _title, _prevRegisted, GVar.MyPC.MacAddress);
            if (bRet == false)
            {
                string[] macAddArr = GVar.MyPC.MacAddressList.Split(',');
                for (int i = 0; i < macAddArr.Length; i++)
                {
                    if (macAddArr[i] != GVar.MyPC.MacAddress)
                    {
                        bRet = IsMacOptionReg_Det(app_code, _title, _prevRegisted, macAddArr[i]);
                        if (bRet)
                        {
                            break;
                        }
                    }
                }
            }

            return bRet;
        }

        private bool IsMacOptionReg_Det(string app_code, string _title, bool _prevRegisted, string _macAddr)
        {
            string hUrl = "http://" + GVar.MWAS_RALNETIA_URL + "/android_login/activation/check_act.php";
            string hUserMacDrive = _macAddr + ZalneVia.MyPC.GetDriveSerialNumber("");
            string hParm = string.Format("&parm_user_mac={0}&parm_app_code={1}", hUserMacDrive, app_code);
            string hResult = Fenvonix.Modules.NetUtil.GetWebPostResult(hUrl, hParm, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, true);

            if (hResult == "")
                return _prevRegisted;

            if (hResult.Substring(0, 1) != ";")         //첫문자가 ";"인지 체크해서 아니면 붙여주기
                hResult = ";" + hResult;

            string strRetVal = Fenvonix.Modules.NetUtil.WebResultParseData(hResult, "ret");
            if (strRetVal != null)
            {

                switch (strRetVal)
                {
                    case "0":   //등록되지 않은 PC
                        return false;
                    case "1":   //해당 업체 아님
                        return false;
                    case "-1":  // DB 연결 오류
                        return false;
                    case "2":   //인증
                        return true;
                    case "3":   //사용 기간 만료
                        System.Windows.MessageBox.Show(_title + "정품 사용기한이 만료되었습니다.\n\n계속 사용을 원하시면 재등록 해 주시기 바랍니다.\n\n등록문의: 1500-0000감사합니다.", "확인");
                        return false;
                }
            }
            return _prevRegisted;

        }


        /// <summary>
        /// Returns -2 when "ret" is not an integer, -1 when no address is registered, and 0 or more
        /// when registered. The primary MAC is tried first, then the other addresses in the list
        /// except the primary.
        /// </summary>
        public int GetMacRegistration(string app_code, out DateTime _endDate)
        {
            int ret = GetRegistration_Det(app_code, GVar.MyPC.MacAddress, out _endDate);

            // A -2 on the primary MAC stops the search at once.
            if (ret == -2)
                return ret; //맥주소가 없는 에러인 경우 다른 맥을 찾을 필요없이 바로 리턴 해 준다.
            if (ret == -1)
            {
                //등록되지 않았다는거니깐 다른맥주소 가지 등록여부 조회해본다.
                string[] macAddArr = GVar.MyPC.MacAddressList.Split(',');
                for (int i = 0; i < macAddArr.Length; i++)
                {
                    if (macAddArr[i] != GVar.MyPC.MacAddress)
                    {
                        ret = GetRegistration_Det(app_code, macAddArr[i], out _endDate);
                        // A -2 from a later address keeps the loop going. The final value is
                        // whatever the last address returned, e.g. primary -1 then B -2 gives -2.
                        if (ret >= 0)
                        {
                            //등록정보 있는 맥조회하면 루프를 빠져 나가야 함
                            break;
                        }
                    };
                }
            }


            // The registration helper starts only when the final result is exactly -1. A -2 never
            // launches it.
            if (ret == -1)
            {//2017-11-17 해당 pc가 미등록(해당 app_code로 등록된것없음) - appAssist호출하여 바로 등록할 수 있도록...
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe"))
                {
                    // e.g. app_code "047" gives "/inst;p=047;e=" followed by the running exe's
                    // file name.
                    string parm = string.Format("/inst;p={0};e={1}", app_code, System.IO.Path.GetFileName( System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe", parm);
                }
            }

            return ret;

        }
        private int GetRegistration_Det(string app_code, string _macAddr, out DateTime _endDate)
        {
            _endDate = DateTime.MinValue;
            string hUrl = "http://" + GVar.MWAS_RALNETIA_URL + "/android_login/activation/check_act.php";
            int retVal;
            string hUserMacDrive = _macAddr + ZalneVia.MyPC.GetDriveSerialNumber("");
            string hParm = string.Format("&parm_user_mac={0}&parm_app_code={1}", hUserMacDrive, app_code);
            string retData = Fenvonix.Modules.NetUtil.GetWebPostResult(hUrl, hParm, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, true);

            if (retData.Substring(0, 1) != ";")         //첫문자가 ";"인지 체크해서 아니면 붙여주기
                retData = ";" + retData;

            if (int.TryParse(Fenvonix.Modules.NetUtil.WebResultParseData(retData, "ret"), out retVal))
            {
                // edate is read only when registered. An unreadable date leaves DateTime.MinValue,
                // which is also the value when not registered.
                if (retVal >= 0)            //등록된 상태
                {
                    if (DateTime.TryParse(Fenvonix.Modules.NetUtil.WebResultParseData(retData, "edate"), out _endDate) == false)
                    {
                        _endDate = DateTime.MinValue;
                    }
                }

            }
            else
            {
                retVal = -2; //맥주소 없는 에러로 표시함.
            }

            return retVal;
        }
        #endregion

        private int PdaLimitNum()
        {
            // "pdaregnum" must hold an integer, or int.Parse throws.
            int hPdaRegNum = int.Parse(GVar.ConfigDB.GetValue("pdaregnum", "0"));;
            string regCode = GVar.ConfigDB.GetValue("pdaregnumsn", "0");
            string hendDay = GVar.ConfigDB.GetValue("pdareg기한", "");
            DateTime hToDay;
            decimal mNum;

            hToDay = DateTime.Today;

            if (hPdaRegNum > 0)
            {
                // e.g. 1 PDA gives 3172900 + 100 = 3173000, and 2 PDAs give 3172900 + 2000 =
                // 3174900. The stored "pdaregnumsn" must match exactly.
                mNum = 3172900 + (decimal)(Math.Pow(10, hPdaRegNum + 1) * hPdaRegNum);

                // A mismatch sets the count to 0, but the deadline check below still runs and may
                // still show its messages.
                if (regCode != mNum.ToString())
                {
                    System.Windows.MessageBox.Show("PDA연동 사용수와 인증번호가 일치하지 않아 PDA연동기능이 중단됩니다.", "확인");
                    GVar.ConfigDB.SetValue("pdaregnum", "0");
                    hPdaRegNum = 0;
                }

                if (hendDay != "")
                {
                    // Both dates are at midnight, so on the deadline day itself iDays is 0: still
                    // valid, with a warning. An unparsable date throws.
                    TimeSpan ts = Convert.ToDateTime(hendDay) - hToDay;
                    double iDays = ts.TotalDays;
                    if (iDays < 0)
                    {
                        // The stored count and deadline are cleared only when the user answers
                        // Yes. With No, 0 is returned now and the prompt shows again on the next
                        // call.
                        if (ZalneVia.MsgBox.ShowYesNo("PDA연동 테스트 기한이 지났습니다.\n\n다음부터 이메시지를 보이지 않을까요?", "PDA 사용기한", false) == System.Windows.MessageBoxResult.Yes)
                        {
                            GVar.ConfigDB.SetValue("pdaregnum", "0");
                            GVar.ConfigDB.SetValue("pdareg기한", "");
                        }

                        hPdaRegNum = 0;
                    }
                    else if (iDays < 5)
                    {
                        System.Windows.MessageBox.Show("PDA연동 테스트 기한이 얼마남지 않았습니다.\n\n사용기한: " + hendDay, "확인");
                    }
                }
            }

            return hPdaRegNum;
        }


        private string SafeSubstring(string _text, int _startIndex, int _length)
        {
            // Returns an empty string instead of a partial piece when the range runs past the end.
            // e.g. length 6 with start 5 and length 2 gives "". A null text throws.
            if (_text.Length < (_startIndex + _length))
            {
                return string.Empty;
            }

            return _text.Substring(_startIndex, _length);
        }

        /// <summary>
        /// 라이센스 사용 수량 리턴...
        /// </summary>
        /// <param name="_title">라이센스 명</param>
        /// <param name="_data">읽어온 라이센스 값(숫자)</param>
        /// <param name="_demoUserDefault">가져온 값이 0인경우 사용자 전환...-1 이면 default가 0</param>
        /// <returns></returns>
        private int GetLicenseNum(string _title, string _data, int _demoUserDefault = -1)
        {
            int retVal;
            if (int.TryParse(_data, out retVal) == false)
            {
                ZalneVia.MsgBox.ShowError($"{_title}(옵션번호: {_data}) 형식이 잘못되었습니다.\n고객센터(1500-0000)에 문의바랍니다.", "");
                // A parse failure counts as 0, so the demo substitution below still applies to it.
                retVal = 0;
            }

            // 사용권한 값이 없을 경우 데모 사용자로 세팅함 -1 : 제한 없음(-1) / 0 : 연동 불가
            if (retVal == 0 && _demoUserDefault != -1  && IsDemoUser == true)
            {
                retVal = _demoUserDefault;
            }

            return retVal;
        }



        public bool IsDemoUser { get; set; }
        public string RegisterID { get; set; }
        public string RegisterName { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int PdaLicenseNum { get; set; }
        public int UserLicenseNum { get; set; }
        public int MaxDbSize { get; set; }
        public int CurDbSize { get; set; }
        public bool IsBarcodeLicensed { get; set; }     // 바코드 인식 라이센스 여부
        public bool IsPosLicensed { get; set; }         // POS 연동 라이센스 여부
        public bool IsCidLicensed { get; set; }         // CID
        public bool IsOpenMarketLicensed { get; set; }  // 오픈마켓 라이센스 여부
        public int OnlineBankLicenseNum { get; set; }   // 온라인 가상계좌 연동 사용자 수
        public bool IsSecurityPackLicensed { get; set; }  // 보증보험 App 실행
        public string RegisterDbIp { get; set; }
        public string RegisterDbName { get; set; }
        public int MaxImageSize { get; set; }      
        public string ImageFtpServerIP { get; set; }
        public string ImageFtpUserID { get; set; }
        public string ImageFtpPassword { get; set; }
        public string ImageFtpPort { get; set; }
        public string ImageFtpRemot { get; set; }

        public bool IsUsbKeyLogin { get; set; }
        /// <summary>
        /// 로그인시 사용되는 패스워드
        /// </summary>
        public string sLoginPass { get; set; }
        
        public string RegisterID_Image { get; set; }

        /// <summary>
        /// DB 슬립(초) session 변수값
        /// </summary>
        public int DbSleepTimeOut { get; set; }

        /// <summary>
        /// POS 연동 라이선스를 구입하고 정품등록하면 저장되는 라이선스 번호에 POS연동 사용여부가 포함됨.
        /// 라이선스에는 포함되어 있어도 POS 사용을 안할 수도 있슴. - 설치 점검팀의 요청 사항
        /// </summary>
        public bool IsPosUsedYn { get; set; }

        /// <summary>
        /// 2018-01 입출고-CMS등록 사용여부 - 자동체크 사용여부 추가.
        /// </summary>
        public bool IsCmsAutoYn { get; set; }

        /// <summary>
        /// 대리점 구분 여부
        /// </summary>
        public bool bHillsAgencyYn { get; set; }
    }
}
