// Stand-in for DevExpress WPF 15.2 (DevExpress.Utils.Localization.XtraLocalizer<T>): not served by any registry here.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Localization
{
    /// <summary>
    /// Holds the user-visible texts of one part of the controls, one per string id. A derived
    /// localizer fills its table in PopulateStringTable with AddString; Active is the localizer
    /// whose texts the controls show.
    /// </summary>
    public abstract class XtraLocalizer<T> where T : struct
    {
        private static XtraLocalizer<T> s_active;
        private Dictionary<T, string> m_table;

        public static XtraLocalizer<T> Active
        {
            get { return s_active; }
            set { s_active = value; }
        }

        /// <summary>The text of the id from the active localizer, or the id's own name when none is set.</summary>
        public static string GetText(T id)
        {
            return s_active != null ? s_active.GetLocalizedString(id) : id.ToString();
        }

        public virtual string GetLocalizedString(T id)
        {
            if (m_table == null)
            {
                m_table = new Dictionary<T, string>();
                PopulateStringTable();
            }
            string text;
            return m_table.TryGetValue(id, out text) ? text : id.ToString();
        }

        protected virtual void PopulateStringTable()
        {
        }

        protected void AddString(T id, string str)
        {
            m_table[id] = str;
        }
    }
}
