namespace GarroTor
{
// ReSharper disable once CheckNamespace
    partial class ScenarioForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.Utils.ImageCollection imageCollection2;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScenarioForm));
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.imageCollection2 = new DevExpress.Utils.ImageCollection(this.components);
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection2)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButton1
            // 
            this.simpleButton1.ImageIndex = 10;
            this.simpleButton1.ImageList = this.imageCollection2;
            this.simpleButton1.Location = new System.Drawing.Point(40, 35);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(277, 66);
            this.simpleButton1.TabIndex = 0;
            this.simpleButton1.Text = "Сканировать и распознать";
            // 
            // imageCollection2
            // 
            this.imageCollection2.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollection2.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection2.ImageStream")));
            this.imageCollection2.TransparentColor = System.Drawing.Color.White;
            this.imageCollection2.Images.SetKeyName(0, "undo.png");
            this.imageCollection2.Images.SetKeyName(1, "FloppyDisk.png");
            this.imageCollection2.Images.SetKeyName(2, "scanner.png");
            this.imageCollection2.Images.SetKeyName(3, "Settings.bmp");
            this.imageCollection2.Images.SetKeyName(4, "Undo2.png");
            this.imageCollection2.Images.SetKeyName(5, "stock_save.png");
            this.imageCollection2.Images.SetKeyName(6, "scanner1.png");
            this.imageCollection2.Images.SetKeyName(7, "filesave.png");
            this.imageCollection2.Images.SetKeyName(8, "page_white_word.png");
            this.imageCollection2.Images.SetKeyName(9, "1259081511_page_word.png");
            this.imageCollection2.Images.SetKeyName(10, "1259081598_report_word.png");
            this.imageCollection2.Images.SetKeyName(11, "1259082533_pdf.png");
            this.imageCollection2.Images.SetKeyName(12, "1259083357_advancedsettings.png");
            this.imageCollection2.Images.SetKeyName(13, "1259084239_xsane.png");
            this.imageCollection2.Images.SetKeyName(14, "1259084222_scanner.png");
            this.imageCollection2.Images.SetKeyName(15, "1259135890_edit-find-replace.png");
            this.imageCollection2.Images.SetKeyName(16, "1259137244_document-import.png");
            this.imageCollection2.Images.SetKeyName(17, "1262161186_object-rotate-right.png");
            this.imageCollection2.Images.SetKeyName(18, "1262161227_object-rotate-left.png");
            this.imageCollection2.Images.SetKeyName(19, "1263546928_gettext.png");
            this.imageCollection2.Images.SetKeyName(20, "scan recognize blue.png");
            this.imageCollection2.Images.SetKeyName(21, "text_find.png");
            this.imageCollection2.Images.SetKeyName(22, "disk_blue.png");
            this.imageCollection2.Images.SetKeyName(23, "document_plain.png");
            this.imageCollection2.Images.SetKeyName(24, "folder_document.png");
            this.imageCollection2.Images.SetKeyName(25, "help2.png");
            this.imageCollection2.Images.SetKeyName(26, "preferences.png");
            this.imageCollection2.Images.SetKeyName(27, "printer.png");
            this.imageCollection2.Images.SetKeyName(28, "save_as.png");
            this.imageCollection2.Images.SetKeyName(29, "scanner.png");
            this.imageCollection2.Images.SetKeyName(30, "eraser_32.png");
            this.imageCollection2.Images.SetKeyName(31, "mail_32.png");
            this.imageCollection2.Images.SetKeyName(32, "angle32.png");
            this.imageCollection2.Images.SetKeyName(33, "document_new.png");
            this.imageCollection2.Images.SetKeyName(34, "eraser32.png");
            this.imageCollection2.Images.SetKeyName(35, "find_text.png");
            this.imageCollection2.Images.SetKeyName(36, "folder_document.png");
            this.imageCollection2.Images.SetKeyName(37, "printer.png");
            this.imageCollection2.Images.SetKeyName(38, "rotate_180_32_v2.png");
            this.imageCollection2.Images.SetKeyName(39, "rotate_left_32_v2.png");
            this.imageCollection2.Images.SetKeyName(40, "rotate_right_32_v2.png");
            this.imageCollection2.Images.SetKeyName(41, "save32_v2.png");
            this.imageCollection2.Images.SetKeyName(42, "save_as.png");
            this.imageCollection2.Images.SetKeyName(43, "scanner32.png");
            this.imageCollection2.Images.SetKeyName(44, "settings32.png");
            this.imageCollection2.Images.SetKeyName(45, "exit32.png");
            this.imageCollection2.Images.SetKeyName(46, "connect_32.png");
            this.imageCollection2.Images.SetKeyName(47, "rotate.png");
            // 
            // simpleButton2
            // 
            this.simpleButton2.ImageIndex = 43;
            this.simpleButton2.ImageList = this.imageCollection2;
            this.simpleButton2.Location = new System.Drawing.Point(40, 177);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(277, 61);
            this.simpleButton2.TabIndex = 1;
            this.simpleButton2.Text = "Сканировать и экспортировать";
            // 
            // simpleButton3
            // 
            this.simpleButton3.ImageIndex = 11;
            this.simpleButton3.ImageList = this.imageCollection2;
            this.simpleButton3.Location = new System.Drawing.Point(40, 107);
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Size = new System.Drawing.Size(277, 64);
            this.simpleButton3.TabIndex = 2;
            this.simpleButton3.Text = "Сканировать, распознать и экспортировать";
            // 
            // ScenarioForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 321);
            this.Controls.Add(this.simpleButton3);
            this.Controls.Add(this.simpleButton2);
            this.Controls.Add(this.simpleButton1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(366, 355);
            this.MinimumSize = new System.Drawing.Size(366, 355);
            this.Name = "ScenarioForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сценарии";
            this.Load += new System.EventHandler(this.ScenarioForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
