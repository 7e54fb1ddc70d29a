using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalneVia;
using ZalneVia.DB;

namespace MjWpfForms
{
    /// <summary>
    /// 검색 설정: 화면의 검색어가 어느 필드에서 찾아질지를 사용자가 고르는 창.
    /// 화면은 AddA(문자 필드)/AddN(숫자 필드)로 필드를 등록하고, LoadRecentSetting()으로 최종 선택을
    /// 불러온 뒤, 조회할 때 GetSQL(검색어)로 WHERE 조건(선택된 필드들의 OR)을 받는다.
    /// </summary>
    public partial class FindSetupWindow : Window
    {
        /// <summary>
        /// 필드와 검색어의 비교 방법
        /// </summary>
        public enum OperatorType
        {
            // 포함 (LIKE '%검색어%')
            LIKE, Like, AllLike, Both, BOTH_LIKE, LIKE_BOTH, Contain, Contains, CONTAIN, CONTAIN_STRING,
            LIKE_SUM, LIKE_W, LIKE0, LIKEif, LIKE_LRB_A, Text, TEXT, TYPING, SOUND, OPERATOR, ALL, Auto, AUTO,
            // 숫자는 일치, 문자는 포함
            equal_or_contain,
            // 시작 (LIKE '검색어%')
            RightLike, STARTWITH, STARTS, STARTS_WITH, STARTS_WIDTH, LIKE_RIGHT, LIKE_AFTER, LIKE_RRB_N, NOT_RL,
            // 일치 (= 검색어)
            EQUAL, EQUAL_TO, Equal, EqualTo, Equals, equal, MATCH, INT, NUMBER, NUMERIC, NumberStr, Statement, _IN,
            // 숫자 비교: 검색어 앞에 >=, <=, >, <, = 를 붙일 수 있다 (없으면 일치)
            EqualAndMoreAndLess
        }

        private enum CompareKind { Contains, StartsWith, Equal, Compare }

        private class FindField
        {
            public string Field;
            public string Caption;
            public OperatorType Operator;
            public bool IsNumeric;
            public bool IsSelected;
            public CheckBox Check;
        }

        private readonly Database.DbTypes m_dbKind;
        private readonly IConfigManager m_cfg;
        private readonly List<FindField> m_fields = new List<FindField>();
        private bool m_isShowing;

        public FindSetupWindow(Database.DbTypes dbKind, IConfigManager cfg)
        {
            InitializeComponent();
            m_dbKind = dbKind;
            m_cfg = cfg;
        }

        /// <summary>
        /// 문자 필드 등록
        /// </summary>
        public void AddA(string field, string caption, OperatorType op = OperatorType.LIKE, bool isSelected = true)
        {
            Add(field, caption, op, isSelected, false);
        }

        /// <summary>
        /// 숫자 필드 등록 (검색어가 숫자일 때만 조건에 들어간다)
        /// </summary>
        public void AddN(string field, string caption, OperatorType op = OperatorType.EQUAL, bool isSelected = true)
        {
            Add(field, caption, op, isSelected, true);
        }

        private void Add(string field, string caption, OperatorType op, bool isSelected, bool isNumeric)
        {
            FindField f = new FindField { Field = field, Caption = caption, Operator = op, IsNumeric = isNumeric, IsSelected = isSelected };
            f.Check = new CheckBox { Content = caption, IsChecked = isSelected, Margin = new Thickness(0, 2, 0, 2) };
            m_fields.Add(f);
            pnlFields.Children.Add(f.Check);
        }

        /// <summary>
        /// 사용자가 마지막으로 고른 검색 필드를 불러온다 (없으면 등록할 때의 기본값)
        /// </summary>
        public void LoadRecentSetting()
        {
            if (m_cfg == null)
                return;
            foreach (FindField f in m_fields)
            {
                f.IsSelected = m_cfg.GetValue(f.Field, f.IsSelected ? "1" : "0") == "1";
                f.Check.IsChecked = f.IsSelected;
            }
        }

        /// <summary>
        /// 선택된 검색 필드 수
        /// </summary>
        public int SelCount()
        {
            int cnt = 0;
            foreach (FindField f in m_fields)
                if (f.IsSelected) cnt++;
            return cnt;
        }

        /// <summary>
        /// 선택된 필드들에서 검색어를 찾는 조건. "(필드 조건) OR (필드 조건) ..."
        /// </summary>
        /// <param name="findText">검색어</param>
        /// <param name="isIgnoreSpace">공백무시: 필드와 검색어의 공백을 빼고 비교한다</param>
        /// <param name="isSpaceCut">띄어쓰기로 구분: 검색어를 띄어쓰기로 나눠 모든 낱말이 맞아야 한다</param>
        public string GetSQL(string findText, bool isIgnoreSpace = false, bool isSpaceCut = false)
        {
            string text = (findText ?? string.Empty).Trim();
            List<string> words = new List<string>();
            if (isSpaceCut)
                words.AddRange(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (words.Count == 0)
                words.Add(text);

            List<string> terms = new List<string>();
            foreach (FindField f in m_fields)
            {
                if (!f.IsSelected)
                    continue;
                List<string> conds = new List<string>();
                foreach (string w in words)
                {
                    string cond = GetCondition(f, w, isIgnoreSpace);
                    if (cond != null)
                        conds.Add(cond);
                }
                if (conds.Count == words.Count && conds.Count > 0)
                    terms.Add("(" + string.Join(" AND ", conds) + ")");
            }
            // 검색어에 맞는 필드가 하나도 없으면 아무것도 찾지 않는다.
            if (terms.Count == 0)
                return "1=0";
            return string.Join(" OR ", terms);
        }

        private static CompareKind GetKind(FindField f)
        {
            switch (f.Operator)
            {
                case OperatorType.RightLike: case OperatorType.STARTWITH: case OperatorType.STARTS:
                case OperatorType.STARTS_WITH: case OperatorType.STARTS_WIDTH: case OperatorType.LIKE_RIGHT:
                case OperatorType.LIKE_AFTER: case OperatorType.LIKE_RRB_N: case OperatorType.NOT_RL:
                    return CompareKind.StartsWith;
                case OperatorType.EQUAL: case OperatorType.EQUAL_TO: case OperatorType.Equal: case OperatorType.EqualTo:
                case OperatorType.Equals: case OperatorType.equal: case OperatorType.INT:
                case OperatorType.NUMBER: case OperatorType.NUMERIC: case OperatorType.NumberStr: case OperatorType.Statement:
                case OperatorType._IN:
                    return CompareKind.Equal;
                case OperatorType.EqualAndMoreAndLess:
                    return CompareKind.Compare;
                case OperatorType.equal_or_contain:
                    return f.IsNumeric ? CompareKind.Equal : CompareKind.Contains;
                default:
                    return CompareKind.Contains;
            }
        }

        private string GetCondition(FindField f, string word, bool isIgnoreSpace)
        {
            CompareKind kind = GetKind(f);
            if (f.IsNumeric)
            {
                string op = "=";
                string num = word.Replace(",", "");
                if (kind == CompareKind.Compare)
                {
                    foreach (string o in new[] { ">=", "<=", ">", "<", "=" })
                        if (num.StartsWith(o)) { op = o; num = num.Substring(o.Length).Trim(); break; }
                }
                double d;
                if (!double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return null;
                string value = d.ToString(CultureInfo.InvariantCulture);
                if (kind == CompareKind.Contains)
                    return string.Format("{0} LIKE '%{1}%'", f.Field, value);
                if (kind == CompareKind.StartsWith)
                    return string.Format("{0} LIKE '{1}%'", f.Field, value);
                return string.Format("{0} {1} {2}", f.Field, op, value);
            }

            string field = f.Field;
            if (isIgnoreSpace)
            {
                field = "REPLACE(" + field + ", ' ', '')";
                word = word.Replace(" ", "");
            }
            bool isLike = kind == CompareKind.Contains || kind == CompareKind.StartsWith;
            string v = Escape(word, isLike);
            if (kind == CompareKind.Contains)
                return string.Format("{0} LIKE '%{1}%'", field, v);
            if (kind == CompareKind.StartsWith)
                return string.Format("{0} LIKE '{1}%'", field, v);
            return string.Format("{0} = '{1}'", field, v);
        }

        /// <summary>
        /// 문자열 상수 안에 넣을 수 있게 바꾼다. MySQL은 역슬래시가 이스케이프 문자이고,
        /// LIKE 패턴에서는 한 번 더 풀리므로 두 번 이스케이프한다.
        /// </summary>
        private string Escape(string s, bool isLike)
        {
            if (m_dbKind == Database.DbTypes.MySQL)
            {
                s = s.Replace("\\", isLike ? "\\\\\\\\" : "\\\\");
                return s.Replace("'", "\\'");
            }
            return s.Replace("'", "''");
        }

        /// <summary>
        /// 검색 설정 창을 target 컨트롤 아래에 띄운다.
        /// </summary>
        public bool? ShowDialog(Control target, HorizontalAlignment align = HorizontalAlignment.Left)
        {
            foreach (FindField f in m_fields)
                f.Check.IsChecked = f.IsSelected;

            if (target != null && target.IsVisible)
            {
                Point pt = target.PointToScreen(new Point(0, target.ActualHeight));
                PresentationSource src = PresentationSource.FromVisual(target);
                if (src != null && src.CompositionTarget != null)
                    pt = src.CompositionTarget.TransformFromDevice.Transform(pt);
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double width = DesiredSize.Width;
                if (align == HorizontalAlignment.Center)
                    pt.X += (target.ActualWidth - width) / 2;
                else if (align == HorizontalAlignment.Right)
                    pt.X += target.ActualWidth - width;
                Left = pt.X;
                Top = pt.Y;
            }

            m_isShowing = true;
            try
            {
                return base.ShowDialog();
            }
            finally
            {
                m_isShowing = false;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            foreach (FindField f in m_fields)
            {
                f.IsSelected = f.Check.IsChecked == true;
                if (m_cfg != null)
                    m_cfg.SetValue(f.Field, f.IsSelected ? "1" : "0");
            }
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 창은 화면이 살아 있는 동안 다시 쓰이므로, 대화상자로 떠 있을 때 닫으면 숨기기만 한다.
        /// 화면이 Close()를 부를 때(떠 있지 않을 때) 실제로 닫힌다.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (m_isShowing)
            {
                e.Cancel = true;
                // 닫히는 중에는 숨길 수 없으므로 닫기가 취소된 뒤에 숨긴다 (숨기면 ShowDialog가 끝난다).
                Dispatcher.BeginInvoke(new Action(Hide));
            }
            base.OnClosing(e);
        }
    }
}
