/*
 * Keeps string settings in a dictionary that mirrors one XML file. The constructor reads the file
 * once, every read after that comes only from the dictionary, and every change rewrites the whole
 * file from it. GetValue records whether its result matched the caller's default, and
 * IsLastValueDefault reports that until the next GetValue call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZalneVia
{
    /// <summary>
    /// 설정값을 XML 파일 하나에 키/값으로 저장하는 설정 저장소.
    /// 파일은 생성할 때 읽고, 값이 바뀔 때마다 바로 파일에 쓴다.
    /// <code>
    /// &lt;config&gt;
    ///   &lt;item key="WindowWidth" value="800" /&gt;
    /// &lt;/config&gt;
    /// </code>
    /// </summary>
    public class XmlConfig : IConfigManager
    {
        readonly string m_filePath;
        readonly Dictionary<string, string> m_dict = new Dictionary<string, string>();
        /// <summary>
        /// Starts true, so IsLastValueDefault answers true before any GetValue call.
        /// </summary>
        bool m_IsLastValueDefault = true;

        /// <param name="_filePath">설정 파일 경로 (없으면 처음 저장할 때 만든다)</param>
        public XmlConfig(string _filePath)
        {
            m_filePath = _filePath;
            Load();
        }

        /// <summary>
        /// 설정 파일의 이름(확장자 제외)이 설정 ID 이다.
        /// </summary>
        public string GetID()
        {
            return Path.GetFileNameWithoutExtension(m_filePath);
        }

        public string GetValue(string _key, string _defaultValue = "")
        {
            string _value;

            if (m_dict.TryGetValue(_key, out _value) == false)
            {
                m_IsLastValueDefault = true;
                return _defaultValue;
            }

            // A stored value equal to the default also counts as default: with "800" stored and a
            // default of "800", the flag is true.
            m_IsLastValueDefault = _value == _defaultValue;
            return _value;
        }

        public bool SetValue(string _key, string _value)
        {
            string _oldValue;

            // An unchanged value skips the file write and reports success.
            if (m_dict.TryGetValue(_key, out _oldValue) && _oldValue == _value)
                return true;

            // Null is stored as an empty string, so a later GetValue returns "" rather than the
            // default. If Save fails, the dictionary keeps the new value but the file does not.
            m_dict[_key] = _value ?? string.Empty;
            return Save();
        }

        public bool IsLastValueDefault()
        {
            return m_IsLastValueDefault;
        }

        public void DeleteKey(string _key)
        {
            if (m_dict.Remove(_key))
                Save();
        }

        // 파일이 없거나 읽을 수 없으면 빈 설정으로 시작한다.
        void Load()
        {
            if (!File.Exists(m_filePath))
                return;

            try
            {
                XmlDocument _doc = new XmlDocument();
                _doc.Load(m_filePath);

                foreach (XmlElement _item in _doc.SelectNodes("/config/item"))
                {
                    // A later item with the same key overwrites an earlier one. A missing
                    // attribute reads as an empty string.
                    m_dict[_item.GetAttribute("key")] = _item.GetAttribute("value");
                }
            }
            catch (XmlException)
            {
                // Items read before the parse error are dropped, so a malformed file behaves like
                // no file.
                m_dict.Clear();
            }
        }

        bool Save()
        {
            try
            {
                XmlDocument _doc = new XmlDocument();
                _doc.AppendChild(_doc.CreateXmlDeclaration("1.0", "utf-8", null));
                XmlElement _root = _doc.CreateElement("config");
                _doc.AppendChild(_root);

                foreach (KeyValuePair<string, string> _pair in m_dict)
                {
                    XmlElement _item = _doc.CreateElement("item");
                    _item.SetAttribute("key", _pair.Key);
                    _item.SetAttribute("value", _pair.Value);
                    _root.AppendChild(_item);
                }

                // Overwrites the file and creates it if it is missing. Any failure comes back as
                // false rather than as an exception.
                _doc.Save(m_filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
