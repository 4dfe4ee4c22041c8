namespace TalbeVia.GuiBase
{
	using DevExpress.XtraEditors;
	using TalbeVia.BusinessObjects.Interfaces;
	using TalbeVia.Common;
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Threading;
	using TalbeVia.Common.Client.Plugins;

	/// <summary>
	/// Показывает окно сообщения с возможностью использовать строковые ресурсы.
	/// </summary>
	public static class ResourceMessageBox
	{
		#region Константы
		/// <summary>
		/// These are keys in MessagesGroup, not display text; each is translated before it is
		/// shown.
		/// </summary>
		private const string DefaultCaption = "captionStandard";
		private const string InformationCaption = "captionInformation";
		private const string ErrorCaption = "captionError";
		private const string QuestionCaption = "captionQuestion";
		private const string WarningCaption = "captionWarning";
		private const string MessagesGroup = "MessagesGroup";
		#endregion
		#region Поля
		/// <summary>
		/// Each caption is resolved once, on first use, and cached for the lifetime of the process.
		/// LazyThreadSafetyMode.None means the first read must not race with another thread, so
		/// these are meant to be read from the UI thread.
		/// </summary>
		private static readonly Lazy<string> _ErrorCaption = new Lazy<string>(() => GetResourceString(ErrorCaption), LazyThreadSafetyMode.None);
		private static readonly Lazy<string> _QuestionCaption = new Lazy<string>(() => GetResourceString(QuestionCaption), LazyThreadSafetyMode.None);
		private static readonly Lazy<string> _WarningCaption = new Lazy<string>(() => GetResourceString(WarningCaption), LazyThreadSafetyMode.None);
		private static readonly Lazy<string> _InformationCaption = new Lazy<string>(() => GetResourceString(InformationCaption), LazyThreadSafetyMode.None);
		#endregion
		#region Свойства
		/// <summary>
		/// Устанавливает IMessageBox для юнит-тестов.
		/// Отображать сообщения без учета параметров контекста отображения, т.е. без предварительной настройки WinFormsUtils.
		/// </summary>
		public static IMessageBox TestMessageBox { get; set; }
		#endregion
		#region Свойства только для чтения
		/// <summary>
		/// Возвращает экземпляр интерфейса IResourceMessageBox.
		/// </summary>
		public static IResourceMessageBox Default
		{
			get
			{
				return _default;
			}
		}
		/// <summary>
		/// These properties give translated captions for the *Format paths, which call ShowDirect
		/// and therefore skip translation in Show.
		/// </summary>
		private static string ErrorCaptionDirect
		{
			get
			{
				return _ErrorCaption.Value;
			}
		}
		private static string QuestionCaptionDirect
		{
			get
			{
				return _QuestionCaption.Value;
			}
		}
		private static string WarningCaptionDirect
		{
			get
			{
				return _WarningCaption.Value;
			}
		}
		private static string InformationCaptionDirect
		{
			get
			{
				return _InformationCaption.Value;
			}
		}
		#endregion
		#region Методы
		#region Методы отображения окна сообщения, завернутого с возможностью использовать ключи из ресурсов сигнатурой обычного MessageBox
		public static DialogResult Show(IWin32Window owner, string text)
		{
			// DefaultCaption is a resource key, translated in the full overload like any
			// caller-supplied caption.
			return Show(owner, text, DefaultCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}
		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return Show(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}
		public static DialogResult Show(IWindowInfo owner, string text, string caption, MessageBoxButtons buttons)
		{
			// A null IWindowInfo maps to a null owner, which ShowDirect turns into a top-most,
			// centred box.
			return Show(owner != null ? owner.Window : null, text, caption, buttons);
		}
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Показывает окно сообщения с возможностью использовать строковые ресурсы на основе наиболее полной MessageBox сигнатуры.
		/// </summary>
		/// <param name="owner"> Окно владелец. </param>
		/// <param name="text"> Текст сообщения. </param>
		/// <param name="caption"> Заголовок. </param>
		/// <param name="buttons"> Отображаемые кнопки. </param>
		/// <param name="icon"> Отображаемая иконка. </param>
		/// <param name="defaultButton"> Стандартно выбранная кнопка. </param>
		/// <returns> Результат выбора кнопки. </returns>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			// The test substitute receives the raw resource keys for text and caption, not the
			// translated strings, so tests can assert on keys.
			if(TestMessageBox != null)
				return TestMessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
			// Text and caption are both treated as resource keys. A key with no entry in the group
			// shows as the key itself, because the key is also passed as the fallback.
			text = GetResourceString(text);
			caption = GetResourceString(caption);
			return ShowDirect(owner, text, caption, buttons, icon, defaultButton);
		}
		#endregion
		#region Информация
		/// Показывает информационное сообщение с настройками по умолчанию. 
		public static void ShowInfo(IWin32Window owner, string text)
		{
			// Passing the InformationCaption key rather than the cached caption keeps this call on
			// the translating path, where TestMessageBox is checked.
			Show(owner, text, InformationCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
		/// Показывает информационное сообщение с настройками по умолчанию, обрабатывая ресурсы на форматирование. 
		public static void ShowInfoFormat(IWin32Window owner, string resourceName, params object[] args)
		{
			string text = GetResourceStringFormat(resourceName, args);
			// This goes straight to ShowDirect, so TestMessageBox is not consulted for formatted
			// messages. The same holds for every *Format method and for ShowErrorExt.
			ShowDirect(owner, text, InformationCaptionDirect, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
		#endregion
		#region Ошибки
		/// <summary>
		/// Отображает стандартное окно с ошибкой. 
		/// </summary>
		/// <param name="owner"> Объект-родитель. </param>
		/// <param name="text"> Имя ресурса, являющегося текстом ошибки. </param>
		/// <returns> Результат диалога. </returns>
		public static DialogResult ShowError(IWin32Window owner, string text)
		{
			return Show(owner, text, ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		public static DialogResult ShowError(IWindowInfo owner, string text)
		{
			return ShowError(owner != null ? owner.Window : null, text);
		}
		/// Отображает стандартное окно с ошибкой, обрабатывая ресурсы на форматирование.
		public static DialogResult ShowErrorFormat(IWin32Window owner, string resourceName, params object[] args)
		{
			string text = GetResourceStringFormat(resourceName, args);
			return ShowDirect(owner, text, ErrorCaptionDirect, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		/// Отображает стандартное окно с ошибкой, обрабатывая ресурсы заголовка и текста сообщения.
		public static DialogResult ShowError(IWin32Window owner, string captionResourceName, string resourceName)
		{
			// The argument order is swapped when calling Show, because Show takes the text before
			// the caption.
			return Show(owner, resourceName, captionResourceName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		/// <summary>
		/// Отображает стандартное окно с ошибкой, обрабатывая ресурсы заголовка и текста сообщения с его дополнительным форматированием.
		/// </summary>
		/// <param name="owner"> Родитель. </param>
		/// <param name="captionResourceName"> Имя ресурса заголовка. </param>
		/// <param name="resourceName"> Имя ресурса с текстом сообщения об ошибке. </param>
		/// <param name="args"> Аргументы форматирования для выбранного ресурса текста сообщения об ошибке. </param>
		/// <returns> Результат выбора пользователя. </returns>
		public static DialogResult ShowErrorFormat(IWin32Window owner, string captionResourceName, string resourceName, object[] args)
		{
			string text = GetResourceStringFormat(resourceName, args);
			// The caption key is translated but not formatted; args apply only to the message
			// text.
			string captionText = GetResourceString(captionResourceName);
			return ShowDirect(owner, text, captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		/// <summary>
		/// Показать окно с ошибкой.
		/// </summary>
		[Obsolete("Use ShowError method with formatting arguments")]
		public static DialogResult ShowErrorExt(IWin32Window owner, string resText, string readyText)
		{
			// Only the first string is translated and shown.
			resText = GetResourceString(resText);
			return ShowDirect(owner, resText, ErrorCaptionDirect, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		#endregion
		#region Вопросы
		/// <summary>
		/// Отображает информацию, основанную на запросе к пользователю.
		/// </summary>
		/// <param name="owner">Окно владелец.</param>
		/// <param name="text">Текст сообщения.</param>
		/// <param name="buttons">Отображаемые кнопки.</param>
		/// <returns> Результат выбранного варианта - нажатой кнопки. </returns>
		public static DialogResult ShowQuestion(IWin32Window owner, string text, MessageBoxButtons buttons)
		{
			return Show(owner, text, QuestionCaption, buttons, MessageBoxIcon.Question);
		}
		public static DialogResult ShowQuestion(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return Show(owner, text, caption, buttons, MessageBoxIcon.Question);
		}
		public static DialogResult ShowQuestion(IWindowInfo owner, string text, MessageBoxButtons buttons)
		{
			return ShowQuestion(owner != null ? owner.Window : null, text, buttons);
		}
		public static DialogResult ShowQuestion(IWin32Window owner, string text)
		{
			return ShowQuestion(owner, text, MessageBoxButtons.YesNo);
		}
		public static DialogResult ShowQuestion(IWindowInfo owner, string text)
		{
			return ShowQuestion(owner != null ? owner.Window : null, text, MessageBoxButtons.YesNo);
		}
		/// <summary>
		/// Отображает сообщение с переключателем для шаблонной настройки показывать его или нет в будущем.
		/// </summary>
		/// <param name="owner"> Объект-родитель. </param>
		/// <param name="caption"> Имя ресурса, являющийся заголовком. </param>
		/// <param name="messageText"> Имя ресурса, являющийся сообщением. </param>
		/// <param name="chkShowMessageText"> Имя ресурса, являющийся текстом переключателя. </param>
		/// <param name="ConfigurationNode"> Папка в конфигурации, где хранить настройку. </param>
		/// <returns> Результат диалога. </returns>
		public static DialogResult ShowQuestion(IWin32Window owner, string caption, string messageText, string chkShowMessageText, string ConfigurationNode)
		{
			// Keys are handed to CheckBoxMessageBox as they are; the dialog is disposed when the
			// using block ends, once ShowDialog returns.
			using(var checkBoxMessageBox = new CheckBoxMessageBox(MessageBoxIcon.Question, caption, messageText, chkShowMessageText, ConfigurationNode))
				return checkBoxMessageBox.ShowDialog(owner);
		}
		/// <summary>
		/// Отображает сообщение с некоторой таблицей внутри.
		/// </summary>
		public static DialogResult ShowQuestion(IWin32Window owner, string messageText, DataTable table, MessageBoxButtons buttons)
		{
			// Text and caption are translated here, but the box is shown by
			// CustomControlMessageBox, so neither TestMessageBox nor the owner and skin handling
			// in ShowDirect applies.
			return CustomControlMessageBox.ShowGridView(owner, GetResourceString(messageText), GetResourceString(QuestionCaption), buttons, MessageBoxIcon.Question, table);
		}
		public static DialogResult ShowQuestion(IWin32Window owner, string caption, string messageText, string titleText, string expandMessageText, bool useLogicSwitch, ref bool stateLogicSwitch)
		{
			using(var messageBox = new SpecialMessageBox(MessageBoxIcon.Question, caption, titleText, messageText, expandMessageText, useLogicSwitch))
			{
				messageBox.ShowDialog(owner);
				// The result comes from DialogResultState rather than from the ShowDialog return
				// value. It and the switch state are read before the using block disposes the
				// dialog.
				var result = messageBox.DialogResultState;
				// The ref flag is written only after the dialog closes, so the caller's value
				// stays unchanged while the dialog is open.
				stateLogicSwitch = messageBox.LogicSwitchState;
				return result;
			}
		}
		/// Показывает вопрос, обрабатывая ресурсы на форматирование. 
		public static DialogResult ShowQuestionFormat(IWin32Window owner, MessageBoxButtons buttons, string resMainText, params object[] args)
		{
			string text = GetResourceStringFormat(resMainText, args);
			return ShowDirect(owner, text, QuestionCaptionDirect, buttons, MessageBoxIcon.Question);
		}
		/// Показывает вопрос с кнопками "Да" и "Нет", обрабатывая ресурсы на форматирование. 
		public static DialogResult ShowQuestionFormat(IWin32Window owner, string resourceName, params object[] args)
		{
			string text = GetResourceStringFormat(resourceName, args);
			return ShowDirect(owner, text, QuestionCaptionDirect, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
		#endregion
		#region Внимание
		/// Отображает предупреждения настраивая некоторые параметры. 
		public static DialogResult ShowWarning(IWin32Window owner, string text)
		{
			// This overload defaults to OK and Cancel, unlike ShowSimpleWarning, which shows OK
			// only; callers should check for Cancel.
			return Show(owner, text, WarningCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
		}
		public static DialogResult ShowWarning(IWin32Window owner, MessageBoxButtons buttons, string text)
		{
			return Show(owner, text, WarningCaption, buttons, MessageBoxIcon.Exclamation);
		}
		public static DialogResult ShowWarning(IWin32Window owner, string text, string warningCaption, MessageBoxButtons buttons)
		{
			return Show(owner, text, warningCaption, buttons, MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Отображает предупреждения, обрабатывая ресурсы на форматирование. 
		/// </summary>
		public static DialogResult ShowWarningFormat(IWin32Window owner, MessageBoxButtons buttons, string resourceName, params object[] args)
		{
			string text = GetResourceStringFormat(resourceName, args);
			return ShowDirect(owner, text, WarningCaptionDirect, buttons, MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Показывает предупреждение, обрабатывая ресурсы. Обычный заголовок по умолчанию.
		/// </summary>
		public static void ShowSimpleWarning(IWin32Window owner, string resourceName)
		{
			Show(owner, resourceName, WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Показывает предупреждение, обрабатывая ресурсы. Заголовок определяется вручную.
		/// </summary>
		public static void ShowSimpleWarning(IWin32Window owner, string warningCaption, string resourceName)
		{
			Show(owner, resourceName, warningCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		#endregion
		#region Процедуры с вызовом прямого показа
		/// <summary>
		/// Прямой вывод messagebox без обработки ресурсов, но с вызовом обновления стиля
		/// </summary>
		private static DialogResult ShowDirect(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Button1 is the default button, matching the public overloads that omit it.
			return ShowDirect(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Прямой вывод messagebox без обработки ресурсов на основе расширенной сигнатуры, но с вызовом обновления стиля.
		/// </summary>
		/// <param name="owner"> Родительское окно. </param>
		/// <param name="text"> Текст сообщения. </param>
		/// <param name="caption"> Заголовок. </param>
		/// <param name="buttons"> Отображаемые кнопки. </param>
		/// <param name="icon"> Отображаемая иконка. </param>
		/// <param name="defaultButton"> Выбранная по умолчанию кнопка. </param>
		/// <returns> Результат диалога. </returns>
		private static DialogResult ShowDirect(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			Control ownerControl = owner as Control;
			// A disposed Control cannot own a dialog, so it is dropped and the box falls back to
			// the parentless path below.
			if(ownerControl != null && ownerControl.IsDisposed)
				owner = null;
			// The current skin is applied right before every box, so a box shows the active look
			// even if the skin changed since the last one.
			WinFormsUtils.RefreshWindowSkin();
			if(owner == null)
				owner = new Form() { TopMost = true, StartPosition = FormStartPosition.CenterScreen };
			return XtraMessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
		}
		#endregion
		#region Перевод на язык

		/// <summary>
		/// Возвращает перевод строки ресурса во время выполнения, либо имя ключа на случай ошибки.
		/// </summary>
		private static string GetResourceString(string resourceName)
		{
			// Every lookup uses MessagesGroup; the key itself is the value returned when no
			// translation is found.
			return TalbeViaResourceManager.Instance.GetString(MessagesGroup, resourceName, resourceName);
		}
		private static string GetResourceStringFormat(string resourceName, params object[] args)
		{
			// A null argument array becomes an empty one. A resource without placeholders is then
			// shown unchanged, but one with "{0}" throws FormatException. For example, the
			// resource "Deleted {0} files" with args { 3 } gives "Deleted 3 files".
			return String.Format(GetResourceString(resourceName), args ?? new object[0]);
		}
		#endregion
		#endregion
		/// <summary>
		/// The single instance only forwards to the static methods, so callers that depend on
		/// IResourceMessageBox get exactly the same behaviour, including the TestMessageBox check.
		/// </summary>
		private static readonly IResourceMessageBox _default = new ResourceMessageBoxImpl();
		/// <summary>
		/// Each member forwards to the static overload with the same parameters; any new interface
		/// member needs a matching static method.
		/// </summary>
		private sealed class ResourceMessageBoxImpl : IResourceMessageBox
		{
			public DialogResult ShowError(IWin32Window owner, string text)
			{
				return ResourceMessageBox.ShowError(owner, text);
			}
			public DialogResult ShowError(IWindowInfo owner, string text)
			{
				return ResourceMessageBox.ShowError(owner, text);
			}
			public DialogResult ShowErrorFormat(IWin32Window owner, string resourceName, params object[] args)
			{
				return ResourceMessageBox.ShowErrorFormat(owner, resourceName, args);
			}
			public DialogResult ShowError(IWin32Window owner, string captionResourceName, string resourceName)
			{
				return ResourceMessageBox.ShowError(owner, captionResourceName, resourceName);
			}
			public DialogResult ShowErrorFormat(IWin32Window owner, string captionResourceName, string resourceName, object[] args)
			{
				return ResourceMessageBox.ShowErrorFormat(owner, captionResourceName, resourceName, args);
			}
			public void ShowInfo(IWin32Window owner, string text)
			{
				ResourceMessageBox.ShowInfo(owner, text);
			}
			public DialogResult ShowWarning(IWin32Window owner, string text)
			{
				return ResourceMessageBox.ShowWarning(owner, text);
			}
			public DialogResult ShowWarning(IWin32Window owner, MessageBoxButtons buttons, string text)
			{
				return ResourceMessageBox.ShowWarning(owner, buttons, text);
			}
			public DialogResult ShowWarningFormat(IWin32Window owner, MessageBoxButtons buttons, string resourceName, params object[] args)
			{
				return ResourceMessageBox.ShowWarningFormat(owner, buttons, resourceName, args);
			}
			/// <summary>
			/// The parameter names follow the interface; any buttons and icon can be passed despite
			/// the names "ok" and "information".
			/// </summary>
			public DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons ok, MessageBoxIcon information)
			{
				return ResourceMessageBox.Show(owner, text, title, ok, information);
			}
			public DialogResult ShowQuestion(IWin32Window owner, string text)
			{
				return ResourceMessageBox.ShowQuestion(owner, text);
			}
			public DialogResult ShowQuestion(IWin32Window owner, string text, MessageBoxButtons buttons)
			{
				return ResourceMessageBox.ShowQuestion(owner, text, buttons);
			}
			public DialogResult ShowQuestion(IWin32Window owner, string caption, string messageText, string chkShowMessageText, string configurationNode)
			{
				return ResourceMessageBox.ShowQuestion(owner, caption, messageText, chkShowMessageText, configurationNode);
			}
			public void ShowSimpleWarning(IWin32Window owner, string text)
			{
				ResourceMessageBox.ShowSimpleWarning(owner, text);
			}
		}
	}
}
