/*
 * Provides find-box support for a cash-book sub-code. DataFind opens CashBookSubCodeFindWindow and
 * takes the code and the subname column from the picked row. Looking up a name by code returns the
 * fixed text "unknown" for any input.
 */
using ZalneVia.DB;
using System.Data;
using Fenvonix.Properties;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;
using System.Windows;
using ZalneVia;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 경비관리 상세    
    /// </summary>
    // 1. 테이블명 선언

    class CashBookSubCodeTable : TableBase
    {
        private const string TABLE_NAME = "";
        private const string CODE_FIELD = "code";

        // 2. 컨스트럭터 선언
        public CashBookSubCodeTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, false)
        {
        }


        public static string GetName(string _code, Database _db)
        {
            // Both arguments are ignored and no query runs.
            return "unknown";
        }

        // BaseBoxEditText에서 IFindBox를 상속받아 FindBox 형식으로 등록해주면 됨.
        internal class DataFind : IFindBox
        {
            public Fenvonix.BaseClasses.FindWindowParamsBase GetFindParams()
            {
                return new CashBookSubCodeFindWindow.Params("");
            }

            public Window GetFindWindow(object _parms)
            {
                return new CashBookSubCodeFindWindow(_parms);
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return CashBookSubCodeTable.GetName(_code, _db);
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[CODE_FIELD].ToString();
                // The display name comes from the subname column, unlike CashBookAccountsTable,
                // which reads name.
                _name = _dtRow["subname"].ToString();
            }
        }
    }
}
