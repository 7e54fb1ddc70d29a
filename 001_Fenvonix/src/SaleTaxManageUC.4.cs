namespace Fenvonix
{
    public partial class SaleTaxManageUC : MdiChildCommon, System.Windows.Markup.IComponentConnector
    {
        public enum PublishMode : int
        {
            PUBLISH = 0,
            CANCEL = 1,
            SETUP = 2,
            SEND_EMAIL = 3,
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.backPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 2:
            this.btnQuery = ((System.Windows.Controls.Button)(target));
            this.btnQuery.Click += new System.Windows.RoutedEventHandler(this.btnQuery_Click);
            return;
            case 3:
            this.btnClose = ((System.Windows.Controls.Button)(target));
            this.btnClose.Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            return;
            case 4:
            this.btnPrint = ((System.Windows.Controls.Button)(target));
            this.btnPrint.Click += new System.Windows.RoutedEventHandler(this.btnPrint_Click);
            return;
            case 5:
            this.btnSetupPrint = ((System.Windows.Controls.Button)(target));
            this.btnSetupPrint.Click += new System.Windows.RoutedEventHandler(this.btnSetupPrint_Click);
            return;
            case 6:
            this.btnDel = ((System.Windows.Controls.Button)(target));
            this.btnDel.Click += new System.Windows.RoutedEventHandler(this.btnDel_Click);
            return;
            case 7:
            this.btnExcel = ((System.Windows.Controls.Button)(target));
            this.btnExcel.Click += new System.Windows.RoutedEventHandler(this.btnExcel_Click);
            return;
            case 8:
            this.btnETaxManage_Nts = ((System.Windows.Controls.Button)(target));
            this.btnETaxManage_Nts.Click += new System.Windows.RoutedEventHandler(this.btnETaxManage_Nts_Click);
            return;
            case 9:
            this.rdoRePrn_Stand = ((System.Windows.Controls.RadioButton)(target));
            this.rdoRePrn_Stand.Click += new System.Windows.RoutedEventHandler(this.rdoRePrn_Stand_Click);
            return;
            case 10:
            this.rdoRePrn_Take = ((System.Windows.Controls.RadioButton)(target));
            this.rdoRePrn_Take.Click += new System.Windows.RoutedEventHandler(this.rdoRePrn_Take_Click);
            return;
            case 11:
            this.rdoBill_General = ((System.Windows.Controls.RadioButton)(target));
            this.rdoBill_General.Click += new System.Windows.RoutedEventHandler(this.rdoBill_General_Click);
            return;
            case 12:
            this.rdoBill_Random = ((System.Windows.Controls.RadioButton)(target));
            this.rdoBill_Random.Click += new System.Windows.RoutedEventHandler(this.rdoBill_Random_Click);
            return;
            case 13:
            this.cmbOffice = ((MjWpfControls.MjComboBox)(target));
            this.cmbOffice.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbOffice_SelectionChanged);
            return;
            case 14:
            this.dtpDate = ((MjWpfControls.MjDateTerm)(target));
            return;
            case 15:
            this.rdoVat_Total = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVat_Total.Click += new System.Windows.RoutedEventHandler(this.rdoVat_Total_Click);
            return;
            case 16:
            this.rdoVat_Tax = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVat_Tax.Click += new System.Windows.RoutedEventHandler(this.rdoVat_Tax_Click);
            return;
            case 17:
            this.rdoVat_Free = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVat_Free.Click += new System.Windows.RoutedEventHandler(this.rdoVat_Free_Click);
            return;
            case 18:
            this.rdoVat_Zero = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVat_Zero.Click += new System.Windows.RoutedEventHandler(this.rdoVat_Zero_Click);
            return;
            case 19:
            this.dcp_sn = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 20:
            this.txtTaxSn = ((MjWpfControls.MjTextBox)(target));
            return;
            case 21:
            this.txtBookNo = ((MjWpfControls.MjTextBox)(target));
            return;
            case 22:
            this.txtIsueNo = ((MjWpfControls.MjTextBox)(target));
            return;
            case 23:
            this.chkAutoSn = ((System.Windows.Controls.CheckBox)(target));
            this.chkAutoSn.Click += new System.Windows.RoutedEventHandler(this.chkAutoSn_Click);
            return;
            case 24:
            this.expander1 = ((System.Windows.Controls.Expander)(target));
            this.expander1.Collapsed += new System.Windows.RoutedEventHandler(this.expander1_Collapsed);
            this.expander1.Expanded += new System.Windows.RoutedEventHandler(this.expander1_Expanded);
            return;
            case 25:
            this.fbCustomerOffices = ((Fenvonix.UserControls.FindBox)(target));
            return;
            case 26:
            this.cmb0Skip = ((MjWpfControls.MjComboBox)(target));
            this.cmb0Skip.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmb0Skip_SelectionChanged);
            return;
            case 27:
            this.rdoPrnType_Sum = ((System.Windows.Controls.RadioButton)(target));
            this.rdoPrnType_Sum.Click += new System.Windows.RoutedEventHandler(this.rdoPrnType_Sum_Click);
            return;
            case 28:
            this.rdoPrnType_Detail = ((System.Windows.Controls.RadioButton)(target));
            this.rdoPrnType_Detail.Click += new System.Windows.RoutedEventHandler(this.rdoPrnType_Detail_Click);
            return;
            case 29:
            this.cmbCardType = ((MjWpfControls.MjComboBox)(target));
            this.cmbCardType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbCardType_SelectionChanged);
            return;
            case 30:
            this.cmbPublishType = ((MjWpfControls.MjComboBox)(target));
            this.cmbPublishType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbPublishType_SelectionChanged);
            return;
            case 31:
            this.dck_SOrder = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 32:
            this.cmbOrderType = ((MjWpfControls.MjComboBox)(target));
            this.cmbOrderType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbOrderType_SelectionChanged);
            return;
            case 33:
            this.cmbOrderIng = ((MjWpfControls.MjComboBox)(target));
            this.cmbOrderIng.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbOrderIng_SelectionChanged);
            return;
            case 34:
            this.dck_POrder = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 35:
            this.cmbOrderType_p = ((MjWpfControls.MjComboBox)(target));
            this.cmbOrderType_p.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbOrderType_p_SelectionChanged);
            return;
            case 36:
            this.cmbOrderIng_p = ((MjWpfControls.MjComboBox)(target));
            this.cmbOrderIng_p.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbOrderIng_p_SelectionChanged);
            return;
            case 37:
            this.dck_Taxptype_Stand = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 38:
            this.cmbTaxptype_Stand = ((DevExpress.Xpf.Editors.ComboBoxEdit)(target));
            return;
            case 39:
            this.dck_Taxptype_Take = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 40:
            this.cmbTaxptype_Take = ((DevExpress.Xpf.Editors.ComboBoxEdit)(target));
            return;
            case 41:
            this.chkHideGroup = ((System.Windows.Controls.CheckBox)(target));
            this.chkHideGroup.Click += new System.Windows.RoutedEventHandler(this.chkHideGroup_Click);
            return;
            case 42:
            this.rdf_1 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 43:
            this.rdf_2 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 44:
            this.dataGrid1 = ((MjWpfControls.MjDataGrid)(target));
            return;
            case 45:
            this.code = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 46:
            this.comp_sn = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 47:
            this.comp_name = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 48:
            this.ceo_name = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 49:
            this.tax_charge_email = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 50:
            this.email = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 51:
            this.addr = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 52:
            this.zipcode = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 53:
            this.biz_status = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 54:
            this.biz_item = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 55:
            this.prndate = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 56:
            this.prnsn = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 57:
            this.dealdate = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 58:
            this.pname = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 59:
            this.pname_trans = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 60:
            this.pnorm = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 61:
            this.unit = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 62:
            this.qty = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 63:
            this.price = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 64:
            this.sup_amt = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 65:
            this.vat = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 66:
            this.dc = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 67:
            this.tot_amt = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 68:
            this.cashtype = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 69:
            this.publishtype = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 70:
            this.remarks = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 71:
            this.remarks_det = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 72:
            this.etax_srvc_no = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 73:
            this.etax_appv_no = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 74:
            this.midx = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 75:
            this.data_created = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 76:
            this.data_creator = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 77:
            this.cmbColDataCreator = ((DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings)(target));
            return;
            case 78:
            this.data_updated = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 79:
            this.data_updater = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 80:
            this.cmbColDataUpdater = ((DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings)(target));
            return;
            case 81:
            this.dealym = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 82:
            this.prnsnview = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 83:
            this.taxptypenm = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 84:
            this.vattype = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 85:
            this.col_dupcheck = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 86:
            this.dataview = ((DevExpress.Xpf.Grid.TableView)(target));
            return;
            case 87:
            this.searchLimitBox = ((Fenvonix.UserControls.SearchLimitBox)(target));
            return;
            case 88:
            this.rdoGrid_Sum = ((System.Windows.Controls.RadioButton)(target));
            this.rdoGrid_Sum.Click += new System.Windows.RoutedEventHandler(this.rdoGrid_Sum_Click);
            return;
            case 89:
            this.rdoGrid_Detail = ((System.Windows.Controls.RadioButton)(target));
            this.rdoGrid_Detail.Click += new System.Windows.RoutedEventHandler(this.rdoGrid_Detail_Click);
            return;
            case 90:
            this.rdoVatType_Empty = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVatType_Empty.Click += new System.Windows.RoutedEventHandler(this.rdoVatType_Empty_Click);
            return;
            case 91:
            this.rdoVatType_In = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVatType_In.Click += new System.Windows.RoutedEventHandler(this.rdoVatType_In_Click);
            return;
            case 92:
            this.rdoVatType_Out = ((System.Windows.Controls.RadioButton)(target));
            this.rdoVatType_Out.Click += new System.Windows.RoutedEventHandler(this.rdoVatType_Out_Click);
            return;
            case 93:
            this.chkNoCompNo = ((System.Windows.Controls.CheckBox)(target));
            this.chkNoCompNo.Click += new System.Windows.RoutedEventHandler(this.chkNoCompNo_Click);
            return;
            case 94:
            this.chkNoTaxChangeYn = ((System.Windows.Controls.CheckBox)(target));
            this.chkNoTaxChangeYn.Click += new System.Windows.RoutedEventHandler(this.chkNoTaxChangeYn_Click);
            return;
            case 95:
            this.chkZeroTaxChangeYn = ((System.Windows.Controls.CheckBox)(target));
            this.chkZeroTaxChangeYn.Click += new System.Windows.RoutedEventHandler(this.chkZeroTaxChangeYn_Click);
            return;
            case 96:
            this.dataGrid1_Select = ((MjWpfControls.MjDataGrid)(target));
            this.dataGrid1_Select.CurrentColumnChanged += new DevExpress.Xpf.Grid.CurrentColumnChangedEventHandler(this.dataGrid1_Select_CurrentColumnChanged);
            this.dataGrid1_Select.SelectionChanged += new DevExpress.Xpf.Grid.GridSelectionChangedEventHandler(this.dataGrid1_Select_SelectionChanged);
            return;
            case 97:
            this.code_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 98:
            this.comp_sn_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 99:
            this.comp_name_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 100:
            this.ceo_name_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 101:
            this.email_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 102:
            this.tax_charge_email_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 103:
            this.addr_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 104:
            this.zipcode_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 105:
            this.biz_status_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 106:
            this.biz_item_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 107:
            this.dealdate_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 108:
            this.tax_name_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 109:
            this.pname_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 110:
            this.pnorm_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 111:
            this.unit_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 112:
            this.qty_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 113:
            this.price_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 114:
            this.sup_amt_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 115:
            this.vat_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 116:
            this.tot_amt_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 117:
            this.tot_remarks = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 118:
            this.tot_remarks_det = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 119:
            this.taxptypenm_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 120:
            this.vattype_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 121:
            this.comp_name_real_select = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 122:
            this.dataview_select = ((DevExpress.Xpf.Grid.TableView)(target));
            this.dataview_select.CellValueChanged += new DevExpress.Xpf.Grid.CellValueChangedEventHandler(this.dataview_select_CellValueChanged);
            this.dataview_select.ShowingEditor += new DevExpress.Xpf.Grid.ShowingEditorEventHandler(this.dataview_select_ShowingEditor);
            this.dataview_select.RowDoubleClick += new DevExpress.Xpf.Grid.RowDoubleClickEventHandler(this.dataview_select_RowDoubleClick);
            return;
            case 123:
            this.txt_Sup = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 124:
            this.txt_Vat = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 125:
            this.txt_Total = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
