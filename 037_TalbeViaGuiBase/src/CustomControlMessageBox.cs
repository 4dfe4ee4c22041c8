using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using System.Data;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Поведение аналогично MessageBox.
	/// Добавлена возможность выводить собственный элемент управления в сообщении.
	/// Расширен список доступных кнопок.
	/// </summary>
	public static class CustomControlMessageBox
	{
		// переопределенные по умолчанию значения опций MessageBox
		private const string DefaultCaption = "captionStandard";
		/// <summary>
		/// These captions are resource keys, not display text. They are resolved through
		/// GetResourceString like any other caption.
		/// </summary>
		private const string InformationCaption = "captionInformation";
		private const string ErrorCaption = "captionError";
		private const string QuestionCaption = "captionQuestion";
		private const string WarningCaption = "captionWarning";
		private const MessageBoxButtons DefaultButtons = MessageBoxButtons.OK;
		private const MessageBoxDefaultButton DefaultDefButton = MessageBoxDefaultButton.Button1;
		private const MessageBoxIcon DefaultIcon = MessageBoxIcon.None;

		private static bool _allowCustomLookAndFeel;

		// функция для воспроизведения звука
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool MessageBeep(int uType);

		#region Конвертация стандартных опций в расширенные

		// конвертация кнопок
		private static DialogResult[] MessageBoxButtonsToDialogResults(MessageBoxButtons buttons)
		{
			// Undefined enum values throw here, before the switch, so the default branch is
			// reached only by a defined value with no case.
			if (!Enum.IsDefined(typeof(MessageBoxButtons), buttons))
				throw new InvalidEnumArgumentException("buttons", (int)buttons, typeof(DialogResult));

			switch (buttons)
			{
					// одна кнопка
				case MessageBoxButtons.OK:
					return new[] { DialogResult.OK };
					// две
				case MessageBoxButtons.OKCancel:
					return new[] { DialogResult.OK, DialogResult.Cancel };
				case MessageBoxButtons.AbortRetryIgnore:
					return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
				case MessageBoxButtons.YesNoCancel:
					return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
				case MessageBoxButtons.YesNo:
					return new[] { DialogResult.Yes, DialogResult.No };
				case MessageBoxButtons.RetryCancel:
					return new[] { DialogResult.Retry, DialogResult.Cancel };

				default:
					throw new ArgumentException("buttons");
			}
		}

		//конвертация кнопки по умолчанию
		private static int MessageBoxDefaultButtonToInt(MessageBoxDefaultButton defButton)
		{
			if (!Enum.IsDefined(typeof(MessageBoxDefaultButton), defButton))
				throw new InvalidEnumArgumentException("defaultButton", (int)defButton, typeof(DialogResult));

			switch (defButton)
			{
				case MessageBoxDefaultButton.Button1:
					return 0;
				case MessageBoxDefaultButton.Button2:
					return 1;
				case MessageBoxDefaultButton.Button3:
					return 2;

				default:
					throw new ArgumentException("defaultButton");
			}
		}

		// конвертация иконок
		private static Icon MessageBoxIconToIcon(MessageBoxIcon icon)
		{
			// Error, Warning and Information share values with Hand, Exclamation and Asterisk, so
			// one case covers each pair. None yields no icon.
			if (!Enum.IsDefined(typeof(MessageBoxIcon), icon))
				throw new InvalidEnumArgumentException("icon", (int)icon, typeof(DialogResult));

			switch (icon)
			{
				case MessageBoxIcon.None:
					return null;
				case MessageBoxIcon.Hand: // == Error:
					return SystemIcons.Error;
				case MessageBoxIcon.Question:
					return SystemIcons.Question;
				case MessageBoxIcon.Exclamation: // == Warning
					return SystemIcons.Exclamation;
				case MessageBoxIcon.Asterisk: // == Information
					return SystemIcons.Information;

				default:
					throw new ArgumentException("icon");
			}
		}

		#endregion

		#region ресурсы

		static string GetResourceString(string resourceName)
		{
			// The key is also passed as the fallback value, so a missing resource, or text passed
			// literally instead of a key, shows the key text as is.
			return TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
		}

		static string GetResourceString(string resourceName, params object[] args)
		{
			// The resolved text is a format string. With arguments, any literal brace in it must
			// be doubled, or string.Format throws FormatException.
			if (args == null || args.Length == 0)
				return GetResourceString(resourceName);
			return string.Format(GetResourceString(resourceName), args);
		}

		#endregion

		#region Методы ShowWithGrid

		public static DialogResult ShowGridView(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, DataTable table)
		{

			// The icon value is passed directly as the beep type, since MessageBoxIcon values
			// coincide with the Win32 icon flags MessageBeep accepts.
			MessageBeep((int)icon);

			// создаем грид, задаем модель данных.
            DevExpress.XtraGrid.GridControl ctrl = new GridControl();
            // The grid is built in code as a read-only list: editing, filtering, grouping, find
            // and column menus are all off, so the dialog only displays the table.
            GridView grid = new GridView(ctrl);
            ctrl.MainView = grid;
            ctrl.Name = "gridControl1";
            ctrl.Size = new System.Drawing.Size(408, 162);
            ctrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            grid});
            grid.GridControl = ctrl;
            grid.Name = "gridView1";
            grid.OptionsBehavior.Editable = false;
            grid.OptionsBehavior.ReadOnly = true;
            grid.OptionsCustomization.AllowFilter = false;
            grid.OptionsCustomization.AllowGroup = false;
            grid.OptionsCustomization.AllowQuickHideColumns = false;
            grid.OptionsFilter.AllowFilterEditor = false;
            grid.OptionsFind.AllowFindPanel = false;
            grid.OptionsMenu.EnableColumnMenu = false;
            grid.OptionsMenu.EnableFooterMenu = false;
            grid.OptionsMenu.EnableGroupPanelMenu = false;
            grid.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            grid.OptionsView.ShowGroupExpandCollapseButtons = false;
            grid.OptionsView.ShowGroupPanel = false;
            grid.OptionsView.ShowIndicator = false; ;
			// The table is bound as is. Its columns and row order are shown exactly as the caller
			// supplies them.
			ctrl.DataSource = table;

			// The form is disposed when the dialog closes. The returned DialogResult is whichever
			// of the converted buttons the user chose.
			using (CustomControlMessageBoxForm frm = new CustomControlMessageBoxForm())
				return frm.ShowMessageBoxDialog(new
					CustomControlMessageBoxArgs(
					null,
					owner,
					GetResourceString(text),
					GetResourceString(caption),
					MessageBoxButtonsToDialogResults(buttons),
					MessageBoxIconToIcon(icon),
					MessageBoxDefaultButtonToInt(defaultButton),
					ctrl,
					false
					));
		}

		/// <summary>
		/// Uses the first button as the default.
		/// </summary>
		public static DialogResult ShowGridView(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, DataTable table)
		{
			return ShowGridView(owner, text, caption, buttons, icon, DefaultDefButton, table);
		}

		#endregion

		#region Методы Show
		
		/// <summary>
		/// Аналог MessageBox.Show
		/// </summary>
		/// <param name="owner">Объект, владеющий данной формой. В качестве аргумента можно передать любой объект 
		/// реализующий интерфейс IWin32Window (Windows Forms устанавливает это свойство для всех встроенных контейнеров).</param>
		/// <param name="text">Сообщение, которое должно отображаться в формате строки.</param>
		/// <param name="caption">Текст, отображаемый в строке заголовка окна сообщения.</param>
		/// <param name="buttons">Кнопки, которые должны быть отображены в окне сообщения. 
		/// Значение определяется одним из значений Windows.Forms.MessageBoxButtons.</param>
		/// <param name="icon">Значок, отображаемый в окне сообщения. Определяется одним из 
		/// значений Windows.Forms.MessageBoxIcon.</param>
		/// <param name="control">Дополнительный элемент управления, который необходимо отобразить в окне сообщения.</param>
		/// <returns> Возвращает одно из значений DialogResult.</returns>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, Control control, params string[] args)
		{
			// The default button is always the first one here. Only the message text is formatted
			// with args, the caption is not.
			MessageBeep((int)icon);
			using (CustomControlMessageBoxForm frm = new CustomControlMessageBoxForm())
			{
				return frm.ShowMessageBoxDialog(new
					CustomControlMessageBoxArgs(
					null,
					owner,
					GetResourceString(text, args),
					GetResourceString(caption),
					MessageBoxButtonsToDialogResults(buttons),
					MessageBoxIconToIcon(icon),
					MessageBoxDefaultButtonToInt(MessageBoxDefaultButton.Button1),
					control,
					false
					));
				}		
		}

		/// <summary>
		/// Аналог MessageBox.Show, с расширенным списком кнопок и Caption по умолчанию
		/// </summary>
		/// <param name="owner">Объект, владеющий данной формой. В качестве аргумента можно передать любой объект 
		/// реализующий интерфейс IWin32Window (Windows Forms устанавливает это свойство для всех встроенных контейнеров).</param>
		/// <param name="text">Сообщение, которое должно отображаться в формате строки.</param>		
		/// <param name="buttons">Кнопки, которые должны быть отображены в окне сообщения. 
		/// Значение определяется одним из значений Windows.Forms.MessageBoxButtons.</param> 
		/// <param name="icon">Значок, отображаемый в окне сообщения. Определяется одним из 
		/// значений Windows.Forms.MessageBoxIcon.</param>
		/// <param name="control">Дополнительный элемент управления, который необходимо отобразить в окне сообщения.</param>
		/// <returns> Возвращает одно из значений DialogResult.</returns>
		public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon, Control control, params string[] args)
		{
			// The caption key follows the icon, for example Question becomes captionQuestion, and
			// None falls back to captionStandard.
			var caption = GetDefaultCaption(icon);
			return Show(owner, text, caption, buttons, icon, control, args);
		}
		
		/// <summary>
		/// Получение Caption по умолчанию
		/// </summary>
		/// <param name="icon"></param>
		/// <returns></returns>
		private static string GetDefaultCaption(MessageBoxIcon icon)
		{
			switch (icon)
				{
					case MessageBoxIcon.Question:
						return QuestionCaption;
					case MessageBoxIcon.Asterisk: // == Information
						return InformationCaption;
					case MessageBoxIcon.Hand: // == Error:
						return ErrorCaption;
					case MessageBoxIcon.Exclamation: // == Warning
						return WarningCaption;
					default:
						return DefaultCaption;
				}
		}
		
		#endregion
	}
}
