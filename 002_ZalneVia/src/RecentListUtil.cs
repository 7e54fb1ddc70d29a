using System;
using System.Collections.Generic;

namespace ZalneVia
{
    /// <summary>
    /// 최근 사용 목록(최근 로그인 ID 등)을 관리하는 함수모음.
    /// 목록은 설정에 '|' 로 이은 문자열 하나로 저장한다.
    /// </summary>
    public static class RecentListUtil
    {
        /// <summary>
        /// 목록에 보관하는 최대 항목 수
        /// </summary>
        public const int MAX_COUNT = 10;

        const char SEPARATOR = '|';

        /// <summary>
        /// 저장된 문자열을 목록으로 만든다.
        /// </summary>
        public static List<string> LoadList(string _saved)
        {
            List<string> list = new List<string>();

            if (string.IsNullOrEmpty(_saved))
                return list;

            foreach (string item in _saved.Split(new char[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!list.Contains(item) && list.Count < MAX_COUNT)
                    list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// 항목을 목록의 맨 앞에 넣는다. 이미 있으면 맨 앞으로 옮기고, 최대 항목 수를 넘는 뒤쪽 항목은 버린다.
        /// </summary>
        public static void Insert(List<string> _list, string _item)
        {
            if (_list == null || string.IsNullOrWhiteSpace(_item))
                return;

            _item = _item.Trim();
            _list.Remove(_item);
            _list.Insert(0, _item);

            if (_list.Count > MAX_COUNT)
                _list.RemoveRange(MAX_COUNT, _list.Count - MAX_COUNT);
        }

        /// <summary>
        /// 목록을 저장할 문자열로 만든다.
        /// </summary>
        public static string GetString(List<string> _list)
        {
            if (_list == null)
                return string.Empty;

            return string.Join(SEPARATOR.ToString(), _list);
        }
    }
}
