using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Сообщение об ошибке с подробностями: заголовок и текст - имена ресурсов группы MessagesGroup
	/// (или сам текст, если такого ресурса нет), подробности - строка формата, в которую
	/// подставляется исключение. Подробности можно скопировать в буфер обмена, а если не onlyClipboard,
	/// то и сохранить в файл.
	/// </summary>
	public class DetailsMessageBox : Form
	{
		public DetailsMessageBox(string captionText, string text, string textDetails, MessageBoxIcon icon, Exception e, bool onlyClipboard)
		{
			string details = string.Format(GetResourceString(textDetails), e);
			Build(captionText, text, icon, new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = details },
				() => details, onlyClipboard);
		}

		/// <summary>
		/// Сообщение со списком объектов: под текстом заголовок списка и таблица строк table с колонками columns
		/// (показаны видимые; колонки с AllowChange показываются и скрываются из меню таблицы). Скопировать
		/// (и, если не onlyClipboard, сохранить) можно показанные колонки таблицы, через табуляцию.
		/// </summary>
		public DetailsMessageBox(string captionText, string text, MessageBoxIcon icon, string listHeader, DataTable table, List<ColumnProperties> columns, bool onlyClipboard)
		{
			var view = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false, ContextMenuStrip = new ContextMenuStrip() };
			foreach (var column in columns.Where(c => table.Columns.Contains(c.FieldName)))
			{
				var gridColumn = new DataGridViewTextBoxColumn { DataPropertyName = column.FieldName, HeaderText = column.Caption ?? column.FieldName, Visible = column.Visible };
				view.Columns.Add(gridColumn);
				if (column.AllowChange)
				{
					var item = new ToolStripMenuItem(gridColumn.HeaderText) { CheckOnClick = true, Checked = column.Visible };
					item.CheckedChanged += delegate { gridColumn.Visible = item.Checked; };
					view.ContextMenuStrip.Items.Add(item);
				}
			}
			view.DataSource = table;
			var body = new System.Windows.Forms.Panel { Dock = DockStyle.Fill };
			body.Controls.Add(view);
			body.Controls.Add(new Label { Text = GetResourceString(listHeader), Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8, 0, 0, 4) });
			Build(captionText, text, icon, body, () =>
			{
				var shown = view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
				return string.Join(Environment.NewLine, new[] { string.Join("\t", shown.Select(c => c.HeaderText)) }
					.Concat(table.Rows.Cast<DataRow>().Select(r => string.Join("\t", shown.Select(c => r[c.DataPropertyName])))));
			}, onlyClipboard);
		}

		private void Build(string captionText, string text, MessageBoxIcon icon, Control body, Func<string> details, bool onlyClipboard)
		{
			Text = GetResourceString(captionText);
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(560, 360);

			Icon systemIcon = icon == MessageBoxIcon.Hand ? SystemIcons.Error : icon == MessageBoxIcon.Exclamation ? SystemIcons.Warning
				: icon == MessageBoxIcon.Question ? SystemIcons.Question : SystemIcons.Information;
			var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false, Padding = new Padding(8) };
			top.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size });
			top.Controls.Add(new Label { Text = GetResourceString(text), AutoSize = true, MaximumSize = new Size(480, 0) });

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnOk = new Button { Text = DialogResult.OK.ToString(), DialogResult = DialogResult.OK };
			buttons.Controls.Add(btnOk);
			var btnCopy = new Button { Text = "Копировать", AutoSize = true };
			btnCopy.Click += delegate { Clipboard.SetText(details()); };
			buttons.Controls.Add(btnCopy);
			if (!onlyClipboard)
			{
				var btnSave = new Button { Text = "Сохранить...", AutoSize = true };
				btnSave.Click += delegate
				{
					using (var dialog = new SaveFileDialog { Filter = "*.txt|*.txt" })
						if (dialog.ShowDialog(this) == DialogResult.OK)
							File.WriteAllText(dialog.FileName, details());
				};
				buttons.Controls.Add(btnSave);
			}
			AcceptButton = CancelButton = btnOk;
			Controls.Add(body);
			Controls.Add(top);
			Controls.Add(buttons);
		}

		/// <summary>
		/// Показывает сообщение как вопрос с кнопками "Да" и "Нет"; true, если пользователь ответил "Да".
		/// </summary>
		public bool Ask()
		{
			var btnYes = (Button)AcceptButton;
			btnYes.Text = DialogResult.Yes.ToString();
			btnYes.DialogResult = DialogResult.Yes;
			var btnNo = new Button { Text = DialogResult.No.ToString(), DialogResult = DialogResult.No };
			btnYes.Parent.Controls.Add(btnNo);
			btnYes.Parent.Controls.SetChildIndex(btnNo, 0);
			CancelButton = btnNo;
			return ShowDialog() == DialogResult.Yes;
		}

		private static string GetResourceString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
		}
	}
}
