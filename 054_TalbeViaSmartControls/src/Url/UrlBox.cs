/*
 * A small WinForms control that shows an entity's URL in a read-only borderless text box, next to
 * a button that copies it to the clipboard. InitializeByUrlEntity or InitializeByBusinessObject
 * sets the displayed state. The button click passes the stored entity to UrlEntityClipboardService
 * together with a window service owned by this control. The control also follows the DevExpress
 * skin and repaints the text colour when the global style changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Url
{
	public class UrlBox : UserControl
	{
		private IUrlEntity _urlEntity;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.TextEdit txtUrl;
		private DevExpress.XtraEditors.SimpleButton btnClipboard;

		public UrlBox()
		{
			InitializeComponent();

			btnClipboard.Image = TalbeViaResourceManager.Instance.GetImage(
				"FormsGroup", "(16) link", 16);
			btnClipboard.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			btnClipboard.ImageToTextIndent = 0;

			// Starts in the "no URL" state, with the button disabled, until a caller supplies an
			// entity.
			InitializeByUrlEntity(null);
			Load += UrlBox_Load;
			// This subscribes to a static event, which would keep the control reachable after it
			// is closed, so Dispose removes the handler.
			UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
		}

		private void UrlBox_Load(object sender, EventArgs e)
		{
			btnClipboard.ToolTip = TalbeViaResourceManager.Instance.GetString(
				"FormsGroup", "txtCopyUrl");
			InitializeSkin();
		}

		private void Default_StyleChanged(object sender, EventArgs e)
		{
			InitializeSkin();
		}

		public void InitializeByUrlEntity(IUrlEntity urlEntity)
		{
			string url;
			// A null entity and an entity that cannot produce a URL are treated the same way: a
			// grey placeholder text and a disabled button.
			if ((urlEntity == null) || (urlEntity.TryGetUrl(out url) == false))
			{
				btnClipboard.Enabled = false;
				txtUrl.Text = TalbeViaResourceManager.Instance.GetString(
					"FormsGroup", "txtNoUrl");
				txtUrl.ForeColor = Color.Gray;
			}
			else
			{
				btnClipboard.Enabled = true;
				txtUrl.Text = url;
				txtUrl.ForeColor = Color.Black;
			}
			// Stored even when there is no URL; the disabled button keeps the click handler from
			// using it.
			_urlEntity = urlEntity;
		}

		public void InitializeByBusinessObject(IBusinessObject businessObject)
		{
			UrlEntity urlEntity;
			// The Boolean result is ignored, and whatever TryGet writes to the out value is passed
			// on.
			UrlEntity.TryGet(businessObject, out urlEntity);
			InitializeByUrlEntity(urlEntity);
		}

		private void InitializeSkin()
		{
			Color color = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
			// This replaces the grey or black colour chosen in InitializeByUrlEntity whenever the
			// control loads or the skin changes.
			txtUrl.ForeColor = color;
		}

		private void btnClipboard_Click(object sender, EventArgs e)
		{
			var service = new UrlEntityClipboardService();
			var windowService = new UrlEntityClipboardWindowService(this);
			service.TryCopyUrlToClipboard(new [] { _urlEntity }, windowService);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.txtUrl = new DevExpress.XtraEditors.TextEdit();
			this.btnClipboard = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.txtUrl.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// txtUrl
			// 
			this.txtUrl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.txtUrl.Location = new Point(0, 0);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtUrl.Properties.ReadOnly = true;
			this.txtUrl.Size = new Size(128, 18);
			this.txtUrl.TabIndex = 0;
			this.txtUrl.TabStop = false;
			// 
			// btnClipboard
			// 
			this.btnClipboard.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.btnClipboard.Appearance.BackColor = Color.Transparent;
			this.btnClipboard.Appearance.BackColor2 = Color.Transparent;
			this.btnClipboard.Appearance.BorderColor = Color.Transparent;
			this.btnClipboard.Appearance.Options.UseBackColor = true;
			this.btnClipboard.Appearance.Options.UseBorderColor = true;
			this.btnClipboard.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnClipboard.Location = new Point(132, 0);
			this.btnClipboard.Name = "btnClipboard";
			this.btnClipboard.Size = new Size(18, 18);
			this.btnClipboard.TabIndex = 1;
			this.btnClipboard.Click += new EventHandler(this.btnClipboard_Click);
			// 
			// UrlBox
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.btnClipboard);
			this.Controls.Add(this.txtUrl);
			this.Name = "UrlBox";
			this.Size = new Size(150, 18);
			((System.ComponentModel.ISupportInitialize)(this.txtUrl.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
