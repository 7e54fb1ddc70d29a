/*
 * Wraps the report preview model so that each print records its outcome in bPrintResult and closes
 * the owning preview window. The dialog print stores the dialog's answer. The direct print either
 * prints the shown report, or prints the two extra reports to their named printers through
 * short-lived models of this class, each printed with Direct and then disposed.
 */
using System;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports;
using DevExpress.XtraPrinting.Preview;
using ZalneVia;
using DevExpress.Xpf.Utils;
using System.Windows;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.BarCode;

namespace MjWpfControls
{
    public class MjXtraReportPreviewModel : XtraReportPreviewModel
    {
        DocumentPreviewWindow m_dp;
        XtraReport mReports;
        XtraReport mReports2;

        /// <summary>
        /// Every constructor sets this to false; after a print, the caller reads it to learn
        /// whether printing went through.
        /// </summary>
        public bool bPrintResult { get; set; }

        /// <summary>
        /// These are the printer names for mReports and mReports2; an empty name skips that report.
        /// </summary>
        string m_sPrint1 = "";
        string m_sPrint2 = "";

        public MjXtraReportPreviewModel(IReport report, DocumentPreviewWindow dp)
            : base(report)
        {
            this.bPrintResult = false;
            m_dp = dp;
        }

        public MjXtraReportPreviewModel(IReport report, DocumentPreviewWindow dp, XtraReport xtraReport = null, XtraReport xtraReport2 = null, string sPrint1 = "", string sPrint2 = "")
            : base(report)
        {
            this.bPrintResult = false;
            m_dp = dp;
            mReports = xtraReport;
            mReports2 = xtraReport2;
            m_sPrint1 = sPrint1;
            m_sPrint2 = sPrint2;
        }

        public MjXtraReportPreviewModel(IReport report) : base(report) { this.bPrintResult = false; }

        /// <summary>
        /// Exposes the base direct print so the helper models below can print to a named printer.
        /// </summary>
        public void Direct(string sPrint1)
        {
            base.PrintDirect(sPrint1);
        }
        protected override void Print(object parameter)
        {
            // The window closes only when the dialog returns true.
            this.bPrintResult = PrintDialog().Value;
            if (bPrintResult && m_dp != null)
                m_dp.Close();
        }

        protected override void PrintDirect(object parameter)
        {
            try
            {
                // The shown report is printed only when both names are empty; with just m_sPrint1
                // set, only mReports is printed.
                if (m_sPrint1 == "" && m_sPrint2 == "")
                    base.PrintDirect(parameter);

                if (m_sPrint1 != "")
                {
                    MjXtraReportPreviewModel xtraReportPreviewModel = new MjXtraReportPreviewModel(mReports);
                    xtraReportPreviewModel.Direct(m_sPrint1);
                    xtraReportPreviewModel.Dispose();
                }

                if (m_sPrint2 != "")
                {
                    MjXtraReportPreviewModel xtraReportPreviewModel = new MjXtraReportPreviewModel(mReports2);
                    xtraReportPreviewModel.Direct(m_sPrint2);
                    xtraReportPreviewModel.Dispose();
                }

                bPrintResult = true;
                if (m_dp != null)
                    m_dp.Close();
            }
            catch(Exception)
            {
                // Any failure marks the print as failed but still closes the window.
                bPrintResult = false;
                if (m_dp != null)
                    m_dp.Close();
            }
            
        }
    }
}
