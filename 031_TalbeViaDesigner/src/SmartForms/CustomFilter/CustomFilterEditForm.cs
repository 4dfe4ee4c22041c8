/*
 * Dialog for editing the text of a custom filter on an entity. It starts from the filter's
 * ToString text and, after closing, returns either the raw text through Result or a new filter
 * built from that text through Value.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.SmartForms.CustomFilter
{
	/// <summary>
	/// Редактирование текста (XML) пользовательского фильтра по объектам сущности
	/// </summary>
	public class CustomFilterEditForm : Form, ICustomFilterEditForm
	{
		private readonly TextBox txtFilter = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };

		public CustomFilterEditForm(ICustomFilter customFilter, IEntity entity)
		{
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Button btnCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			// The Fill box is added first, and docking runs from the last added control back, so
			// Cancel takes the bottom edge, OK sits above it, and the text box fills the rest.
			Controls.Add(txtFilter);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			// The multiline box does not accept Return, so Enter presses OK and closes the dialog
			// instead of starting a new line.
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Text = "Фильтр: " + entity.Caption;
			Width = 500;
			Height = 400;
			StartPosition = FormStartPosition.CenterParent;
			// A null filter shows an empty box.
			txtFilter.Text = customFilter == null ? String.Empty : customFilter.ToString();
		}

		/// <summary>
		/// Текст фильтра после закрытия окна
		/// </summary>
		public string Result
		{
			get { return txtFilter.Text; }
		}

		/// <summary>
		/// Фильтр по тексту окна; пустой текст - фильтра нет
		/// </summary>
		public ICustomFilter Value
		{
			// A new filter object is built on every read. Empty text gives null, but
			// whitespace-only text still produces a filter.
			get { return String.IsNullOrEmpty(Result) ? null : new TalbeVia.BusinessObjects.CustomFilter(Result); }
		}
	}
}
