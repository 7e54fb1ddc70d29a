/*
 * Defines the nested types that the partial sale save control uses: a parameter object for opening
 * a sale, a tax issue status enum that backs the private status field, and an enum for the repair
 * line type.
 */
namespace Fenvonix
{
    #region using

    using System;
    using System.Windows.Controls;
    using System.Windows;
    using DevExpress.XtraPrinting;
    using DevExpress.Xpf.Printing;
    using ZalneVia.DB;

    using Fenvonix.Modules;
    using Fenvonix.UserControls;
    using System.ComponentModel;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.Editors;

    #endregion

    /// <summary>
    /// SaleSaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {
        #region 필드
        
        /// <summary>
        /// Starts at NONE (0) for each new control instance.
        /// </summary>
        private TaxIssuedType m_taxIssuedStatus = TaxIssuedType.NONE;

        #endregion

        #region 객체

        /// <summary>
        /// The constructor gives every property a defined value: -1 for the two Int32 indexes, 0
        /// for the car code and empty strings rather than null for the two text values.
        /// </summary>
        public class Params
        {
            public Int32 MasterIdx { get; set; }
            public Int32 ActiveDetailSeq { get; set; }
            public String DealYearMonth { get; set; }
            public Int32 CustomerCarCode { get; set; }
            public String CustomerCarName { get; set; }

            public Params() 
            { 
                MasterIdx = -1;
                ActiveDetailSeq = -1;
                DealYearMonth = String.Empty;
                CustomerCarCode = 0;
                CustomerCarName = String.Empty;
            }
        }

        /// <summary>
        /// The explicit int values run from 0 to 2, so the states can be compared or stored as
        /// plain numbers.
        /// </summary>
        private enum TaxIssuedType : int
        {
            NONE = 0,
            PART_ISSUED = 1,
            ALL_ISSUED = 2,
        }

        /// <summary>
        /// 정비내역(sale_d.slip_type) 구분: 0 정비중, 1 정비완료(완료일자와 연동)
        /// </summary>
        private enum FixSaleType : sbyte
        {
            MAIN_FIX = 0,
            UNRELATED_FIX = 1,
        }

        #endregion
    }
}
