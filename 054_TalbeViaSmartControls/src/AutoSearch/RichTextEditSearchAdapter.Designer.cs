namespace TalbeVia.SmartControls.AutoSearch {
    partial class RichTextEditSearchAdapter {

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
