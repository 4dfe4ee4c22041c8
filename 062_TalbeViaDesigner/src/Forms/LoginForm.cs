/*
 * Modal login dialog with a fixed layout built in code. Login and Password read and write the text
 * boxes directly.
 */
using System;
using System.Windows.Forms;

namespace TalbeVia.Designer.Forms
{
	/// <summary>
	/// Окно входа: имя пользователя и пароль; OK закрывает окно с DialogResult.OK
	/// </summary>
	public class LoginForm : Form
	{
		private Label lblLogin;
		private Label lblPassword;
		private TextBox txtLogin;
		private TextBox txtPassword;
		private Button btnOK;
		private Button btnCancel;

		public LoginForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Имя пользователя
		/// </summary>
		public string Login
		{
			get { return txtLogin.Text; }
			set { txtLogin.Text = value; }
		}

		/// <summary>
		/// Пароль
		/// </summary>
		public string Password
		{
			get { return txtPassword.Text; }
			set { txtPassword.Text = value; }
		}

		private void InitializeComponent()
		{
			this.lblLogin = new Label();
			this.lblPassword = new Label();
			this.txtLogin = new TextBox();
			this.txtPassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.lblLogin.Location = new System.Drawing.Point(12, 15);
			this.lblLogin.Size = new System.Drawing.Size(110, 20);
			this.lblLogin.Text = "Имя пользователя:";
			this.txtLogin.Location = new System.Drawing.Point(125, 12);
			this.txtLogin.Size = new System.Drawing.Size(180, 20);
			this.txtLogin.TabIndex = 0;
			this.lblPassword.Location = new System.Drawing.Point(12, 45);
			this.lblPassword.Size = new System.Drawing.Size(110, 20);
			this.lblPassword.Text = "Пароль:";
			this.txtPassword.Location = new System.Drawing.Point(125, 42);
			this.txtPassword.Size = new System.Drawing.Size(180, 20);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.UseSystemPasswordChar = true;
			this.btnOK.Location = new System.Drawing.Point(149, 75);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnCancel.Location = new System.Drawing.Point(230, 75);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Отмена";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(317, 110);
			this.Controls.AddRange(new Control[] { this.lblLogin, this.txtLogin, this.lblPassword, this.txtPassword, this.btnOK, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Вход в систему";
			this.ResumeLayout(false);
		}
	}
}
