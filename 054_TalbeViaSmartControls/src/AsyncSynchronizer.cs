using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls {
	/// <summary>
	/// Сихронизатор асинхронной операции.
	/// </summary>
	public class AsyncSynchronizer : Form {
	    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string DefaultCaption = "cptAsyncSychronizer";

		private System.Windows.Forms.Label lblWaitingText;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer tmrCheck;
		private System.ComponentModel.IContainer components;

		// Ссылка на запрос.
		private IAsyncResultEx requestRef;

		/// <summary>
		/// Конструктор формы.
		/// </summary>
		/// <param name="strCaption">Имя ресурса с заголовком формы.</param>
		/// <param name="strMessage">Имя ресурса с сообщением.</param>
		/// <param name="request">Асинхронный запрос.</param>
		AsyncSynchronizer(string strCaption, string strMessage, IAsyncResultEx request) {
			log.Debug("Коснтруктор, вход.");
			// Проверка параметров.
			if (request == null) {
				log.Error("Не передана ссылка на запрос!");
				throw new ArgumentNullException("request");
			}

			requestRef = request;

			InitializeComponent();

            // The resource name doubles as the fallback text when no resource is found.
            this.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", strCaption, strCaption);
            lblWaitingText.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", strMessage, strMessage);

            log.Debug("Коснтруктор, выход.");
		}

		/// <summary>
		/// <see cref="Form.Dispose"/>
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Конструктор компонента Windows Forms

		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lblWaitingText = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tmrCheck = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();

			// 
			// lblWaitingText
			// 
			this.lblWaitingText.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblWaitingText.Location = new System.Drawing.Point(10, 10);
			this.lblWaitingText.Name = "lblWaitingText";
			this.lblWaitingText.Size = new System.Drawing.Size(0, 56);
			this.lblWaitingText.TabIndex = 0;
			this.lblWaitingText.Text = "lblWaitingText";
			this.lblWaitingText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(188, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "btnCancel";
			// 
			// tmrCheck
			// 
			this.tmrCheck.Enabled = true;
			this.tmrCheck.Interval = 50;
			this.tmrCheck.Tick += new System.EventHandler(this.OnTimer);
			// 
			// AsyncSynchronizer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(0, 0);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblWaitingText);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AsyncSynchronizer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AsynsSynchronizer";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Обработчик таймера, в нем идет проверка состояния
		/// фонового запроса.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Параметры.</param>
		private void OnTimer(object sender, System.EventArgs e) {
		    log.Debug("Метод OnTimer, вход.");
			// Установка размера окна в 0 и состояния в свернутое.
			this.Size = new Size(0, 0);
			this.WindowState  = FormWindowState.Minimized;

			// The timer is stopped for the whole handler so no further tick arrives while the
			// request runs. Only the paths that keep waiting turn it back on; cancel and
			// completion leave it off, which ends the polling.
			tmrCheck.Enabled = false;

			if (requestRef == null) {
				log.Error("Не переданна ссылка на запрос!");
				this.DialogResult = DialogResult.Cancel;
				return;
			}

			// Проверка запроса на выполнение.
			if (requestRef.Executed == false) {
				log.Debug("Метод, OnTimer запуск запроса на выполнение.");
				// Перерисовка.
				this.Refresh();
				// Запуск запроса на выполнение.
				requestRef.Execute();
				// Перерисовка.
			    this.Refresh();
				tmrCheck.Enabled = true;
                log.Debug("Метод OnTimer, выход.");
				return;
			}

			// Проверка состояния запроса.
			if (requestRef.WaitForComplete(TimeSpan.Zero)) {
				log.Debug("Метод OnTimer, обработка операции завершена!");
				// Setting DialogResult on a modal form closes it, and ShowDialog returns this
				// value.
				this.DialogResult = DialogResult.OK;
				return;
			}

			tmrCheck.Enabled = true;

            log.Debug("Метод OnTimer, выход.");
		}

		/// <summary>
		/// Метод, в котором происходит синхронизация.
		/// </summary>
		/// <param name="owner">Родительская форма.</param>
		/// <param name="strMessage">Строкка с сообщением.</param>
		/// <param name="request">Асинхронный запрос.</param>
		/// <returns>Результат операции.</returns>
		public static DialogResult Synchronize(IWin32Window owner, string strMessage, 
			IAsyncResultEx request) {
            // DefaultCaption is a resource name, not the displayed text.
            AsyncSynchronizer sync = new AsyncSynchronizer(DefaultCaption, strMessage, request);
			sync.CreateControl();
			return sync.ShowDialog(owner);
		}		
	}
}
