/*
 * Writes stock_check rows by building SQL text and running it through m_db. DBInsert takes the
 * product, status and pattern codes, the record date and the user code as arguments, and reads the
 * quantity from the row's act_qty column and the remarks from its remarks column. DBUpdate
 * rewrites the date, quantity, remarks and updater of one row chosen by nidx. Both methods treat
 * zero affected rows as failure.
 */
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using ZalneVia.DB;
using ZalneVia;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// stock_checkテーブルのデータベースアクセス
    /// </summary>
    class StockCheckTable : TableBase
    {
        const string TABLE_NAME = "stock_check";    // テーブル名
        const string CODE_FIELD = "nidx";          // 識別コードが格納されているフィールド名

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// <param name="_db">Databaseオブジェクト</param>
        public StockCheckTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        /// <summary>
        /// ステータスングの追加
        /// </summary>
        /// <param name="_dtRow">挿入する行</param>
        /// <param name="_Usercode">ユーザーコード</param>
        /// <param name="_dealdate">記録日</param>
        /// <returns>成否</returns>
        public bool DBInsert(DataRow _dtRow, string _PCode, string _OCode, string _SCode, int _Usercode, string _dealdate, string _RCode = "-1", string _RCCode = "-1")
        {
            StringBuilder valueSB = new StringBuilder();
            StringBuilder sqlSB = new StringBuilder();
            string sql = string.Empty;

            // The nine columns listed here must match, in order, the nine InsertAppend calls
            // below. valueSB supplies everything after "VALUES (" and the closing parenthesis.
            sql = string.Format("INSERT INTO {0}(dealdate, pcode, ocode, scode, qty, remarks, data_created, data_creator, data_updater", TABLE_NAME);

            sql += " ) VALUES (";
            m_db.InsertAppendA(valueSB, _dealdate);                  // 記録日 
            m_db.InsertAppendN(valueSB, _PCode);                  // 商品コード 
            m_db.InsertAppendN(valueSB, _OCode);                  // 入出荷ステータスの識別コード 
            m_db.InsertAppendN(valueSB, _SCode);                  // パターン 
            m_db.InsertAppendN(valueSB, _dtRow["act_qty"]);       // 数量 
            // A DBNull remarks value turns into an empty string through ToString, so the column
            // receives empty text rather than NULL.
            m_db.InsertAppendA(valueSB, _dtRow["remarks"].ToString());     // 備考 
            // NOW() goes in as text through the same call as the numeric values, and the same user
            // code fills both creator and updater.
            m_db.InsertAppendN(valueSB, "NOW()");                 // データ作成日
            m_db.InsertAppendN(valueSB, _Usercode);               // データ作成者 
            m_db.InsertAppendN(valueSB, _Usercode);               // データ更新者 

            valueSB.Append(")");
            sql += valueSB.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ステータスングの修正
        /// </summary>
        /// <param name="_dtRow">更新する行</param>
        /// <param name="_nidx">識別コード</param>
        /// <param name="_Usercode">ユーザーコード</param>
        /// <param name="_dealdate">追加時間</param>
        /// <returns></returns>
        public bool DBUpdate(DataRow _dtRow, string _nidx, int _Usercode, string _dealdate)
        {
            // A non-numeric key returns false before any SQL is built, and the WHERE clause uses
            // the parsed long rather than the raw string.
            long nidx;
            if (!long.TryParse(_nidx, out nidx))
            {
                return false;
            }
            StringBuilder sqlSB = new StringBuilder();
            string sql = string.Empty;

            // 棚卸情報更新
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            // Only dealdate, qty, remarks and data_updater change; pcode, ocode and scode keep the
            // values written at insert time.
            m_db.UpdateAppendA(sqlSB, "dealdate", _dealdate);                              // 記録日
            m_db.UpdateAppendN(sqlSB, "qty", _dtRow["act_qty"]);                             // 数量
            m_db.UpdateAppendA(sqlSB, "remarks", _dtRow["remarks"].ToString());              // 備考
            m_db.UpdateAppendN(sqlSB, "data_updater", _Usercode);                          // データ更新者 

            sqlSB.AppendFormat(" WHERE nidx={0}", nidx);
            sql += sqlSB.ToString();

            // An update that matches no row with that nidx affects zero rows and so returns false.
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 行削除
        /// </summary>
        /// <param name="_code">削除するステータスの識別コード</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            return true;
        }


        /// <summary>
        /// 行挿入
        /// </summary>
        /// <param name="_dtRow">挿入する行</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;

        }

        /// <summary>
        /// 行更新
        /// </summary>
        /// <param name="_dtRow">更新する行</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }
    }
}
