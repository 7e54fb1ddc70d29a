/*
 * Keeps one user's key/value settings for one menu, loaded from the user_config table and written
 * back row by row. Loading goes through MemoryCache at two levels. All rows for the user are
 * cached for 60 minutes, and the menu's dictionary is cached without expiry, so instances for the
 * same user and menu share one dictionary object. GetValue reads only the dictionary; SetValue and
 * DeleteKey change the dictionary, then the table, then store the dictionary in the cache again.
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
    public class UserConfig : IConfigManager
    {
        readonly string m_cacheKey;
        Database m_db;
        int m_userCode;
        string m_menuName;
        Dictionary<string, string> mDict;
        bool m_IsLastValueDefault;

        public UserConfig(Database _db, int _userCode, string _menuName)
        {
            m_db = _db;
            m_userCode = _userCode;
            m_menuName = _menuName;

            // Example: user 7 and menu "Order" give the key UserConfig.7.Order.
            m_cacheKey = String.Format("{0}.{1}.{2}", GetType().Name, _userCode, _menuName);

            LoadConfig();
        }

        public string GetID()
        {
            return m_menuName;
        }

        void LoadConfig()
        {
            ObjectCache _cache = MemoryCache.Default;

            mDict = _cache[m_cacheKey] as Dictionary<string, string>;

            if (mDict == null)
            {
                // One query per user serves all of that user's menus; SetValue and DeleteKey do
                // not update this cached table.
                string _configDataCacheKey = String.Format("{0}.{1}", GetType().Name, m_userCode);

                DataTable _configDataTable = _cache[_configDataCacheKey] as DataTable;

                if (_configDataTable == null)
                {
                    string _sql;

                    _sql = String.Format("SELECT menu_name, config_key, config_val FROM user_config WHERE user_code = {0}",
                                                        m_userCode);

                    _configDataTable = m_db.GetDataTable(_sql, true, false);

                    CacheItemPolicy _policy = new CacheItemPolicy();
                    _policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(60);
                    // Add leaves an existing entry in place if another instance stored the same
                    // key first.
                    _cache.Add(_configDataCacheKey, _configDataTable, _policy);
                }

                mDict = new Dictionary<string, string>();

                // Rows for this menu are picked from the cached table in memory; two rows with the
                // same config_key for one menu would make Add throw.
                foreach (DataRow _dataRow in _configDataTable.Select(String.Format("menu_name = '{0}'", m_menuName)))
                {
                    mDict.Add(_dataRow["config_key"].ToString(), _dataRow["config_val"].ToString());
                }

                CacheItemPolicy dataPolicy = new CacheItemPolicy();
                // No expiration is set, so the menu dictionary stays until it is evicted or
                // replaced by UpdateCacheValue.
                _cache.Add(m_cacheKey, mDict, dataPolicy);
            }
        }

        void SaveConfigOneItem(string _configKey, string _configValue)
        {
            StringBuilder _sql = new StringBuilder();

            _sql.Append("INSERT INTO user_config (");
            _sql.Append("user_code, menu_name, config_key, config_val");
            _sql.Append(") VALUES (");
            _sql.AppendFormat(" {0}", m_userCode);
            _sql.AppendFormat(", '{0}'", m_db.AddSlashes(m_menuName));
            _sql.AppendFormat(", '{0}'", m_db.AddSlashes(_configKey));
            _sql.AppendFormat(", '{0}'", m_db.AddSlashes(_configValue));
            _sql.AppendFormat(")");
            // Upsert: when the insert collides with a unique key, config_val of the existing row
            // is overwritten.
            _sql.AppendFormat(" ON DUPLICATE KEY UPDATE");
            _sql.AppendFormat(" config_val = '{0}'", m_db.AddSlashes(_configValue));

            m_db.ExecuteNonQuery(_sql.ToString());
        }

        public string GetValue(string _configKey, string _defaultValue)
        {
            m_IsLastValueDefault = true;

            string _configValue;
           
            // A missing key gets the default stored in the dictionary only, not in the table.
            // Example: GetValue("w","100") adds "100"; a later GetValue("w","120") returns "100"
            // as non-default; SetValue("w","100") then finds an equal value and returns true
            // without writing a row.
            if (mDict.TryGetValue(_configKey, out _configValue) == false)
            {
                mDict.Add(_configKey, _defaultValue);
                return _defaultValue;
            }

            // Counts as default only when the stored value equals the default passed on this call.
            m_IsLastValueDefault = _configValue == _defaultValue;
            return _configValue;
        }

        public bool SetValue(string _configKey, string _configValue)
        {
            try
            {
                string _value;

                if (mDict.TryGetValue(_configKey, out _value) == false)
                {
                    mDict.Add(_configKey, _configValue);
                    SaveConfigOneItem(_configKey, _configValue);
                }
                else
                {
                    // The dictionary changes before the database write. If the write throws, the
                    // new value stays in memory and the method returns false after showing a
                    // message box.
                    if (_value != _configValue)
                    {
                        mDict[_configKey] = _configValue;
                        SaveConfigOneItem(_configKey, _configValue);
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

        void DeleteConfigOneItem(string _configKey)
        {
            StringBuilder _sql = new StringBuilder();

            _sql.Append("DELETE FROM user_config");
            _sql.AppendFormat(" WHERE user_code = {0}", m_userCode);
            _sql.AppendFormat(" AND menu_name = '{0}'", m_db.AddSlashes(m_menuName));
            _sql.AppendFormat(" AND config_key = '{0}'", m_db.AddSlashes(_configKey));

            m_db.ExecuteNonQuery(_sql.ToString());
        }

        public void DeleteKey(string _configKey)
        {
            try
            {
                // Keys absent from the dictionary are not deleted from the table.
                if (mDict.ContainsKey(_configKey) == false)
                {
                    return;
                }

                mDict.Remove(_configKey);
                DeleteConfigOneItem(_configKey);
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
            // Set overwrites or re-creates the entry with no expiry; the cached object is normally
            // this same dictionary.
            _cache.Set(m_cacheKey, mDict, _policy);
        }

        public bool IsLastValueDefault()
        {
            return m_IsLastValueDefault;
        }
    }
}
