/*
 * Table object for the product purchase-code lookup. Its DataFind opens ProductBuyCodeFindWindow
 * with empty parameters and reports the picked row's ccode and comp_name as code and name. Looking
 * up a name by code runs no query: GetName returns "unknown" for every code.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.BaseClasses;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    class ProductBuyCodeTable : TableBase
    {

        private const string TABLE_NAME = "";
        private const string CODE_FIELD = "ccode";

        #region find기능입니다.
        public static string GetName(string _code, Database _db)
        {
            return "unknown";
        }

        internal class DataFind : IFindBox
        {
            public Window GetFindWindow(object _parms)
            {
                return new ProductBuyCodeFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new ProductBuyCodeFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                // CODE_FIELD is ccode here, while ProductBuyTable.DataFind reads "code" and "name"
                // from the same window's rows.
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["comp_name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }
        }
        #endregion

        public ProductBuyCodeTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD)
        {
        }
    }
}
