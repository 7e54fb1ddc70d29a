/*
 * Gathers the program's shared static helpers around the global GVar state. Login loading and the
 * IP, MAC and time checks read GVar.Db and GVar.ConfigDB and fill GVar.LoginUser and GVar.Auth.
 * Window load and close handlers restore and save size and position through an IConfigManager, so
 * what WindowClosingCommon stores under WindowWidth, WindowHeight, WindowLeft and WindowTop is
 * read back by WindowLoadedCommon with the same config. The rest covers tolerant text, number and
 * date conversions, Excel export of MjDataGrid data, cached code-dictionary tables and small
 * formatting helpers. LoadLoginUserInfo has to succeed before helpers that read GVar.LoginUser,
 * such as GetUserGridConfig, are used.
 */
using DevExpress.XtraPrinting;
using Microsoft.Win32;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Mime;
using System.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Documents;
using System.Windows.Input;
using Fenvonix;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;
using Fenvonix.UserControls;

namespace Fenvonix
{
    /// <summary>
    /// 공통 함수를 정의한 Class 입니다.
    /// </summary>
    internal static class GMod
    {
        #region 로그인, 윈도우

        // 로그인 정보 로드
        public static bool LoadLoginUserInfo(int _userCode)
        {
            // Builds the session for _userCode in a fixed order: the per-user AppConfig and
            // EmailOptionWindow configs first, then the employee row, authority and storehouse,
            // and GVar.Auth.LoadAllAuthority last. Returns false when no employee row matches or
            // when the office has no storehouse to fall back on.
            GVar.ConfigPC = new UserConfig(GVar.Db, _userCode, "AppConfig");
            GVar.ConfigEmail = new UserConfig(GVar.Db, _userCode, "EmailOptionWindow");

            string sql;
            DataTable dt;

            // A user with no saved slip registration method gets the database-wide default, and
            // any value outside 0..1 becomes 0, so a configured 5 is stored as "0". int.Parse
            // throws if the database value is not an integer.
            if (GVar.ConfigPC.GetValue("정비전표등록방식", "") == "")
            {
                int insertMethodDefaultValue = int.Parse(GVar.ConfigDB.GetValue("기본정비방식", "0"));

                if (insertMethodDefaultValue < 0 || insertMethodDefaultValue > 1)
                    insertMethodDefaultValue = 0;

                GVar.ConfigPC.SetValue("정비전표등록방식", insertMethodDefaultValue.ToString());
            }

            StringBuilder sb = new StringBuilder();
            sb.Append( "SELECT e.name, e.login_id, e.ocode, e.scode, e.auth_group_code" );
            sb.Append( ", o.comp_name, s.name AS sname" );
            sb.Append( " FROM employees e" );
            sb.Append( " INNER JOIN offices o ON e.ocode = o.code" );
            sb.Append( " LEFT JOIN storehouses s ON e.scode = s.code" );
            // The user code is an int, so it is formatted straight into the WHERE clause. The
            // INNER JOIN drops employees whose office row is missing, while the LEFT JOIN keeps
            // employees with no storehouse, whose scode and sname then come back as DBNull.
            sb.AppendFormat( " WHERE e.code = {0}", _userCode );

            sql = sb.ToString();
            dt = GVar.Db.GetDataTable(sql);

            if (dt == null || dt.Rows.Count == 0)
                return false;

            GVar.LoginUser = new LoginUserInfo();
            GVar.LoginUser.UserCode = _userCode;
            GVar.LoginUser.UserName = dt.Rows[0]["name"].ToString();
            GVar.LoginUser.UserID = dt.Rows[0]["login_id"].ToString();
            GVar.LoginUser.OfficeCode = (int)dt.Rows[0]["ocode"];
            GVar.LoginUser.OfficeName = dt.Rows[0]["comp_name"].ToString();

            int storeHouseCode;
            string storeHouseName;

            // A DBNull storehouse is marked with -1 here and resolved after the row has been read,
            // from the office's first storehouse.
            if (DBNull.Value == dt.Rows[0]["scode"])
            {
                storeHouseCode = -1;
                storeHouseName = string.Empty;
            }
            else
            {
                storeHouseCode = (int)dt.Rows[0]["scode"];
                storeHouseName = dt.Rows[0]["sname"].ToString();
            }

            // The authority group decides the admin flags copied onto LoginUser; the weblink and
            // price-info limits are set to false in this method regardless of the group.
            GVar.Auth = new Authority(GVar.Db, (int)dt.Rows[0]["auth_group_code"]);

            GVar.LoginUser.IsAdmin = GVar.Auth.IsAdmin;
            GVar.LoginUser.IsOfficeAdmin = GVar.Auth.IsOfficeAdmin;
            GVar.LoginUser.IsAdminOrOfficeAdmin = GVar.Auth.IsAdminOrOfficeAdmin;
            GVar.LoginUser.IsWeblinkLimitYn = false;
            GVar.LoginUser.IsPriceInfoLimit = false;

            dt.Dispose();

            if (storeHouseCode == -1)
            {
                // Falls back to the first storehouse of the user's office, with its name coming
                // back through the out parameter; -1 again means the office has none, and login is
                // refused with a message.
                storeHouseCode = StoreHousesTable.GetFirstData(GVar.Db,
                    GVar.LoginUser.OfficeCode, out storeHouseName, false);

                if (storeHouseCode == -1)
                {
                    MessageBox.Show("해당 사업장에 등록된 창고가 한건도 없습니다. " +
                        "창고 등록 후 로그인이 가능합니다.");
                    return false;
                }
            }

            GVar.LoginUser.StoreHouseCode = storeHouseCode;
            GVar.LoginUser.StoreHouseName = storeHouseName;

            // Runs only on the successful path, after every LoginUser field has been set.
            GVar.Auth.LoadAllAuthority();
            return true;
        }

        /// <summary>
        /// ITEM has the same value as ConfigType.Integrated, which is also the default of
        /// GetUserConfig's _configType.
        /// </summary>
        public static class UserCfgType { public const int ITEM = (int)ConfigType.Integrated; }
        public static IConfigManager GetUserConfig(string _formName, int _configType = (int)ConfigType.Integrated)
        {
            // Dat configs are XML files named after the form under DBS\FormIni in the application
            // directory, created if missing, so they belong to the PC. Integrated configs are
            // database rows keyed by user code and form name, using user code 0 before anyone has
            // logged in. Any other type yields null.
            switch (_configType)
            {
                case (int)ConfigType.Dat:
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"DBS\FormIni";
                    FileDir.CreateDirectoryIfNotExist(path);
                    return new XmlConfig(path + @"\" + _formName + ".dat");

                case (int)ConfigType.Integrated:
                    int iUserCode = GVar.LoginUser == null ? 0 : GVar.LoginUser.UserCode;
                    return new UserConfig(GVar.Db, iUserCode, _formName);

                default:
                    return null;
            }
        }

        public static IConfigManager GetUserGridConfig(string _formName)
        {
            // Unlike GetUserConfig, this reads GVar.LoginUser.UserCode without a null check, so it
            // may only be called after a successful LoadLoginUserInfo.
            return new UserGridConfig(GVar.Db, GVar.LoginUser.UserCode, _formName);
        }

        public static bool IsModal(this System.Windows.Window window)
        {
            // WPF keeps the ShowDialog state in the non-public instance field _showingAsDialog,
            // which is read here by reflection; if the field cannot be found, the window counts as
            // not modal.
            FieldInfo fi = typeof(System.Windows.Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            return fi != null && (bool)fi.GetValue(window);
        }

        // 윈도우 Loaded 이벤트 핸들러
        public static bool WindowLoadedCommon(System.Windows.Window _wnd,
            IConfigManager _cfgFile = null)
        {
            // When the session was opened with a USB key, the key is checked again on each call
            // and the application is shut down if the check fails; 20 is passed to CheckUsbLockYn
            // as it stands. The method returns true on every path.
            if (GVar.License.IsUsbKeyLogin)
            {
                if (!ModDBKey.CheckUsbLockYn(20))
                {
                    MessageBox.Show("USB KEY 인증으로 로그인한 경우에는 USB KEY 장치가 항상 연결되어 있어야 합니다." +
                                     "\n\nUSB KEY 장치를 연결 한 후 다시 로그인 하시길 바랍니다.", "확인");
                    Application.Current.Shutdown();
                }
            }

            GVar.Db.MsgLogWrite(string.Format("#[LOAD] {0}({1})", _wnd.GetType().Name, _wnd.Title));

            // Windows whose type name contains FindWindow go to the message log above but not to
            // the user log table.
            if (!_wnd.GetType().Name.Contains("FindWindow"))
            {
                WriteUserLog(_wnd.Title);
            }
            
            // 윈도우 창 크기를 고정된 값으로 설정할 수 있는가?
            if (_wnd.ResizeMode == ResizeMode.CanResize || _wnd.ResizeMode == ResizeMode.CanResizeWithGrip)
            {
                // A minimum of 800x300 is set only on resizable windows that have no minimum
                // height yet and are already larger than that, so smaller windows are not forced
                // to grow.
                if (_wnd.MinHeight == 0 && _wnd.Width > 800 && _wnd.Height > 300)
                {
                    _wnd.MinWidth = 800;
                    _wnd.MinHeight = 300;
                }
            }

            // Size is restored before location: LoadWindowSize may recenter windows that are not
            // manually placed, and LoadWindowLocation then applies saved coordinates only to
            // manually placed ones.
            if (_cfgFile != null)
            {
                LoadWindowSize(_wnd, _cfgFile);
            }

            if (_cfgFile != null)
            {
                LoadWindowLocation(_wnd, _cfgFile);
            }

            return true;
        }

        // 화면의 크기가 변경되었는가?
        private static void LoadWindowSize(System.Windows.Window _win, IConfigManager _config)
        {
            // Fixed-size windows keep their designed size; only CanResize and CanResizeWithGrip
            // windows read WindowWidth and WindowHeight.
            if (_win.ResizeMode != ResizeMode.CanResizeWithGrip
                && _win.ResizeMode != ResizeMode.CanResize)
                return;

            // 좌표를 구한다.
            double dMyWidth = _win.Width;
            double dMyHeight = _win.Height;
            double dNewWidth = 0;
            double dNewHeight = 0;
            double dPrimaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            double dPrimaryScreenHeight = SystemParameters.PrimaryScreenHeight;

            // The current size is the default, so a form with no saved values keeps its size. A
            // saved width or height larger than the whole virtual screen spanning all monitors
            // falls back to 1024 or 700, the same limits SaveWindowSize applies when storing.
            dNewWidth = Convert.ToDouble(_config.GetValue("WindowWidth", dMyWidth.ToString()));
            dNewHeight = Convert.ToDouble(_config.GetValue("WindowHeight", dMyHeight.ToString()));

            if (System.Windows.Forms.SystemInformation.VirtualScreen.Width < dNewWidth)
            {
                dNewWidth = 1024;
            }

            if (System.Windows.Forms.SystemInformation.VirtualScreen.Height < dNewHeight)
            {
                dNewHeight = 700;
            }

            // 저장된 창의 크기와 현재의 창의 크기가 서로 다를 경우에만 프로그램을 수행한다.
            if (dMyWidth == dNewWidth && dMyHeight == dNewHeight)
                return;

            // Nothing moves if the saved size equals the current one. For Manual windows only the
            // size changes here, because their position comes from LoadWindowLocation afterwards.
            _win.Width = dNewWidth;
            _win.Height = dNewHeight;

            if (_win.WindowStartupLocation == WindowStartupLocation.Manual)
                return;

            // A modal dialog is shifted by half the size change so its center stays where it was:
            // growing from 800 to 1000 wide moves Left by 100 to the left.
            if (IsModal(_win))
            {
                _win.Left -= (dNewWidth - dMyWidth) / 2;
                _win.Top -= (dNewHeight - dMyHeight) / 2;
            }
            else
            {
                // Other windows are centered on the primary screen, unless the owner, or the main
                // window when there is no owner, sits right of the primary screen; then the window
                // is centered in a primary-width span starting at that screen's right edge. With a
                // 1920-wide primary screen and a new width of 1000, Left becomes 1920 + 460 =
                // 2380. Top always uses the primary screen's height.
                Window owner = _win.Owner != null ? _win.Owner : Application.Current.MainWindow;

                if (null != owner && owner.Left > dPrimaryScreenWidth)
                {
                    _win.Left = dPrimaryScreenWidth + (dPrimaryScreenWidth - dNewWidth) / 2;
                    _win.Top = (dPrimaryScreenHeight - dNewHeight) / 2;
                }
                else
                {
                    _win.Left = (dPrimaryScreenWidth - dNewWidth) / 2;
                    _win.Top = (dPrimaryScreenHeight - dNewHeight) / 2;
                }
            }
        }

        // 창 이동위치를 원래대로 맞춘다.
        private static void LoadWindowLocation(System.Windows.Window _win, IConfigManager _config)
        {
            // Only windows with a Manual startup location get saved coordinates back; others are
            // placed by WPF or recentered by LoadWindowSize.
            if (_win.WindowStartupLocation != WindowStartupLocation.Manual)
                return;

            double dMyLeft = _win.Left;
            double dMyTop = _win.Top;
            double dNewLeft = 0;
            double dNewTop = 0;

            dNewLeft = Convert.ToDouble(_config.GetValue("WindowLeft", dMyLeft.ToString()));
            dNewTop = Convert.ToDouble(_config.GetValue("WindowTop", dMyTop.ToString()));

            if (dMyLeft == dNewLeft && dMyTop == dNewTop)
                return;

            _win.Left = dNewLeft;
            _win.Top = dNewTop;
        }

        // 윈도우 Closing 이벤트 핸들러
        public static void WindowClosingCommon(System.Windows.Window _wnd,
            IConfigManager _cfgFile = null)
        {
            // Logs the close and, when a config is given, saves size and position for the next
            // WindowLoadedCommon call that uses the same config.
            GVar.Db.MsgLogWrite(string.Format("#[CLOSE] {0}({1})", _wnd.GetType().Name, _wnd.Title));

            if (_cfgFile != null)
            {
                SaveWindowSize(_wnd, _cfgFile);
                SaveWindowLocation(_wnd, _cfgFile);
            }
        }

        // 크기를 변경할 수 있는 창이면 크기를 저장해준다.
        private static void SaveWindowSize(System.Windows.Window _win, IConfigManager _config)
        {
            // A width or height beyond the virtual screen is stored as 1024 or 700 instead of the
            // actual value, so a window stretched across monitors reopens at that size.
            if (_win.ResizeMode != ResizeMode.CanResizeWithGrip
                && _win.ResizeMode != ResizeMode.CanResize)
                return;

            if (System.Windows.Forms.SystemInformation.VirtualScreen.Width < _win.Width)
            {
                _config.SetValue("WindowWidth", "1024");
            }
            else
            {
                _config.SetValue("WindowWidth", _win.Width.ToString());
            }

            if (System.Windows.Forms.SystemInformation.VirtualScreen.Height < _win.Height)
            {
                _config.SetValue("WindowHeight", "700");
            }
            else
            {
                _config.SetValue("WindowHeight", _win.Height.ToString());
            }
        }

        // 창의 위치가 고정되어 있지 않으면 좌표를 저장해준다.
        private static void SaveWindowLocation(System.Windows.Window _win, IConfigManager _config)
        {
            if (_win.WindowStartupLocation != WindowStartupLocation.Manual)
                return;

            _config.SetValue("WindowLeft", _win.Left.ToString());
            _config.SetValue("WindowTop", _win.Top.ToString());
        }

        #endregion // 로그인, 윈도우

        #region 문자열

        // DB에 저장할 문자열을 필터링한다.
        internal static string CnvSQLData(string _sData, bool _bComputeYn = false)
        {
            // Prepares text for a quoted SQL literal: each single quote is doubled and, unless
            // _bComputeYn is true, each backslash is doubled too, so O'Neil\x becomes O''Neil\\x.
            // Text holding a NUL character past its first position is also cut short. A null
            // argument throws.
            string sReturnData = _sData;

            if (sReturnData.IndexOf('\0') > 0)
            {
                sReturnData = sReturnData.Substring(0, sReturnData.IndexOf('\0') - 1);
            }
            // 홑따옴표(') 필터링
            sReturnData = sReturnData.Replace("'", "''");

            // 백슬래쉬()필터링
            if (!_bComputeYn)
            {
                sReturnData = sReturnData.Replace(@"\", @"\\");
            }
            return sReturnData;
        }

        // 특수문자처리
        public static string SpecialCharChange(string _value, string cha = "")
        {
            // Replaces each of the nine characters Windows forbids in file names with cha, which
            // removes them by default: a/b:c becomes abc, or a_b_c when cha is "_". Empty text is
            // returned as it is.
            if (_value != "")
            {
                // "\" 문자 제거
                _value = _value.Replace(@"\", cha);

                // "/" 문자 제거
                _value = _value.Replace("/", cha);

                // ":" 문자 제거
                _value = _value.Replace(":", cha);

                // "?" 문자 제거
                _value = _value.Replace("?", cha);

                // "<" 문자 제거
                _value = _value.Replace("<", cha);

                // ">" 문자 제거
                _value = _value.Replace(">", cha);

                // "|" 문자 제거
                _value = _value.Replace("|", cha);

                // """ 문자 제거
                _value = _value.Replace("\"", cha);

                // "*" 문자 제거
                _value = _value.Replace("*", cha);

            }

            return _value;
        }

        #endregion // 문자열

        #region 숫자

        // 문자열 -> Double
        public static double ConvertToDouble(string _value)
        {
            // Null, empty or unparsable text gives 0 instead of an exception; parsing uses the
            // current culture.
            double value = 0;

            if (_value == null || _value == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = double.Parse(_value);
                }
                catch
                {
                    value = 0;
                }
            }

            return value;
        }

        // 오브젝트 -> Double
        public static double ConvertToDouble(object _value)
        {
            // Same rules applied to the object's ToString; DBNull prints as empty text and so also
            // gives 0.
            double value = 0;

            if (_value == null || _value.ToString() == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = double.Parse(_value.ToString());
                }
                catch
                {
                    value = 0;
                }
            }

            return value;
        }

        // DB -> Double
        public static double ConvertDbToDouble(this object _value)
        {
            // Null and DBNull give 0; any other value is unboxed, so it must be a boxed double
            // exactly, and a boxed decimal or int throws InvalidCastException.
            return (_value == null || _value == DBNull.Value) ? default(double) : (double)_value;
        }

        // 문자열 -> int
        public static int ConvertToInt(string _value)
        {
            // A failed parse gives 0 except for the exact text True, which gives 1; so 3.5, abc
            // and False all give 0.
            int value = 0;

            if (_value == null || _value == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = int.Parse(_value);
                }
                catch
                {
                    if (_value == "True")
                        value = 1;
                    else if (_value == "False")
                        value = 0;
                    else
                        value = 0;
                }
            }

            return value;
        }

        // 오브젝트 -> int
        public static int ConvertToInt(object _value)
        {
            // Object version of the string overload; a boolean true read from a DataRow prints as
            // True and so becomes 1.
            int value = 0;

            if (_value == null || _value.ToString() == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = int.Parse(_value.ToString());
                }
                catch
                {
                    if (_value.ToString() == "True")
                        value = 1;
                    else if (_value.ToString() == "False")
                        value = 0;
                    else
                        value = 0;
                }
            }

            return value;
        }

        /// <summary>
        /// long 으로 형변환
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        public static long ConvertToLong(object _value)
        {
            // Same rules as ConvertToInt with long range: failures give 0 and the exact text True
            // gives 1.
            long value = 0;

            if (_value == null || _value.ToString() == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = long.Parse(_value.ToString());
                }
                catch
                {
                    if (_value.ToString() == "True")
                        value = 1;
                    else if (_value.ToString() == "False")
                        value = 0;
                    else
                        value = 0;
                }
            }

            return value;
        }

        /// <summary>
        /// long 으로 형변환
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        public static long ConvertToLong(string _value)
        {
            // String twin of the object overload above, giving the same results for the same text.
            long value = 0;

            if (_value == null || _value.ToString() == string.Empty)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = long.Parse(_value.ToString());
                }
                catch
                {
                    if (_value == "True")
                        value = 1;
                    else if (_value == "False")
                        value = 0;
                    else
                        value = 0;
                }
            }

            return value;
        }

        // 문자열 -> decimal
        public static decimal ConvertToDecimal(string _value)
        {
            // Uses TryParse in the current culture; null, empty or unparsable text gives 0.
            decimal value = 0;

            if (_value == null || _value == string.Empty)
            {
                value = 0;
            }
            else if (!decimal.TryParse(_value, out value))
            {
                value = 0;
            }

            return value;
        }

        // 몫 또는 나머지를 리턴해준다. returnType [0:몫,1:나머지]
        public static double DivisionOrMod(double qty, int packqty, int returnType,
            int bowlpackqty = 0)
        {
            // returnType picks the result: 0 is whole packs, 1 is what remains after whole packs,
            // 2 is how many bowlpackqty units fit in that remainder, or in all of qty when packqty
            // is 0. With qty 30, packqty 12 and bowlpackqty 4: 0 gives 2, 1 gives 6, and 2 gives 6
            // / 4 truncated to 1. Results are truncated toward zero; a zero divisor or an unknown
            // returnType gives 0, except type 1 with packqty 0, which returns qty truncated.
            if (returnType == 0)
            {
                if (packqty == 0)
                    return 0;

                double division = 0;
                try
                {
                    division = qty / packqty;
                    division = Math.Truncate(division);
                }
                catch
                {
                    return 0;
                }
                return division;
            }
            else if (returnType == 1)
            {
                double mod = 0;
                if (packqty == 0)
                    return Math.Truncate(qty);
                try
                {
                    mod = qty % packqty;
                    mod = Math.Truncate(mod);
                }
                catch
                {
                    return 0;
                }
                return mod;
            }
            else if (returnType == 2)
            {
                if (bowlpackqty == 0)
                    return 0;

                double holder = 0;
                try
                {
                    if (packqty == 0)
                    {
                        holder = qty / bowlpackqty;
                    }
                    else
                    {
                        holder = qty % packqty / bowlpackqty;
                    }

                    holder = Math.Truncate(holder);
                }
                catch
                {
                    return 0;
                }
                return holder;
            }
            else
                return 0;
        }

        /// <summary>
        /// 숫자표시 포멧 제작
        /// </summary>
        /// <param name="_val"></param>
        /// <param name="_decimalPlaces"></param>
        /// <returns></returns>
        public static string NumberFormat(double _val, int _decimalPlaces,
            bool _isFixedPoint = false, bool _isHideZero = false)
        {
            string formatNumber;

            // With _isHideZero the integer part is #,###, so a zero value prints as empty text
            // instead of 0.
            if (_isHideZero)
                formatNumber = @"#,###";
            else
                formatNumber = @"#,##0";

            // Decimal places are written with 0s when _isFixedPoint and with #s otherwise: 1234.5
            // with two places prints 1,234.50 fixed and 1,234.5 not fixed. Separators follow the
            // current culture.
            if (_decimalPlaces > 0)
            {
                if (_isFixedPoint)
                    formatNumber += "." + new string('0', _decimalPlaces);
                else
                    formatNumber += "." + new string('#', _decimalPlaces);
            }

            return _val.ToString(formatNumber);
        }

        #endregion // 숫자

        #region 날짜

        // DateTime -> String
        public static string ConvertToDateTimeString(string _value)
        {
            // Any text DateTime.TryParse accepts is rewritten in the fixed yyyy-MM-dd HH:mm:ss
            // form; null, empty or unparsable text gives an empty string.
            DateTime date;

            string dateString = string.Empty;

            if (_value == null || _value.Length == 0)
                return string.Empty;

            if (DateTime.TryParse(_value, out date))
                dateString = date.ToString("yyyy-MM-dd HH:mm:ss");
            else
                dateString = string.Empty;

            return dateString;
        }

        /// <summary>
        /// DateTime -> String( Format )
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ConvertToDateTimeString(string _value, string format)
        {
            // Same as the overload above, but with a format chosen by the caller.
            DateTime date;

            string dateString = string.Empty;

            if (_value == null || _value.Length == 0)
                return string.Empty;

            if (DateTime.TryParse(_value, out date))
                dateString = date.ToString(format);
            else
                dateString = string.Empty;

            return dateString;
        }

        // DB -> DateTime?
        public static DateTime? ConvertToDateTime(object _value)
        {
            // Null and DBNull give null; anything else must be a boxed DateTime, otherwise the
            // cast throws.
            return (_value == null || _value == DBNull.Value) ? default(DateTime?) : (DateTime?)((DateTime)_value);
        }

        // DateTime to String
        public static string ConvertDateTimeToStringFormat(string time, string format)
        {
            // Unlike ConvertToDateTimeString, this throws when the text cannot be parsed.
            return DateTime.Parse(time).ToString(format);
        }

        public static string ConvertDateTimeToStringFormat(DateTime time, string format)
        {
            return time.ToString(format);
        }

        public static DateTime ConvertToDateTimeAfterFilter(object _value)
        {
            // Bracketed or parenthesized parts, together with the spaces around them, become a
            // single space before parsing, so a trailing note such as (Mon) or [memo] does not
            // block the parse. Null, DBNull and unparsable values give DateTime.MinValue.
            if (_value == DBNull.Value || _value == null)
                return DateTime.MinValue;

            DateTime convertRes;

            if (DateTime.TryParse(
                    Regex.Replace(_value.ToString(), @"\s*[\[\(].*?[\]\)]\s*", " "),
                    out convertRes))
            {
                return convertRes;
            }

            return DateTime.MinValue;
        }

        #endregion // 날짜

        public static bool ExportToExcel(MjDataGrid _dataGrid, bool _isAllowPrinting = false, string _sFormName = "", bool _isAllowSubTotalColor = false, bool _bMargeMustYn = false, bool _isShowBandsHeader = false, bool _isOpenExcel = true, bool _isSkipMsgBox = false, bool _bTitleYn = false, string _sTitleMsg = "", string _sSubTitleMsg = "", bool _isJegoReport = false, object _exportOptionsEx = null)
        {
            // Requires the (GV)ExcelExp view-or-use authority; without it the user gets a message,
            // nothing is exported and false is returned.
            if (!GVar.Auth.GetValue("(GV)ExcelExp", AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[엑셀 내보내기] 권한이 없습니다. "
                    + "프로그램 관리자에게 사용권한에 대해 문의바랍니다.", string.Empty);
                return false;
            }

            // 파일명 정의
            string subName = string.Empty;

            try
            {
                // The file name suffix is the caller's _sFormName, else the title of the enclosing
                // MdiChildCommon, else the title of the hosting window unless that is MainWindow.
                // Characters invalid in file names and all spaces are then removed, and any
                // exception while finding the suffix leaves it empty.
                if (_sFormName == "")
                {
                    MdiChildCommon ancestor =
                        ControlsUtil.FindVisualParent<MdiChildCommon>(_dataGrid);

                    if (null != ancestor)
                    {
                        subName = ancestor.Title;
                    }
                    else
                    {
                        System.Windows.Window wnd = System.Windows.Window.GetWindow(_dataGrid);

                        if (null != wnd && wnd.GetType() != typeof(MainWindow))
                            subName = wnd.Title;
                    }
                }
                else
                {
                    subName = _sFormName;
                }

                if (subName != string.Empty)
                {
                    subName = Path.GetInvalidFileNameChars().Aggregate(
                        subName, (current, c) => current.Replace(c.ToString(),
                        string.Empty)).Replace(" ", "");
                }
            }
            catch { }

            // The name is Exp plus a yyMMdd_HHmmss timestamp, followed by the suffix in
            // parentheses when there is one; the same name is stored in GVar.ExcelFileName.
            string filename = string.Format("Exp{0}", DateTime.Now.ToString("yyMMdd_HHmmss"));

            if (subName != string.Empty)
                filename += string.Format("({0})", subName);

            bool bXlsxYn = false;
            GVar.ExcelFileName = filename;

            bool isExcelXlsx;
            // An ExcelExtension setting of 0 selects xlsx and any other value the older format;
            // the database setting 엑셀출력_소수점보이는대로 set to "1" passes isShowDecimalPlace as true.
            if (Settings.Default.ExcelExtension == 0)
                isExcelXlsx = true;
            else
                isExcelXlsx = false;

            bool isShowDecimalPlace = GVar.ConfigDB.GetValue("엑셀출력_소수점보이는대로", "0") == "1" ? true : false;

            // The export itself is done by MjDataGrid.ExportToExcel, which receives the name
            // without an extension together with the options gathered above.
            return _dataGrid.ExportToExcel(_isSkipMsgBox, _isOpenExcel, isExcelXlsx,
                filename, _isAllowPrinting, _isAllowSubTotalColor, _bMargeMustYn, _isShowBandsHeader, null, isShowDecimalPlace, _bTitleYn, _sTitleMsg, _sSubTitleMsg, bXlsxYn, _exportOptionsEx);
        }

        public static string GetExcelConnectString(string _path)
        {
            // Connection string for the ACE OLE DB 12.0 provider reading the Excel 12.0 workbook
            // at _path; IMEX=1 makes the provider read mixed-type columns as text.
            return string.Format(
                "Provider=Microsoft.ACE.OLEDB.12.0; "
                + @"Extended Properties = ""Excel 12.0;IMEX=1"";Data Source = {0};", _path);
        }

        private static void AddNewRowWhole(DataTable _table, sbyte _code, string _name)
        {
            // The table must already have code and name columns; the new row is appended at the
            // end.
            DataRow addRow = _table.NewRow();
            addRow["code"] = _code;
            addRow["name"] = _name;
            _table.Rows.Add(addRow);
        }

        public static AccountDrCrType GetAcntDrCr(AccountBookType _acntBookType)
        {
            // DepositSlip, Credit and CloseCr are credit-side book types; every other type, None
            // included, is treated as debit.
            switch (_acntBookType)
            {
                case AccountBookType.DepositSlip:
                case AccountBookType.Credit:
                case AccountBookType.CloseCr:
                    return AccountDrCrType.Credit;
                default:
                    return AccountDrCrType.Debit;
            }

        }

        /// <summary>
        /// 전표 구분이 대체 전표인지 확인한다.
        /// </summary>
        /// <param name="_acntBookType"> 전표 구분 </param>
        /// <returns>true = 대체 전표 | false = 출금/입금 전표</returns>
        public static bool IsAcntTransferSlip(AccountBookType _acntBookType)
        {
            // Only payment vouchers and deposit slips count as single-sided; None, CloseCr and any
            // other type count as transfer slips.
            switch (_acntBookType)
            {
                case AccountBookType.PaymentVoucher:
                case AccountBookType.DepositSlip:
                    return false;
                case AccountBookType.None:
                case AccountBookType.CloseCr:
                default:
                    return true;
            }
        }

        public static bool SystemLock(int iLockType)
        {
            // Lock type 0 only resets the reason to "0"; a nonzero type also records the computer
            // that set it and the local time as text.
            if (iLockType == 0)
            {
                GVar.ConfigDB.SetValue("시스템차단사유", "0");
            }
            else
            {
                GVar.ConfigDB.SetValue("시스템차단사유", iLockType.ToString());
                GVar.ConfigDB.SetValue("시스템차단자리", MyPC.GetMyComputerName());
                GVar.ConfigDB.SetValue("시스템차단시간", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            return true;
        }

        public static SaleTypesCategory GetSaleTypesCategory(SaleType _saleType)
        {
            // Cash and any unlisted sale type map to the normal category, returns and exchanges to
            // the return category, and the three free types to the free category.
            switch (_saleType)
            {
                case SaleType.Cash:
                    return SaleTypesCategory.NormalCategory;
                case SaleType.Return:
                case SaleType.Exchange:
                    return SaleTypesCategory.ReturnCategory;
                case SaleType.FreeMaterial:
                case SaleType.FreeOrderParts:
                case SaleType.FreeSwap:
                    return SaleTypesCategory.FreeCategory;
                default:
                    return SaleTypesCategory.NormalCategory;
            }
        }

        public static bool IsValidateNumber(string _sText)
        {
            bool bResult = false;
            double dReultt = 0;

            // Parses invariant-culture with NumberStyles.Any, which accepts signs, thousands
            // separators, currency symbols and exponents. Text whose only extra character beyond
            // the number's printed form is a plus sign is then rejected: +5 fails, while 5, -5 and
            // 1,000 pass.
            bResult = Double.TryParse(_sText, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dReultt);

            if (bResult)
            {
                if (_sText.Replace(dReultt.ToString(), "") == "+")
                    bResult = false;
            }

            return bResult;
        }

        public static bool CheckSecurityIP()
        {
            // Returns true when the PC's external IP is listed in security_ip with isuse 1;
            // CheckSecurityAll treats true as blocked, so the table holds refused addresses.
            string input = string.Empty;
            input = MyPC.GetExternalIPAddress();

            if (GVar.Db.GetRowCount("security_ip", "ipv4 = '" + CnvSQLData(input) + "' AND isuse = 1") > 0)
                return false;

            return true;
        }

        public static bool CheckSecurityMAC(int _usercode, ref string _sLocalMac)
        {
            bool bLoginPossible = false;
            bool bInsertMacYN = false;
            bool bUpdateMacYN = false;
            string myMac = string.Empty;
            string myPcName = string.Empty;
            string sql = string.Empty;

            // A MAC unknown to security_mac is registered unapproved along with a link row for
            // this user, and login is refused. A MAC approved in security_mac admits any user,
            // adding or refreshing that user's link row. For an unapproved MAC, only this user's
            // link row with isapproval 1 admits; a missing link row is inserted unapproved. On
            // refusal the MAC is handed back through _sLocalMac for the message.
            myMac = MyPC.GetMacAddress();
            myPcName = MyPC.GetMyComputerName();

            sql = "SELECT s.isapproval FROM security_mac AS s WHERE s.mac = '" + CnvSQLData(myMac) + "'";
            DataTable dtMacData = GVar.Db.GetDataTable(sql);
            if (dtMacData.Rows.Count == 0)
            {
                sql = " INSERT INTO security_mac (mac, pcname,  isapproval, data_created, data_creator) VALUES (";
                sql = sql + " '" + CnvSQLData(myMac) + "',";
                sql = sql + " '" + CnvSQLData(myPcName) + "',";
                sql += " 0, ";
                sql += " NOW(), ";
                sql = sql + _usercode.ToString() + " )";
                GVar.Db.ExecuteNonQuery(sql);
                bInsertMacYN = true;
            }
            else
            {
                sql = " SELECT isapproval, user_code FROM securitymac_x_employees WHERE mac =  '" + CnvSQLData(myMac) + "'";
                DataTable dtMacUserData = GVar.Db.GetDataTable(sql);

                if (ConvertToInt(dtMacData.Rows[0]["isapproval"].ToString()) == 1)
                {
                    bLoginPossible = true;

                    if (dtMacUserData.Rows.Count == 0)
                    {
                        bInsertMacYN = true;
                    }
                    else
                    {
                        if (dtMacUserData.Select("user_code = " + _usercode.ToString()).Length == 0)
                        {
                            bInsertMacYN = true;
                        }
                        else
                        {
                            bUpdateMacYN = true;
                        }
                    }
                }
                else
                {
                    if (dtMacUserData.Rows.Count == 0)
                    {
                        bInsertMacYN = true;
                    }
                    else
                    {
                        DataRow[] arrMacUser = dtMacUserData.Select("user_code = " + _usercode.ToString());
                        if (arrMacUser.Length == 0)
                        {
                            bInsertMacYN = true;
                        }
                        else
                        {
                            bUpdateMacYN = true;
                            if (ConvertToInt(arrMacUser[0]["isapproval"].ToString()) == 1)
                                bLoginPossible = true;
                            else
                                bLoginPossible = false;
                        }
                    }
                }
            }

            if (bInsertMacYN)
            {
                // New link rows start with isapproval 0 and lastdate set to now; nothing in this
                // method approves them.
                sql = " INSERT INTO securitymac_x_employees ( mac, user_code, isapproval, lastdate, data_created, data_creator ) ";
                sql += " VALUES (";
                sql = sql + " '" + CnvSQLData(myMac) + "', ";
                sql = sql + _usercode.ToString() + ",";
                sql += " 0, ";
                sql += " NOW(), ";
                sql += " NOW(), ";
                sql = sql + _usercode.ToString() + " ) ";
                GVar.Db.ExecuteNonQuery(sql);
            }

            if (bUpdateMacYN)
            {
                // Refreshes lastdate on the existing link row for this MAC and user.
                sql = " UPDATE securitymac_x_employees SET";
                sql = sql + " mac = '" + CnvSQLData(myMac) + "', ";
                sql += " lastdate = NOW()";
                sql = sql + " WHERE mac = '" + CnvSQLData(myMac) + "'";
                sql = sql + "AND user_code = " + _usercode.ToString();
                GVar.Db.ExecuteNonQuery(sql);
            }

            if (!bLoginPossible)
                _sLocalMac = myMac;

            return bLoginPossible;
        }

        public static bool CheckSecurityTIME(int _usercode)
        {
            bool bLoginPossible = false;
            string sql = string.Empty;
            string curtime = string.Empty;
            string stime1 = string.Empty;
            string etime1 = string.Empty;
            string stime2 = string.Empty;
            string etime2 = string.Empty;
            bool bTime1 = false;
            bool bTime2 = false;

            // curtime is the database server's time cut to the minute as HH:MM:00, so all times
            // compare as equal-width strings. Because the isuse filter sits in WHERE, a user
            // without an active security_time row gets no row and may log in; only the first row
            // is used.
            sql = "SELECT CONCAT(LEFT(CURTIME(), 6), '00') AS CURTIME, stime1, etime1, stime2, etime2 FROM employees AS u LEFT JOIN security_time AS t ON (t.user_code = u.code)";
            sql = sql + " WHERE u.code = " + _usercode.ToString();
            sql += " AND t.isuse = 1";
            DataTable dt = GVar.Db.GetDataTable(sql);

            if (dt.Rows.Count == 0)
            {
                bLoginPossible = true;
            }
            else
            {
                curtime = dt.Rows[0]["curtime"].ToString();
                stime1 = dt.Rows[0]["stime1"].ToString();
                etime1 = dt.Rows[0]["etime1"].ToString();
                stime2 = dt.Rows[0]["stime2"].ToString();
                etime2 = dt.Rows[0]["etime2"].ToString();

                // Each stime/etime pair is a blocked window, both ends included. A start after the
                // end wraps past midnight: 22:00:00 to 06:00:00 blocks 23:00 and 05:00. A start
                // before the end blocks inside: 09:00:00 to 18:00:00 blocks 10:00 but not 19:00.
                // Equal start and end block nothing.
                if (stime1.CompareTo(etime1) > 0)
                {
                    if (curtime.CompareTo(stime1) >= 0 || curtime.CompareTo(etime1) <= 0)
                        bTime1 = false;
                    else
                        bTime1 = true;
                }
                else if (stime1.CompareTo(etime1) < 0)
                {
                    if (curtime.CompareTo(stime1) >= 0 && curtime.CompareTo(etime1) <= 0)
                        bTime1 = false;
                    else
                        bTime1 = true;
                }
                else
                {
                    bTime1 = true;
                }

                if (stime2.CompareTo(etime2) > 0)
                {
                    if (curtime.CompareTo(stime2) >= 0 || curtime.CompareTo(etime2) <= 0)
                        bTime2 = false;
                    else
                        bTime2 = true;
                }
                else if (stime2.CompareTo(etime2) < 0)
                {
                    if (curtime.CompareTo(stime2) >= 0 && curtime.CompareTo(etime2) <= 0)
                        bTime2 = false;
                    else
                        bTime2 = true;
                }
                else
                {
                    bTime2 = true;
                }

                // Login is allowed only when the current minute lies outside both windows.
                if (bTime1)
                {
                    if (bTime2)
                    {
                        bLoginPossible = true;
                    }
                }
            }

            return bLoginPossible;
        }

        public static bool CheckSecurityAll(int usercode)
        {
            // User code 1 skips every IP, MAC and time restriction.
            if (usercode == 1)
                return true;

            // Each restriction runs only when its ConfigDB flag parses as true, in the order IP,
            // MAC, time; the first failure shows a message and returns, so later checks, including
            // MAC registration, do not run.
            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("IP접속제한사용", false.ToString())) == true)
            {
                if (CheckSecurityIP())
                {
                    MessageBox.Show("IP접속제한이 설정 되었습니다.\n허용되지 않은 IP는 차단됩니다.", "로그인 실패");
                    return false;
                }
            }

            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("MAC접속제한사용", false.ToString())) == true)
            {
                string LocalMac = string.Empty;
                if (!CheckSecurityMAC(usercode, ref LocalMac))
                {
                    MessageBox.Show("MAC접속제한이 설정 되었습니다.\n" + "허용되지 않은 MAC주소 [" + LocalMac + "]는 차단됩니다.", "로그인 실패");
                    return false;
                }
            }

            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("접속제한시간사용", false.ToString())) == true)
            {
                if (!CheckSecurityTIME(usercode))
                {
                    MessageBox.Show("접속제한시간이 설정되었습니다.\n허용되지 않은 접속시간은 차단됩니다.", "로그인 실패");
                    return false;
                }
            }

            return true;
        }

        public static long GetFileSize(string _sFilePath)
        {
            // FileInfo.Length throws FileNotFoundException when the file does not exist.
            return new FileInfo(_sFilePath).Length;
        }

        /// <param name="_dByte">파일 크기(byte 단위)</param>
        /// <param name="_iType">
        /// 변경할 단위(0:KB, 1:MB, 2:GB)
        /// 미입력시 기본값(0:KB)
        /// </param>
        /// <returns></returns>
        public static double GetFileSizeTrans(double _dByte, int _iType = 0)
        {
            // Converts with binary units and rounds to at most two decimals by formatting and
            // parsing back: 1536 bytes gives 1.5 KB and 5,242,880 bytes gives 5 MB. Zero bytes, or
            // an _iType outside 0..2, gives 0.
            double dReturn = 0;
            if (_dByte == 0)
                return dReturn;
            else
            {
                switch (_iType)
                {
                    case 0:
                        dReturn = double.Parse(string.Format("{0:0.##}", _dByte / 1024));
                        break;
                    case 1:
                        dReturn = double.Parse(string.Format("{0:0.##}", _dByte / 1048576));
                        break;
                    case 2:
                        dReturn = double.Parse(string.Format("{0:0.##}", _dByte / 1073741824));
                        break;
                }
            }

            return dReturn;
        }

        public static void StartOffLineMode(string _sDbUser)
        {
            // Starts the offline executable from the application directory with a fixed prefix
            // joined to _sDbUser as its argument; nothing happens when the file is missing.
            string _strPath = AppDomain.CurrentDomain.BaseDirectory + @"OffLineJego3CS.exe";

            if (File.Exists(_strPath))
            {
                Process.Start(_strPath, "/AUKEY54;" + _sDbUser);
            }
        }

        public static bool DrivePrintYn()
        {
            // False when no printer is installed or when reading the local print server's default
            // queue throws.
            bool bResult = true;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                bResult = false;
            else
            {
                try
                {
                    LocalPrintServer defPrintServer = new LocalPrintServer();
                    PrintQueue defPrintQueue = defPrintServer.DefaultPrintQueue;
                }
                catch
                {
                    bResult = false;
                }
            }
            return bResult;

        }

        public static void ApplyTermSetting(TermSettingType _val, MjDateTerm _term)
        {
            // FROM_YESTERDAY and ONE_MONTH set the range from 1 or 30 days ago up to now,
            // LAST_MONTH spans the whole previous calendar month, and unknown values fall back to
            // today.
            switch (_val)
            {
                case TermSettingType.TODAY:
                    _term.ToDay();
                    break;
                case TermSettingType.FROM_YESTERDAY:
                    _term.SelectedDate1 = DateTime.Now.AddDays(-1);
                    _term.SelectedDate2 = DateTime.Now;
                    break;
                case TermSettingType.ONE_MONTH:
                    _term.SelectedDate1 = DateTime.Now.AddDays(-30);
                    _term.SelectedDate2 = DateTime.Now;
                    break;
                case TermSettingType.THIS_MONTH:
                    _term.ThisMonth();
                    break;
                case TermSettingType.LAST_MONTH:
                    _term.SelectedDate1 = DateTimeUtil.FirstDayOfMonth(DateTime.Now.AddMonths(-1));
                    _term.SelectedDate2 = DateTimeUtil.LastDayOfMonth(DateTime.Now.AddMonths(-1));
                    break;
                default:
                    _term.ToDay();
                    break;
            }
        }

        public static bool GetPastDayYN(DateTime _dt)
        {
            DateTime serverDate = DateTime.Now;
            TimeSpan ts;
            string strSql = string.Empty;
            DataTable dt = null;

            // Compares against the database server's date, falling back to the local date when no
            // table comes back; returns true only when _dt's date is before today, so today and
            // later dates give false.
            strSql = "SELECT CURDATE() as today";
            dt = GVar.Db.GetDataTable(strSql);
            if (dt != null)
            {
                serverDate = (DateTime)dt.Rows[0]["today"];
            }

            ts = _dt.Date - serverDate.Date;

            if (ts.Days < 0)
                return true;

            return false;
        }

        public static string GetApplicationProductName()
        {
            return "차포스Pro";
        }

        public static string GetCultureImagePath(string cultureName)
        {
            // Only ko-KR uses the root image folder; every other culture uses the en-US folder.
            if (cultureName == "ko-KR")
                return "/Images/";

            return "/Images/en-US/";
        }

        public static string ToBase36(int value)
        {
            // Repeated division by 36 puts each new digit in front of those already found: 100
            // gives 100 % 36 = 28, the letter S, then 100 / 36 = 2, so the result is 2S. Zero
            // gives 0.
            var sb = new System.Text.StringBuilder(13);
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            do
            {
                sb.Insert(0, chars[(byte)(value % 36)]);
                value /= 36;
            } while (value != 0);

            return sb.ToString();
        }

        public static bool IsDate(object obj, ref DateTime datevalue)
        {
            DateTime time;

            // Parses obj's ToString in the current culture; datevalue changes only when parsing
            // succeeds.
            if (DateTime.TryParse(obj.ToString(), out time))
            {
                datevalue = time;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static DateTime GetSeverTime()
        {
            // Returns the database server's CURDATE, a date with its time at midnight; any failure
            // or null table gives the local date instead.
            DateTime today = DateTime.Today;
            string strSql = string.Empty;
            DataTable dt = null;
            try
            {
                strSql = "SELECT CURDATE() as today";
                dt = GVar.Db.GetDataTable(strSql);
                if (dt != null)
                {
                    today = (DateTime)dt.Rows[0]["today"];
                }
            }
            catch
            {
                today = DateTime.Today;
            }

            return today;
        }

        public static FillComboBoxUtil.FillComboBoxData GetCodeDictionary_Dt(int _categoryCode)
        {
            // Only describes the combo box source: the SQL selecting code and name for one
            // category, ordered by code, is stored in FullSql for FillComboBoxUtil and is not run
            // here.
            FillComboBoxUtil.FillComboBoxData data =
                new FillComboBoxUtil.FillComboBoxData() { ValueField = "code", DisplayField = "name" };
            string strSql = "SELECT s.code, s.name FROM code_dictionary s";
            strSql += " WHERE s.cate_code = " + _categoryCode.ToString();
            strSql += " ORDER BY s.code";
            data.FullSql = strSql;

            return data;
        }

        public static string AddDay(DateTime date, int dayIndex, string format = "yyyy-MM-dd")
        {
            string sReturn = "";
            try
            {
                // If the shifted date falls outside DateTime's range, the unshifted date is
                // formatted instead.
                sReturn = date.AddDays(dayIndex).ToString(format);
            }
            catch (Exception)
            {
                sReturn = date.ToString(format);
            }

            return sReturn;
        }

        public static void CheckCapsLock(PasswordBox txtPassword)
        {
            // While Caps Lock is toggled on, one tooltip is attached below the box and opened, and
            // later calls leave it alone because ToolTip is no longer null. Once Caps Lock is off,
            // that tooltip is closed and removed. A ToolTip value that is not a ToolTip object is
            // neither replaced nor removed.
            if ((Keyboard.GetKeyStates(Key.Capital) & KeyStates.Toggled) == KeyStates.Toggled)
            {
                if (txtPassword.ToolTip == null)
                {
                    ToolTip toolTip = new ToolTip()
                    {
                        Content = "<Caps Lock>이 켜져 있습니다.",
                        PlacementTarget = txtPassword,
                        Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                    };

                    txtPassword.ToolTip = toolTip;

                    toolTip.IsOpen = true;
                }
            }
            else
            {
                if (txtPassword.ToolTip is ToolTip toolTip)
                {
                    toolTip.IsOpen = false;
                    txtPassword.ToolTip = null;
                }
            }
        }

        public static void WriteUserLog(string remarks)
        {
            // Nothing is logged before the database config exists or before a user has logged in.
            if (GVar.ConfigDB == null || GVar.LoginUser == null)
                return;

            // Admins and installs without the user-log add-on write nothing, and neither do PCs
            // that IsRalnetiaOffice matches.
            if (!GVar.ConfigDB.AddonUserLog || GVar.LoginUser.IsAdmin)
                return;

            string output = MyPC.GetExternalIPAddress();

            if (IsRalnetiaOffice())
                return;

            string sql = string.Empty;
            int iUserCode = GVar.LoginUser.UserCode;

            // remarks is escaped with AddSlashes before being quoted into the INSERT, and logdate
            // is taken from the database server's clock.
            sql = "INSERT INTO userlog (ecode, logdate, remarks) VALUES";
            sql += " (";
            sql = sql + " '" + iUserCode + "'";
            sql += ", NOW()";
            sql = sql + ", '" + GVar.Db.AddSlashes(remarks) + "'";
            sql += " )";

            GVar.Db.ExecuteNonQuery(sql);
        }

        public static bool IsRalnetiaOffice()
        {
            // Compares the PC's external IP with GVar.DAEGU_OFFICE and GVar.SEOUL_OFFICE; both
            // WriteUserLog and MsgDevelopmentNumber depend on this result.
            string output = MyPC.GetExternalIPAddress();

            return output == GVar.DAEGU_OFFICE || output == GVar.SEOUL_OFFICE;
        }

        /// <summary>
        /// Pads or cuts text to an exact byte length in the Korean code page 949, not a
        /// character length. Text too long is always cut from the right, whatever isLeftPad says.
        /// Null text yields all spaces, and a zero length yields "".
        /// </summary>
        public static string KorPad(string text, int length, bool isLeftPad)
        {
            if (length == 0)
                return "";

            byte[] bytes;
            byte[] buffer = new byte[length];

            // The buffer starts filled with the code page's space byte, so every byte not
            // overwritten below ends up as padding.
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = Encoding.GetEncoding(949).GetBytes(@" ")[0];

            if (text == null)
                return Encoding.GetEncoding(949).GetString(buffer, 0, buffer.Length);

            try
            {
                bytes = Encoding.GetEncoding(949).GetBytes(text);
            }
            catch (Exception)
            {
                return "";
            }

            // Text that fits is copied right-aligned when isLeftPad and left-aligned otherwise: 가,
            // two bytes, at length 4 gives two spaces then 가, or 가 then two spaces.
            if (bytes.Length <= length)
            {
                if (isLeftPad)
                    Array.Copy(bytes, 0, buffer, length - bytes.Length, bytes.Length);
                else
                    Array.Copy(bytes, 0, buffer, 0, bytes.Length);
            }
            else
            {
                // Counts the run of high-bit bytes that ends at the cut point; an odd run means
                // the cut splits a two-byte character, so its lead byte becomes a space. For 가나,
                // four bytes, cut to 3, all three kept bytes are high, the count is 3, and the
                // result is 가 followed by a space.
                int twoByte = 0;

                for (int i = length - 1; i >= 0; i--)
                {
                    if ((bytes[i] & 0x80) == 0) break;
                    twoByte++;
                }

                if (twoByte % 2 == 1)
                    bytes[length - 1] = Encoding.GetEncoding(949).GetBytes(" ")[0];

                Array.Copy(bytes, 0, buffer, 0, length);
            }

            // A decoding failure gives an empty string instead of an exception, as an encoding
            // failure does above.
            try
            {
                return Encoding.GetEncoding(949).GetString(buffer, 0, buffer.Length);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void ExportToExcel_Multy(MjDataGrid[] _dataGrids,
            string[] _sheetNames, string _sFileName = "", bool _bMsgYn = false)
        {
            // Same authority gate as ExportToExcel; after it, the grids and sheet names must pair
            // up one to one, and unless _bMsgYn is true the user confirms the export first.
            if (!GVar.Auth.GetValue("(GV)ExcelExp", AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[엑셀 내보내기] 권한이 없습니다. "
                    + "프로그램 관리자에게 사용권한에 대해 문의바랍니다.", string.Empty);
                return;
            }

            if (_dataGrids.Length != _sheetNames.Length)
            {
                MessageBox.Show("그리드와 시트명 유효성 오류");
                return;
            }

            if (!_bMsgYn)
            {
                if (MessageBox.Show("엑셀로 자료를 내보내기 하시겠습니까?",
                    "엑셀 내보내기", MessageBoxButton.YesNo, MessageBoxImage.Question,
                    MessageBoxResult.Yes) == MessageBoxResult.No)
                {
                    return;
                }
            }

            int iExcelColumn = 0;
            int col = 0;
            int iSheetIndex = 0;

            // 파일명 정의
            string path = string.Empty;
            string subName = string.Empty;

            // The suffix comes from the first grid's MdiChildCommon or window title, cleaned as in
            // ExportToExcel. A caller-given _sFileName, stripped of the nine forbidden characters,
            // is then appended in parentheses.
            try
            {
                MdiChildCommon ancestor =
                    ControlsUtil.FindVisualParent<MdiChildCommon>(_dataGrids[0]);

                if (null != ancestor)
                {
                    subName = ancestor.Title;
                }
                else
                {
                    System.Windows.Window wnd = System.Windows.Window.GetWindow(_dataGrids[0]);

                    if (null != wnd && wnd.GetType() != typeof(MainWindow))
                        subName = wnd.Title;
                }

                if (subName != string.Empty)
                {
                    subName = Path.GetInvalidFileNameChars().Aggregate(
                        subName, (current, c) => current.Replace(c.ToString(),
                        string.Empty)).Replace(" ", "");
                }
            }
            catch { }

            if (_sFileName != string.Empty)
            {
                _sFileName = Regex.Replace(_sFileName, @"[\\/:*?""<>|]", "");
            }

            if (_sFileName != string.Empty)
            {
                subName = subName + "(" + _sFileName + ")";
            }

            // The file goes to ExpExcel under the application directory as Exp, a yyMMdd_HHmmss
            // stamp and the suffix, with .xlsx when ExcelExtension is 0 and .xls otherwise.
            if (Settings.Default.ExcelExtension == 0)
            {
                path = AppDomain.CurrentDomain.BaseDirectory + @"ExpExcel\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss") + subName + @".xlsx";
            }
            else
            {
                path = AppDomain.CurrentDomain.BaseDirectory + @"ExpExcel\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss") + subName + @".xls";
            }

            // IT EXCEL
            var xlApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

            // Excel runs through COM from the CLSID above, cast to the interop Application. The
            // new workbook gets _dataGrids.Length - 1 added sheets, and the loop below walks the
            // workbook's sheets, taking grid iSheetIndex for each and throwing when that grid is
            // null or has no columns.
            Microsoft.Office.Interop.Excel.Workbook objWorkbook = null;
            objWorkbook = xlApp.Workbooks.Add(Type.Missing);
            xlApp.Sheets.Add(Type.Missing, Type.Missing, _dataGrids.Length - 1, Type.Missing);

            try
            {
                foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in objWorkbook.Worksheets)
                {
                    if (_dataGrids[iSheetIndex] == null
                        || _dataGrids[iSheetIndex].Columns.Count == 0)
                    {
                        throw new Exception("그리드 유효성 오류");
                    }

                    // Sheets are named from _sheetNames in the same order as the grids.
                    if (_sheetNames != null) sheet.Name = _sheetNames[iSheetIndex];

                    // iExcelColumn ends up as the largest visible index on this sheet and later
                    // sets the width of the filter range.
                    iExcelColumn = 0;
                    col = 0;

                    // Step1 : 칼럼 넣기
                    for (int i = 0; i < _dataGrids[iSheetIndex].Columns.Count;
                        i++)
                    {
                        // Each visible column goes to the Excel column after its VisibleIndex, so
                        // the on-screen order decides placement: visible index 0 lands in column
                        // A. Its header fills row 1, and its width is the grid's ActualWidth
                        // divided by 8.
                        col = _dataGrids[iSheetIndex].Columns[i].VisibleIndex;

                        if (col > -1
                            && (_dataGrids[iSheetIndex].Columns[i].Visible == true)
                            )
                        {
                            if (col > iExcelColumn)
                            {
                                iExcelColumn = col;
                            }

                            // Excel 첫행에 그리드 칼럼명 박기 ( A,B,C,D..)
                            sheet.Cells[1, col + 1] = _dataGrids[iSheetIndex].Columns[i].Header;
                            sheet.Columns[col + 1, Type.Missing].ColumnWidth
                                = _dataGrids[iSheetIndex].Columns[i].ActualWidth / 8;

                            // Rows take each visible row's display text by list index and start at
                            // row 2; null cells stay empty.
                            for (int j = 0; j < _dataGrids[iSheetIndex].VisibleRowCount; j++)
                            {
                                object sValue
                                    = _dataGrids[iSheetIndex].GetCellDisplayTextByListIndex(
                                        j, _dataGrids[iSheetIndex].Columns[i].FieldName);
                                if (sValue != null)
                                {
                                    sheet.Cells[j + 2, col + 1] = sValue;

                                    // 숫자일 경우 형식에 맞춰 데이터 입력
                                    if (double.TryParse(sValue.ToString(), out double value))
                                    {
                                        // Numeric text starting with 0 gets the text format @ so
                                        // leading zeros survive, as in 00123. Other numbers get
                                        // thousand separators with as many decimals as the text
                                        // shows, up to four; with five or more the format is left
                                        // unchanged. The cell is then written again as a string.
                                        if (sValue.ToString().StartsWith("0"))
                                            sheet.Cells[j + 2, col + 1].NumberFormat
                                                = @"@";
                                        else
                                        {
                                            int decNum = CountDecimalPlaces(sValue.ToString());
                                            switch (decNum)
                                            {
                                                case 0:
                                                    sheet.Cells[j + 2, col + 1].NumberFormat
                                                    = @"###,###,###,##0";
                                                    break;
                                                case 1:
                                                    sheet.Cells[j + 2, col + 1].NumberFormat
                                                    = @"###,###,###,##0.0";
                                                    break;
                                                case 2:
                                                    sheet.Cells[j + 2, col + 1].NumberFormat
                                                    = @"###,###,###,##0.00";
                                                    break;
                                                case 3:
                                                    sheet.Cells[j + 2, col + 1].NumberFormat
                                                    = @"###,###,###,##0.000";
                                                    break;
                                                case 4:
                                                    sheet.Cells[j + 2, col + 1].NumberFormat
                                                    = @"###,###,###,##0.0000";
                                                    break;

                                            }
                                        }
                                    }

                                    sheet.Cells[j + 2, col + 1] = sValue.ToString();
                                }
                            }
                        }
                    }

                    // 첫 행에 필터링 넣기.
                    string excelLastRow = GetExcelLastColumn(iExcelColumn + 1);
                    ((Microsoft.Office.Interop.Excel._Worksheet)sheet).Range["A1",
                        excelLastRow + (@_dataGrids[iSheetIndex].VisibleRowCount + 1)].AutoFilter(1
                        , Type.Missing, Microsoft.Office.Interop.Excel.XlAutoFilterOperator.xlAnd,
                        Type.Missing, true);

                    // The filter above covers A1 through the last used column and the last data
                    // row, so three visible columns and ten rows give A1:C11. The next grid is
                    // then taken, and this sheet's COM reference is released.
                    iSheetIndex = iSheetIndex + 1;
                    ReleaseObject(sheet);
                }

                // path is set on both branches above, so the workbook is saved in the default
                // format for xlsx or as xlExcel8 for xls; Excel then quits, and the workbook and
                // application COM objects are released.
                if (!String.IsNullOrEmpty(path))
                {
                    try
                    {
                        if (Settings.Default.ExcelExtension == 0)
                        {
                            objWorkbook.SaveAs(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }
                        else
                        {
                            objWorkbook.SaveAs(path, Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }

                        xlApp.Quit();
                        ReleaseObject(objWorkbook);
                        ReleaseObject(xlApp);
                    }
                    catch (Exception)
                    {
                        MsgBox.ShowInformation("엑셀 생성중 오류 발생.", string.Empty);
                    }
                }
                else
                    xlApp.Visible = true;
            }
            catch (Exception)
            {
                MsgBox.ShowInformation("엑셀 생성중 오류 발생.", string.Empty);
            }

            // Opens the saved file through ExcelPrint, which tries excel.exe first.
            ExcelPrint(true, path, "");
        }

        private static string GetExcelLastColumn(int _colCnt)
        {
            StringBuilder sb = new StringBuilder();

            // Turns a 1-based column count into Excel column letters: 3 gives C; 28 gives A from
            // (27 / 26 = 1) and B from (27 % 26 + 1 = 2), so AB; and 52 gives AZ. Only one- and
            // two-letter names come out, each letter capped at Z.
            if (_colCnt <= 26)
            {
                sb.Append((char)(64 + _colCnt));
            }
            else
            {
                int iMod = 0;
                int iDivi = 0;

                iDivi = (_colCnt - 1) / 26;
                iMod = (_colCnt - 1) % 26 + 1;

                sb.Append((char)(64 + Math.Min(iDivi, 26)));
                sb.Append((char)(64 + Math.Min(iMod, 26)));
            }

            return sb.ToString();
        }

        private static void ReleaseObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    // Releases the COM reference and forces a garbage collection in every case; an
                    // exception from the release is rethrown to the caller.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
                throw ex;
            }
            finally
            {
                GC.Collect();
            }
        }

        private static bool ExcelPrint(bool _isOpenExcel, string _fileName, string _sExceptionMsg)
        {
            try
            {
                // Opens the file with excel.exe through the shell, quoting the path so spaces
                // survive; if that throws, the file is opened with its associated program, and
                // only if that also fails is a message shown. Returns true on every path.
                if (_isOpenExcel == true)
                {
                    Process.Start(new ProcessStartInfo("excel.exe", "\"" + _fileName + "\"") { UseShellExecute = true });
                }
            }
            catch (Exception)
            {
                try
                {
                    Process.Start(new ProcessStartInfo(@_fileName) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_sExceptionMsg + "엑셀이 내 컴퓨터에 설치되어 있는지 확인바랍니다." + ex.Message, "ExportToExcel Error!");
                }
            }

            return true;
        }

        private static int CountDecimalPlaces(string number)
        {
            string strNumber = number.ToString();

            // Counts the characters after the first period, so 12.345 gives 3 and 12 gives 0; a
            // comma used as the decimal separator is not recognized.
            int indexPosition = strNumber.IndexOf('.');

            if (indexPosition >= 0)
                return strNumber.Length - indexPosition - 1;
            else
                return 0;
        }

        public static void MsgDevelopmentNumber(object _obj, string _msg)
        {
            // Only on PCs that IsRalnetiaOffice matches is _msg set as the tooltip, for controls
            // whose type name is exactly CheckBox or Label, or contains ComboBox; other controls
            // are left alone.
            if (IsRalnetiaOffice())
            {
                if (_obj.GetType().Name.Equals("CheckBox"))
                    ((CheckBox)_obj).ToolTip = _msg;
                else if (_obj.GetType().Name.Contains("ComboBox"))
                    ((ComboBox)_obj).ToolTip = _msg;
                else if (_obj.GetType().Name.Equals("Label"))
                    ((Label)_obj).ToolTip = _msg;
            }
        }

        public static bool DoesFieldExist(DataRow dataRow, string fieldName)
        {
            // True when the row's table has a column named fieldName, whatever the value in that
            // row.
            return dataRow.Table.Columns.Contains(fieldName);
        }

        /// <summary>
        /// fouse 이벤트 발생시 사용
        /// </summary>
        /// <param name="_owner"></param>
        /// <param name="_ctl"></param>
        public static void RenderedFocus(Control _owner, Control _ctl)
        {
            if (_owner == null)
                return;

            // Focus is deferred to Render priority on the owner's dispatcher, so it happens after
            // pending layout and rendering rather than inside the current event. A null _ctl is
            // only checked when the queued action runs.
            _owner.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            if (_ctl == null)
                                return;

                            if (_ctl.GetType() == typeof(FindBox))
                                (_ctl as FindBox).Focus();
                            else
                                (_ctl as Control).Focus();
                        }), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Auto Font Size 측정
        /// </summary>
        /// <param name="_OldFontSize">기존 폰트 사이즈</param>
        /// <param name="_Width">조절크기</param>
        /// <param name="_Text">측정텍스트</param>
        /// <returns></returns>
        public static double AutoFontSize(double _OldFontSize, double _Width, string _Text)
        {
            float fSize = (float)_OldFontSize;       // Your Font size goes here..      
            var font = new System.Drawing.Font("굴림체", fSize);
            double maxWidth = _Width;
            double minFontSize = 9;

            // Measures _Text in the 굴림체 GDI+ font on a 1x1 bitmap and lowers the size by one point
            // while one fifth of the measured width exceeds _Width. The loop stops once the size
            // drops below 9, so the result can be 8, and text that already fits keeps the original
            // size.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                var size = g.MeasureString(_Text, font);

                while (size.Width / 5 > maxWidth)
                {
                    fSize--; // Keep decrementing by one until we reach desired maximum width

                    font = new System.Drawing.Font("굴림체", fSize);
                    size = g.MeasureString(_Text, font);
                    if (fSize < minFontSize)
                        break;
                }
            }

            return fSize;
        }

        /// <summary>
        /// string을 지정한 byte 이하로 잘라줌
        /// 21.09.22 1488국산기름필터~ 이런식으로 코드 앞에 다운로드 숫자를 넣는 경우.161byte가 넘어가면 Datagrid 표시에서 허용크기를 넘어가게됨
        /// 그래서 UTF-8체계에 맞춰서 해당 
        /// TrimToMaxBytes("〇", 2) << 이런식으로 쓰면 에러나서 파이프로 잘라냄 UI 표시가 3byte만 되어서
        /// </summary>
        /// <param name="_input">자를 stirng 입력</param>
        /// <param name="_maxBytes">자를 byte</param>
        /// <returns></returns>
        public static string TrimToMaxBytes(string _input, int _maxBytes)
        {
            // Walks the text one UTF-16 char at a time, adding each char's UTF-8 byte count until
            // the next char would exceed _maxBytes: 가나다, three bytes each, with a limit of 7 keeps
            // 가나, six bytes.
            if ( Encoding.UTF8.GetBytes(_input).Length <= _maxBytes)
                return _input;

            int byteCount = 0;
            int charCount = 0;
            string input = _input;

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                int charBytes = Encoding.UTF8.GetByteCount(c.ToString());

                if (byteCount + charBytes > _maxBytes)
                    break;

                byteCount += charBytes;
                charCount++;
            }

            return _input.Substring(0, charCount);
        }

        /// <summary>
        /// PDA버전의 Mpck/Key의 UUID를 제작해 리턴한다.
        /// </summary>
        /// <returns></returns>
        public static string Get_Mpck_Key_Uuid()
        {
            // Keeps four hex digits of a new GUID in N format, so there are only 65,536 distinct
            // values.
            return Guid.NewGuid().ToString("N").Substring(0, 4);
        }

        /// <summary>
        /// 다중가격 처리할 금액을 원단위 금액으로 리턴한다.
        /// </summary>
        /// <param name="_price"></param>
        /// <returns></returns>
        public static Double CalcMultiPriceRound(Double _price)
        {
            double price = 0;
            // 원단위처리 picks the mode, 1 rounding half away from zero, 2 up and 3 down, while 원단위자리수
            // sets the unit to 10 to the power of its absolute value plus one. With 자리수 1 the unit
            // is 100, so 1234 becomes 1200, 1300 and 1200 in the three modes. Mode 0 returns the
            // price unchanged, and any other mode returns 0.
            int wonDanWeiYn = GMod.ConvertToInt(GVar.ConfigDB.GetValue("원단위처리", "0"));
            int wonDanSize = GMod.ConvertToInt(GVar.ConfigDB.GetValue("원단위자리수", "0"));
            if (wonDanWeiYn != 0)
            {
                double curPrice = Math.Pow(10, Math.Abs(wonDanSize) + 1);
                switch (wonDanWeiYn)
                {
                    case 1:
                        price = Math.Round(_price / curPrice, MidpointRounding.AwayFromZero) * curPrice;      //반올림
                        break;
                    case 2:
                        price = Math.Ceiling(_price / curPrice) * curPrice;     // 올림
                        break;
                    case 3:
                        price = Math.Floor(_price / curPrice) * curPrice;           //버림
                        break;
                }
            }
            else
            {
                price = _price;
            }

            return price;
        }

        /// <summary>
        /// 모아사인 사인상태에 대한 한글 변환
        /// </summary>
        /// <param name="_sCodeName"></param>
        /// <returns></returns>
        public static string ModuSignChangeCodeName(string _sCodeName)
        {
            // Maps status and participant codes to Korean display text; an unlisted code gives an
            // empty string.
            string sResultVal = string.Empty;

            switch (_sCodeName)
            {
                case "DRAFT":
                    sResultVal = "작성중";
                    break;
                case "SCHEDULED":
                    sResultVal = "전송예약중";
                    break;
                case "ON_GOING":
                    sResultVal = "서명/열람진행중";
                    break;
                case "ON_PROCESSING":
                    sResultVal = "문서처리중";
                    break;
                case "PROCESSING_FAILED":
                    sResultVal = "문서처리실패";
                    break;
                case "ABORTED":
                    sResultVal = "서명/열람중단";
                    break;
                case "COMPLETED":
                    sResultVal = "모든 서명/열람 완료";
                    break;
                case "SIGNER":
                    sResultVal = "서명자";
                    break;
                case "VIEWER":
                    sResultVal = "열람자";
                    break;
                case "REJECTION ":
                    sResultVal = "거절됨";
                    break;
                case "SIGNING_CANCELLATION":
                    sResultVal = "참여취소됨";
                    break;
                case "REQUEST_CANCELLATION":
                    sResultVal = "요청취소됨";
                    break;
                default:
                    sResultVal = "";
                    break;
            }
            return sResultVal;
        }

        /// <summary>
        /// 전화번호 포멧 갱신
        /// </summary>
        public static string FixPhoneNumber(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // Examples: 05051234567 becomes 0505-123-4567, 0212345678 becomes 02-1234-5678,
            // 01012345678 becomes 010-1234-5678 and 0311234567 becomes 031-123-4567. Digit strings
            // that fit no pattern return the original input, separators included.
            string digits = Regex.Replace(input, @"\D", "");

            // 050으로 시작하는 전화번호를 02번보다 먼저 체크
            if (Regex.IsMatch(digits, @"^050\d{8,9}$"))
            {
                if (digits.Length == 12)
                    return Regex.Replace(digits, @"^(050\d)(\d{4})(\d{4})$", "$1-$2-$3");
                return Regex.Replace(digits, @"^(050\d)(\d{3})(\d{4})$", "$1-$2-$3");
            }

            if (Regex.IsMatch(digits, @"^02\d{7,8}$"))
            {
                if (digits.Length == 9)
                    return Regex.Replace(digits, @"^(02)(\d{3})(\d{4})$", "$1-$2-$3");
                return Regex.Replace(digits, @"^(02)(\d{4})(\d{4})$", "$1-$2-$3");
            }

            if (Regex.IsMatch(digits, @"^0\d{9,10}$"))
            {
                if (digits.Length == 10)
                    return Regex.Replace(digits, @"^(\d{3})(\d{3})(\d{4})$", "$1-$2-$3");
                return Regex.Replace(digits, @"^(\d{3})(\d{4})(\d{4})$", "$1-$2-$3");
            }

            return input;
        }

        /// <summary>
        /// 수량 입력 제한에 따른 입력수량 체크(제한수량이 0보다 크면 입력수량은 제한수량 이하여야 함)
        /// </summary>
        /// <param name="inputQty">입력 수량(닷트 break등에서 사용 중)</param>
        /// <returns>[0] = "true"이면 허용, "false"이면 불가 / [1] = 메세지</returns>
        public static List<string> IsCheckQtyInputLimit(double inputQty)
        {
            // 수량입력제한 must parse as a number, or double.Parse throws. A limit of 0 or less turns
            // the check off; otherwise quantities up to and including the limit pass. The list
            // always holds two strings: true or false as text, and a message that is empty on
            // success.
            double limitQty = double.Parse(GVar.ConfigDB.GetValue("수량입력제한", "0"));
            List<string> value = new List<string>();

            if (limitQty <= 0)
            {
                value.Add("true");
                value.Add("");
            }
            else if (limitQty < inputQty)
            {
                value.Add("false");
                value.Add("입력한 수량이 너무 큽니다.\n"
                           + $"입력수량 : {inputQty}\n"
                           + $"한계수량 : {limitQty}\n"
                           + "※환경설정 1-6. 부품설정에 있는 [수량 입력제한]에서 설정가능합니다.");
            }
            else
            {
                value.Add("true");
                value.Add("");
            }

            return value;
        }

        public static string GetTransTable(string _originTableName)
        {
            return _originTableName;
        }

        public static string GetTransWhr(string _tableAlias = "")
        {
            return string.Empty;
        }

        public static DataTable GetCodeDictionaryBizMode(int _categoryCode, BizMode _bizMode)
        {
            // Cached per category, bizMode and language in MemoryCache.Default with no expiration
            // set, so each key is queried once. The row with code 0 shows the bizMode's title from
            // GVar.BizModeTitle instead of its stored name, and every caller receives the same
            // cached DataTable instance.
            var key = $"GMod.CodeDict.{_categoryCode}.{_bizMode}.{Settings.Default.Language}";
            var cache = MemoryCache.Default;
            var value = cache[key] as DataTable;

            if (value == null)
            {
                var SQL = $"SELECT code, if(code = 0, '{GVar.BizModeTitle[(int)_bizMode]}', name) AS name FROM {GetTransTable("code_dictionary")} WHERE cate_code = {_categoryCode}";
                SQL += GetTransWhr(string.Empty);
                SQL += " ORDER BY code";

                value = GVar.Db.GetDataTable(SQL);

                var policy = new CacheItemPolicy();
                cache.Add(key, value, policy);
            }

            return value;
        }
        public static DataTable GetCodeDictionary(int _categoryCode)
        {
            // Two cache levels: the full dictionary for the current language expires after 60
            // minutes, while each per-category slice cut from it has no expiration set and keeps
            // being returned after the full table is dropped. For a language other than ko-KR,
            // only rows with that lang_code are loaded.
            var key = $"GMod.CodeDict.{_categoryCode}.{Settings.Default.Language}";
            var cache = MemoryCache.Default;
            var value = cache[key] as DataTable;

            if (value == null)
            {
                var key2 = $"GMod.CodeDict.{Settings.Default.Language}";
                var value2 = cache[key2] as DataTable;

                if (value2 == null)
                {
                    var SQL = "SELECT cate_code, code, name FROM " + GetTransTable("code_dictionary");

                    if (Settings.Default.Language != "ko-KR")
                        SQL += $" WHERE lang_code = '{CnvSQLData(Settings.Default.Language)}'";

                    SQL += " ORDER BY cate_code, code";

                    value2 = GVar.Db.GetDataTable(SQL);

                    var policy2 = new CacheItemPolicy();
                    policy2.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(60); // Dictionary cache timeout
                    cache.Add(key2, value2, policy2);
                }

                string sFilter = string.Format("cate_code = {0}", _categoryCode);
                // The slice is a copy, sorted by code with only the code and name columns, so
                // callers cannot change the shared full table through it. The grids' combo settings
                // take its code as Key and its name as Value.
                DataView view = new DataView(value2, sFilter, "code", DataViewRowState.CurrentRows);
                value = view.ToTable(false, new string[] { "code", "name" });
                value.Columns["code"].ColumnName = "Key";
                value.Columns["name"].ColumnName = "Value";

                var policy1 = new CacheItemPolicy();
                cache.Add(key, value, policy1);
            }

            return value;
        }

        public static DataTable GetErrEmptyTable()
        {
            // A new empty table with two string columns, midx and msg.
            return new DataTable
            {
                Columns =
                    {
                        new DataColumn
                        (
                            "midx", typeof(string)
                        ),
                        new DataColumn
                        (
                            "msg", typeof(string)
                        )
                    }
            };
        }

        public static void SetDefaultPrinter(string sPrinterName)
        {
            // Looks the printer up through WMI by name, escaping backslashes and single quotes for
            // the WQL string, and makes the first match the default; with no match the default
            // stays as it was.
            using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer WHERE Name = '" + sPrinterName.Replace("\\", "\\\\").Replace("'", "\\'") + "'"))
            {
                foreach (ManagementObject mObj in oSearcher.Get())
                {
                    mObj.InvokeMethod("SetDefaultPrinter", null);
                    break;
                }
            }
        }

        public static bool IsValidateUniq(string _title, string _table, string _fieldName, string _fieldValue, string _sqlWhere, bool _isShowYesNoMsg)
        {
            // Returns true when the value is not yet in the table. Otherwise it either asks
            // whether to register anyway, defaulting to No, and returns true only on Yes, or shows
            // a plain notice and returns false.
            if (GVar.Db.IsUniq(_table, _fieldName, _fieldValue, _sqlWhere ,false))
                return true;

            if(_isShowYesNoMsg)
            {
                if (MessageBox.Show(string.Format("「{0}」는 이미 등록된 {1}입니다. 그래도 등록하시겠습니까?", _fieldValue, _title),
                    string.Format("동일 {0} 발견", _title),
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    return true;
            }
            else
            {
                MessageBox.Show(string.Format("「{0}」는 이미 등록된 {1}입니다.", _fieldValue, _title),
                    string.Format("동일 {0} 발견", _title));
            }

            return false;
        }

        public static bool IsValidateUniq(string _title, string _table, string _fieldName, Control _ctlFieldValue, string _sqlWhere, bool _isShowYesNoMsg)
        {
            return false;
        }

        public static void ExceptionCommon(Exception _ex, bool _isShowMessageBox = true, string _messageBoxCaption = "")
        {
            // Shows the message with the throwing method's declaring type and signature and the
            // exception source; when _isShowMessageBox is false nothing happens.
            if (_isShowMessageBox)
            {
                MessageBox.Show(_ex.Message 
                    + string.Format("\n\nTargetSite: {0}.{1}", _ex.TargetSite.DeclaringType, _ex.TargetSite)
                    + string.Format("\nSource: {0}", _ex.Source),
                    _messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public static void ExceptionCommon(Exception _ex, string _messageBoxCaption)
        {
            ExceptionCommon(_ex, true, _messageBoxCaption);
        }

        public static void ComboHideDataInit(ComboBox _cmb, int _defaultSelectedIndex = 1)
        {
            // Index 0 includes hidden records, 1 excludes them and 2 shows only them; index 1 is
            // selected unless the caller passes another.
            _cmb.Items.Clear();
            _cmb.Items.Add("숨김 자료 포함");
            _cmb.Items.Add("숨김 자료 제외");
            _cmb.Items.Add("숨김 자료만");
            _cmb.SelectedIndex = _defaultSelectedIndex;
        }

        /// <summary>
        /// 부품 그리드의 칼럼 FieldName
        /// </summary>
        public static class DGridCol_Product
        {
            public const string pcode = "pcode";
            public const string name = "name";
            public const string qty = "qty";
        }
    }
}
