using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalbeVia.Designer.Forms
{
  /// <summary>
  /// Summary description for SplashForm.
  /// </summary>
  public class SplashForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Panel pnlBorder;
    private System.Windows.Forms.Panel pnlImage;
    private System.Windows.Forms.Label lblMessage;

        private delegate void StringInvoker(string param);

	public SplashForm()
	{				
		InitializeComponent();		
	}

	/// <summary>
	/// Создаем форму
	/// </summary>
	public void Create()
	{
		CreateHandle();
	}

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
			this.pnlBorder = new System.Windows.Forms.Panel();
			this.pnlImage = new System.Windows.Forms.Panel();
			this.lblMessage = new System.Windows.Forms.Label();
			this.pnlBorder.SuspendLayout();
			this.pnlImage.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlBorder
			// 
			this.pnlBorder.BackColor = System.Drawing.Color.White;
			this.pnlBorder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlBorder.Controls.Add(this.pnlImage);
			this.pnlBorder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBorder.Location = new System.Drawing.Point(0, 0);
			this.pnlBorder.Name = "pnlBorder";
			this.pnlBorder.Size = new System.Drawing.Size(478, 309);
			this.pnlBorder.TabIndex = 0;
			// 
			// pnlImage
			// 
			this.pnlImage.BackColor = System.Drawing.Color.White;
			this.pnlImage.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlImage.BackgroundImage")));
			this.pnlImage.Controls.Add(this.lblMessage);
			this.pnlImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlImage.Location = new System.Drawing.Point(0, 0);
			this.pnlImage.Name = "pnlImage";
			this.pnlImage.Size = new System.Drawing.Size(476, 307);
			this.pnlImage.TabIndex = 4;
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.Transparent;
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblMessage.Location = new System.Drawing.Point(0, 268);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(476, 39);
			this.lblMessage.TabIndex = 1;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(478, 309);
			this.ControlBox = false;
			this.Controls.Add(this.pnlBorder);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.pnlBorder.ResumeLayout(false);
			this.pnlImage.ResumeLayout(false);
			this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Асинхронно выводим сообщения
    /// </summary>
    /// <param name="message"></param>
    public void SetMessage(string message)
    {
        this.Invoke(new StringInvoker(this.SetMessageSync), new object[] { message });
    }

    /// <summary>
    /// Синхронно выводим сообщения
    /// </summary>
    /// <param name="message"></param>
    public void SetMessageSync(string message)
    {
        lblMessage.Text = message;
        Refresh();
    }
  }
}
