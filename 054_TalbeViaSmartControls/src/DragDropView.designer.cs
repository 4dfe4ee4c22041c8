namespace TalbeVia.SmartControls
{
	partial class DragDropView
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonCancel = new DevExpress.XtraBars.BarButtonItem();
            this.SuspendLayout();
            // 
            // barButtonCancel
            // 
            this.barButtonCancel.Caption = "barButtonCancel";
            this.barButtonCancel.Id = 0;
            this.barButtonCancel.Name = "barButtonCancel";
            // 
            // DragDropView
            // 
            this.Name = "DragDropView";
            this.ResumeLayout(false);

		}

		#endregion

        private DevExpress.XtraBars.PopupMenu popupMenu;
        private DevExpress.XtraBars.BarButtonItem barButtonCancel;
    }
}
