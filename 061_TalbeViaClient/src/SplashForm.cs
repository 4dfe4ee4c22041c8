using System.Drawing;
using System.Windows.Forms;
using TalbeVia.GuiBase;

namespace TalbeVia.Client
{
	/// <summary>
	/// Заставка на время запуска: название программы и строка состояния. Пока нет главного окна,
	/// заставка - владелец окон входа и сообщений.
	/// </summary>
	public class SplashForm : Form
	{
		private readonly Label _lblMessage;

		public SplashForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = true;
			Size = new Size(478, 309);
			BackColor = Color.White;
			Text = Application.ProductName;

			var pnlBorder = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
			var lblProduct = new Label
			{
				Dock = DockStyle.Fill,
				Text = Application.ProductName,
				Font = new Font(FontFamily.GenericSansSerif, 24f, FontStyle.Bold),
				TextAlign = ContentAlignment.MiddleCenter
			};
			_lblMessage = new Label { Dock = DockStyle.Bottom, Height = 39, TextAlign = ContentAlignment.MiddleCenter };
			pnlBorder.Controls.Add(lblProduct);
			pnlBorder.Controls.Add(_lblMessage);
			Controls.Add(pnlBorder);
		}

		/// <summary>
		/// Строка состояния: ресурс группы MessagesGroup с этим именем или сам текст, если такого
		/// ресурса нет. Можно вызывать из любого потока.
		/// </summary>
		public void SetMessage(string resourceName)
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(() => SetMessage(resourceName)));
				return;
			}
			_lblMessage.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
			_lblMessage.Refresh();
		}
	}
}
