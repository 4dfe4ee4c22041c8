using System;
using System.Windows.Forms;
using System.Drawing;
using TalbeVia.VisualControls;

namespace TalbeVia.SmartControls {
    public partial class PanelsFastSearch {
  /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.FindText = new System.Windows.Forms.TextBox();
            this.btnNext = new TalbeViaButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnLast = new TalbeViaButton();
            this.SuspendLayout();
            // 
            // FindText
            // 
            this.FindText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FindText.Location = new System.Drawing.Point(0, 2);
            this.FindText.Name = "FindText";
            this.FindText.Size = new System.Drawing.Size(191, 20);
            this.FindText.TabIndex = 3;
            this.FindText.TextChanged += new System.EventHandler(this.FindText_TextChanged);
            this.FindText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FindText_KeyDown);
            this.FindText.Leave += new System.EventHandler(this.FindText_Leave);
            this.FindText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FindText_KeyPress);
            this.FindText.Enter += new System.EventHandler(this.FindText_Enter);
            // 
            // btnNext
            // 
            this.btnNext.ControllerType = "";
            this.btnNext.Enabled = false;
            this.btnNext.ImageList = this.imageList1;
            this.btnNext.Location = new System.Drawing.Point(225, 0);
            this.btnNext.Name = "btnNext";
            this.btnNext.SaveBackGroundImageString = null;
            this.btnNext.Size = new System.Drawing.Size(23, 23);
            this.btnNext.TabIndex = 6;
            this.btnNext.WebVisibility = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnLast
            // 
            this.btnLast.ControllerType = "";
            this.btnLast.Enabled = false;
            this.btnLast.ImageList = this.imageList1;
            this.btnLast.Location = new System.Drawing.Point(196, 0);
            this.btnLast.Name = "btnLast";
            this.btnLast.SaveBackGroundImageString = null;
            this.btnLast.Size = new System.Drawing.Size(23, 23);
            this.btnLast.TabIndex = 7;
            this.btnLast.WebVisibility = true;
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // PanelsFastSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnLast);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.FindText);
            this.MinimumSize = new System.Drawing.Size(200, 23);
            this.Name = "PanelsFastSearch";
            this.Size = new System.Drawing.Size(250, 25);
            this.Load += new System.EventHandler(this.PanelsFastSearch_Load);
            this.Resize += new System.EventHandler(this.PanelsFastSearch_Resize);
            this.SizeChanged += new System.EventHandler(this.PanelsFastSearch_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region _Components_
        /// <summary>
        /// компонент toolTip1 для пердпросмотра всякой всячины
        /// </summary>
        protected System.Windows.Forms.ToolTip toolTip1;

        public System.Windows.Forms.TextBox FindText;
        /// <summary>
        /// кнопка btnNext(перейти к следующему)
        /// </summary>
        private TalbeViaButton btnNext;
        /// <summary>
        /// кнопка btnLast(перейти к предыдущему)
        /// </summary>
        private TalbeViaButton btnLast;
        private System.Windows.Forms.ImageList imageList1;
        #endregion
    }
}
