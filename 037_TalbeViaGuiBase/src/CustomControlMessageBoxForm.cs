/*
 * Defines a read-only bundle of dialog settings and a form that builds itself from it and shows
 * modally. The form lays out the icon and text in a row, puts the optional extra control below,
 * and adds one button per DialogResult in the array. The button the user picks becomes the value
 * returned.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Параметры окна CustomControlMessageBoxForm: текст, заголовок, кнопки (их результаты по порядку),
	/// значок, номер кнопки по умолчанию и дополнительный элемент управления.
	/// </summary>
	public class CustomControlMessageBoxArgs
	{
		/// <summary>
		/// DefaultButton is a zero-based index into buttons; an index outside the array leaves the
		/// dialog without an accept button.
		/// </summary>
		public CustomControlMessageBoxArgs(object tag, IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButton, Control control, bool topMost)
		{
			Tag = tag;
			Owner = owner;
			Text = text;
			Caption = caption;
			Buttons = buttons;
			Icon = icon;
			DefaultButton = defaultButton;
			Control = control;
			TopMost = topMost;
		}

		public object Tag { get; private set; }
		public IWin32Window Owner { get; private set; }
		public string Text { get; private set; }
		public string Caption { get; private set; }
		public DialogResult[] Buttons { get; private set; }
		public Icon Icon { get; private set; }
		public int DefaultButton { get; private set; }
		public Control Control { get; private set; }
		public bool TopMost { get; private set; }
	}

	/// <summary>
	/// Окно сообщения со значком, текстом, дополнительным элементом управления под текстом и
	/// кнопками, каждая из которых закрывает окно со своим DialogResult.
	/// </summary>
	public class CustomControlMessageBoxForm : Form
	{
		public DialogResult ShowMessageBoxDialog(CustomControlMessageBoxArgs args)
		{
			Text = args.Caption;
			TopMost = args.TopMost;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			// Without an owner, the dialog centers on the screen instead of on a parent.
			StartPosition = args.Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(10);

			var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			var top = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, WrapContents = false };
			if (args.Icon != null)
				top.Controls.Add(new PictureBox { Image = args.Icon.ToBitmap(), Size = args.Icon.Size });
			top.Controls.Add(new Label { Text = args.Text, AutoSize = true, MaximumSize = new Size(500, 0) });
			layout.Controls.Add(top);
			if (args.Control != null)
				layout.Controls.Add(args.Control);

			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
			// Buttons are added last to first into a right-to-left panel, so they appear in array
			// order; for example, {Yes, No, Cancel} with DefaultButton 1 shows Yes No Cancel, and
			// Enter picks No.
			for (int i = args.Buttons.Length - 1; i >= 0; i--)
			{
				var button = new Button { Text = args.Buttons[i].ToString(), DialogResult = args.Buttons[i] };
				buttons.Controls.Add(button);
				if (i == args.DefaultButton)
					AcceptButton = button;
			}
			layout.Controls.Add(buttons);
			Controls.Add(layout);
			// ShowDialog blocks until a button or the close box ends the dialog.
			return ShowDialog(args.Owner);
		}
	}
}
