namespace TalbeVia.SmartControls.AutoSearch {
    partial class PopupContainer {

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.popupControlContainerItems = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.barManagerPoupUp = new DevExpress.XtraBars.BarManager(this.components);
            this.barToolbarsListItem1 = new DevExpress.XtraBars.BarToolbarsListItem();
            this.listSearchItems = new DevExpress.XtraEditors.ListBoxControl();
            this.bindingSourcePoupup = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainerItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerPoupUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listSearchItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePoupup)).BeginInit();
            this.popupControlContainerItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainerItems.CloseOnLostFocus = false;
            this.popupControlContainerItems.Location = new System.Drawing.Point(0, 0);
            this.popupControlContainerItems.Manager = this.barManagerPoupUp;
            this.popupControlContainerItems.Name = "popupControlContainerItems";
            this.popupControlContainerItems.ShowCloseButton = true;
            this.popupControlContainerItems.ShowSizeGrip = true;
            this.popupControlContainerItems.Size = new System.Drawing.Size(200, 100);
            this.popupControlContainerItems.TabIndex = 0;
            this.popupControlContainerItems.Visible = false;
            this.barManagerPoupUp.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barToolbarsListItem1});
            this.barManagerPoupUp.MaxItemId = 1;
            this.barToolbarsListItem1.Caption = "barToolbarsListItem1";
            this.barToolbarsListItem1.Id = 0;
            this.barToolbarsListItem1.Name = "barToolbarsListItem1";
            this.listSearchItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.listSearchItems.DataSource = this.bindingSourcePoupup;
            this.listSearchItems.DisplayMember = "AdvancedText";
            this.listSearchItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listSearchItems.Location = new System.Drawing.Point(0, 0);
            this.listSearchItems.Name = "listSearchItems";
            this.listSearchItems.Size = new System.Drawing.Size(120, 95);
            this.listSearchItems.TabIndex = 0;
            this.listSearchItems.ValueMember = "Id";
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainerItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerPoupUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listSearchItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePoupup)).EndInit();
        }

        private DevExpress.XtraBars.PopupControlContainer popupControlContainerItems;
        private DevExpress.XtraBars.BarManager barManagerPoupUp;
        private DevExpress.XtraBars.BarToolbarsListItem barToolbarsListItem1;
        private DevExpress.XtraEditors.ListBoxControl listSearchItems;
        private System.Windows.Forms.BindingSource bindingSourcePoupup;
    }
}
