using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;

namespace TalbeVia.Designer.Host.Controls
{
	/// <summary>
	/// Редактор кода карточки: текст с подсветкой синтаксиса выбранного языка
	/// </summary>
	public class CodeEditorControl : UserControl
	{
		private readonly RichEditControl editor;
		private SyntaxHighlightService highlightService;
		private CodeLanguage language;

		public CodeEditorControl()
		{
			editor = new RichEditControl();
			editor.Dock = DockStyle.Fill;
			editor.WordWrap = false;
			editor.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f);
			editor.TextChanged += (sender, e) => OnTextChanged(e);
			Controls.Add(editor);
			Language = CodeLanguage.CSharp;
		}

		/// <summary>
		/// Язык текста; по нему подсвечивается синтаксис
		/// </summary>
		public CodeLanguage Language
		{
			get { return language; }
			set
			{
				language = value;
				highlightService = new SyntaxHighlightService(editor, value);
			}
		}

		public bool ReadOnly
		{
			get { return editor.ReadOnly; }
			set { editor.ReadOnly = value; }
		}

		/// <summary>
		/// Позиция курсора в тексте
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CaretPosition
		{
			get { return editor.SelectionStart; }
			set { editor.SelectionStart = value; }
		}

		/// <summary>
		/// Текст редактора; новый текст сразу подсвечивается
		/// </summary>
		[Browsable(true)]
		public override string Text
		{
			get { return editor.Text; }
			set
			{
				editor.Text = value ?? string.Empty;
				highlightService.Execute();
			}
		}
	}
}
