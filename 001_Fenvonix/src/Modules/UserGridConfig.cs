/*
 * Keeps one user's grid layout XML strings for one menu, keyed by grid name and read from
 * user_grid_config with the menu filter applied in SQL. Layouts are stored as compressed Base64
 * text and expanded on load. The dictionary is cached without expiry under a per-class, per-user,
 * per-menu key, so instances for the same user and menu share it. GetValue reads the dictionary,
 * while SetValue and DeleteKey change the dictionary, then the table row, then store the cache
 * entry again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.Modules
{
    public class UserGridConfig : IConfigManager
    {
        readonly string m_cacheKey;
        Database m_db;
        int m_userCode;
        /// <summary>
        /// Public, unlike the other fields, and returned by GetID.
        /// </summary>
        public string m_menuName;
        Dictionary<string, string> mDict;
        bool m_IsLastValueDefault;

        public UserGridConfig(Database _db, int _userCode, string _menuName)
        {
            m_db = _db;
            m_userCode = _userCode;
            m_menuName = _menuName;

            m_cacheKey = String.Format("{0}.{1}.{2}", GetType().Name, _userCode, _menuName);

            LoadConfig();
        }

        public string GetID()
        {
            return m_menuName;
        }

        void LoadConfig()
        {
            string _tmpGridName = string.Empty;
            string _tmpLayoutXml = string.Empty;
            ObjectCache _cache = MemoryCache.Default;

            mDict = _cache[m_cacheKey] as Dictionary<string, string>;

            // 캐시된 정보가 없으면 진행
            if (mDict == null)
            {
                // Grid의 Layout 정보 저장용 List
                mDict = new Dictionary<string,string>();

                string _sql = String.Format("SELECT grid_name, layout_xml FROM user_grid_config" +
                                            " WHERE user_code = {0} AND menu_name = '{1}'",
                                            m_userCode, m_db.AddSlashes(m_menuName));

                // DB에서 Layout Data 가져오기
                DataTable _gridConfigData = m_db.GetDataTable(_sql, true, false);

                // 배열 데이터를 순회하여 리스트에 Key값(GridName), Value(Layout Data) 입력
                foreach (DataRow row in _gridConfigData.Rows)
                {
                    _tmpGridName = row["grid_name"].ToString();
                    _tmpLayoutXml = row["layout_xml"].ToString();
                    // Empty stored layouts stay empty and are not decompressed.
                    if (_tmpLayoutXml != string.Empty)
                    {
                        // A stored value of 65535 characters or more is replaced with an empty
                        // layout instead of being decompressed.
                        if (_tmpLayoutXml.Length >= 65535)
                        {
                            _tmpLayoutXml = string.Empty;
                        }
                        else
                        {
                            _tmpLayoutXml = CompressUtil.UnZipFromBase64String(_tmpLayoutXml);
                        }
                    }
                    // A duplicate grid_name row would make Add throw.
                    mDict.Add(_tmpGridName, _tmpLayoutXml);
                }

                // The rows have already been copied into the dictionary, so the table is released
                // here.
                _gridConfigData.Dispose();

                CacheItemPolicy dataPolicy = new CacheItemPolicy();
                // Add keeps an existing entry if another instance cached the same key first.
                _cache.Add(m_cacheKey, mDict, dataPolicy);
            }
        }

        void SaveConfigOneItem(string _gridName, string _layoutXml)
        {
            // The 65535 limit applies to the compressed Base64 length. An oversized result is
            // saved as empty while the dictionary keeps the full XML, so the layout lasts only
            // until the cache entry is rebuilt from the table.
            string _zipFile = _layoutXml == string.Empty ? string.Empty : CompressUtil.ZipToBase64String(_layoutXml);
            if (_zipFile.Length >= 65535)
            {
                _zipFile = string.Empty;
            }
            StringBuilder _sql = new StringBuilder();

            _sql.Append("INSERT INTO user_grid_config (");
            _sql.Append("user_code, menu_name, grid_name, layout_xml");
            _sql.Append(") VALUES (");
            _sql.AppendFormat(" {0}", m_userCode);
            _sql.AppendFormat(", '{0}'", m_db.AddSlashes(m_menuName));
            _sql.AppendFormat(", '{0}'", m_db.AddSlashes(_gridName));
            _sql.AppendFormat(", '{0}'", _zipFile);
            _sql.AppendFormat(")");
            // Upsert: a collision on a unique key overwrites layout_xml of the existing row.
            _sql.AppendFormat(" ON DUPLICATE KEY UPDATE");
            _sql.AppendFormat(" layout_xml = '{0}'", _zipFile);

            m_db.ExecuteNonQuery(_sql.ToString());
        }

        public string GetValue(string _gridName, string _defaultLayoutXml)
        {
            m_IsLastValueDefault = true;

            string _layoutXml;

            // A missing grid gets the default layout in the dictionary only. Example:
            // GetValue("g1", A) adds A; a later SetValue("g1", A) finds an equal value and returns
            // true without saving a row.
            if (mDict.TryGetValue(_gridName , out _layoutXml) == false)
            {
                mDict.Add(_gridName, _defaultLayoutXml);
                return _defaultLayoutXml;
            }

            // Counts as default only when the cached layout equals the default given on this call.
            m_IsLastValueDefault = _layoutXml == _defaultLayoutXml;
            return _layoutXml;
        }

        public bool SetValue(string _gridName, string _layoutXml)
        {
            try
            {
                string _value;

                if (mDict.TryGetValue(_gridName, out _value) == false)
                {
                    mDict.Add(_gridName, _layoutXml);
                    SaveConfigOneItem(_gridName, _layoutXml);

                }
                else
                {
                    // Unchanged layouts skip both the save and the cache update.
                    if (_value != _layoutXml)
                    {
                        // The dictionary is updated before the save. If the save throws, the new
                        // layout stays in memory and a message box is shown before returning
                        // false.
                        mDict[_gridName] = _layoutXml;
                        SaveConfigOneItem(_gridName, _layoutXml);
                    }
                    else
                    {
                        return true;
                    }
                }
                UpdateCacheValue();

                return true;
            }

            catch (Exception _e)
            {
                System.Windows.MessageBox.Show(_e.Message, "SetValue");
                return false;
            }
        }

        void DeleteConfigOneItem(string _gridName)
        {
            StringBuilder _sql = new StringBuilder();

            _sql.Append("DELETE FROM user_grid_config");
            _sql.AppendFormat(" WHERE user_code = {0}", m_userCode);
            _sql.AppendFormat(" AND menu_name = '{0}'", m_db.AddSlashes(m_menuName));
            _sql.AppendFormat(" AND grid_name = '{0}'", m_db.AddSlashes(_gridName));

            m_db.ExecuteNonQuery(_sql.ToString());
        }

        public void DeleteKey(string _gridName)
        {
            try
            {
                // Grids absent from the dictionary are left in the table.
                if (mDict.ContainsKey(_gridName) == false)
                {
                    return;
                }

                mDict.Remove(_gridName);
                DeleteConfigOneItem(_gridName);
                UpdateCacheValue();
            }
            catch (Exception _e)
            {
                System.Windows.MessageBox.Show(_e.Message, "DeleteKey");
            }
        }

        void UpdateCacheValue()
        {
            MemoryCache _cache = MemoryCache.Default;

            CacheItemPolicy _policy = new CacheItemPolicy();
            // Set stores the same dictionary again with no expiry, re-creating the entry if it was
            // evicted.
            _cache.Set(m_cacheKey, mDict, _policy);
        }

        public bool IsLastValueDefault()
        {
            return m_IsLastValueDefault;
        }
    }
}
