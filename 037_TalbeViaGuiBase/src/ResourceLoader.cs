#region Using directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Localization;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using DevExpress.XtraNavBar;
using DevExpress.XtraTab;
using TalbeVia.GuiBase.Interfaces;
using log4net;

#endregion

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Класс для загрузки строковых ресурсов в визуальные элементы
	/// </summary>
	public class ResourceLoader : IResourceLoader
	{
		static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Instances are created only through CreateLoader.
		/// </summary>
		private ResourceLoader()
		{
			log.Debug("Конструктор");
		}

		#region Implementation of IResourceLoader

		/// <summary>
		/// Создать загрузчик ресурсов
		/// </summary>
		/// <returns>Загрузчик</returns>
		public static IResourceLoader CreateLoader()
		{
			return new ResourceLoader();
		}

		/// <summary>
		/// Загружает строки ресурсов на все компоненты данной коллекции
		/// </summary>
		/// <param name="components">коллекция компонентов, на которые требуется загрузить ресурсы</param>
		public virtual void LoadComponentsResources(ComponentCollection components)
		{
			log.Debug("Метод LoadComponentsResources, вход");
			foreach (Component component in components)
			{
				SelectComponentProcessing(component);
			}
			log.Debug("Метод LoadComponentsResources, выход");
		}

		/// <summary>
		/// Загружает строки ресурсов на формы
		/// </summary>
		/// <param name="form">Форма, на которую требуется загрузить ресурсы</param>
		public virtual void LoadFormResources(System.Windows.Forms.Form form)
		{
			log.Debug("Метод LoadFormResources, вход, форма " + form.Name);
			// The form's own Text is not touched; only its child controls are processed.
			IterateControlCollection(form.Controls);
			log.Debug("Метод LoadFormResources, выход");
		}

		/// <summary>
		/// Загружает строки ресурсов на контрол и все его дочерние.
		/// </summary>
		/// <param name="container">Контрол-контейнер.</param>
		public void LoadControlResources(Control container)
		{
			log.Debug("Метод LoadControlResources, вход");
			// The container's own Text is set directly. Only its children go through the
			// localizer-driven walk.
			SetControlText(container);

			if (container.Controls.Count > 0)
			{
				IterateControlCollection(container.Controls);
			}
			log.Debug("Метод LoadControlResources, выход");
		}

		/// <summary>
		/// Загружает строки ресурсов для менеджера баров
		/// </summary>
		/// <param name="manager">Менеджер баров, на который требуется загрузить ресурсы</param>
		public void ProcessBarManager(BarManager manager)
		{
			ILocalizer localizer = ControlTypeUtils.FindLocalizer(manager);

			// A manager without a matching localizer is left unchanged.
			if (localizer != null)
			{
				localizer.Localize(manager);
			}
		}

		/// <summary>
		/// Загружает строки ресурсов для PopupMenu
		/// </summary>
		/// <param name="menu">PopupMenu, на который требуется загрузить ресурсы</param>
		public void ProcessPopupMenu(PopupMenu menu)
		{
			ILocalizer localizer = ControlTypeUtils.FindLocalizer(menu);

			if (localizer != null)
			{
				localizer.Localize(menu);
			}
		}

		/// <summary>
		/// Загружает строки ресурсов для ContextMenuStrip
		/// </summary>
		/// <param name="menu">ContextMenuStrip, на который требуется загрузить ресурсы</param>
		public void ProcessContextMenu(ContextMenuStrip menu)
		{
			ILocalizer localizer = ControlTypeUtils.FindLocalizer(menu);

			if (localizer != null)
			{
				localizer.Localize(menu);
			}
		}

		#endregion

		/// <summary>
		/// Локализует свойство Text переданного контрола. Ключ ресурса формируется исходя из имени контрола.
		/// </summary>
		/// <param name="control">Контрол для локализации. Его имя будет использовано как ID ресурса</param>
		public static void SetControlText(Control control)
		{
			// Controls bound to data keep their Text, because it holds data rather than a caption.
			if (IsDataBound(control))
			{
				return;
			}

			ILocalizableElement localizable = control as ILocalizableElement;

			if (localizable != null)
			{
				// An ILocalizableElement is looked up by its own ResourceName. The control name is
				// used only in the log message.
				SetLocalizableElementText(localizable, control.Name);
				return;
			}

			string resourceName = control.Name;
			string defaultText = control.Text;

			// A control without a name has no key and keeps its text.
			if (string.IsNullOrEmpty(resourceName))
			{
				return;
			}

			try
			{
				// The current Text is passed as the fallback. Failures are only logged, so one
				// control never stops the walk.
				control.Text = GetFormString(resourceName, defaultText);
			}
			catch (Exception exc)
			{
				log.WarnFormat("Ошибка локализации элемента {1}: {0}", exc.Message, control.Name);
			}
		}

		/// <summary>
		/// Локализует элементы контрола.
		/// </summary>
		/// <param name="container">Контрол-контейнер.</param>
		public static void Localize(Control container)
		{
			if (container == null)
			{
				return;
			}

			// Each call creates a new loader, and a null container is ignored.
			CreateLoader().LoadControlResources(container);
		}

		/// <summary>
		/// Локализует имеющийся superToolTip
		/// </summary>
		/// <param name="groupName">Название группы оболочки ресурсов</param>
		/// <param name="elementName">Название группы элементов ресурсов</param>
		/// <param name="superToolTip">Нелокализованный superToolTip</param>
		public static void LocalizeToolTip(string groupName, string elementName, SuperToolTip superToolTip)
		{
			if (superToolTip == null)
			{
				return;
			}

			// Only the first two items are examined, as the title and one body item.
			for (int i = 0; i < 2 && i < superToolTip.Items.Count; i++)
			{
				BaseToolTipItem item = superToolTip.Items[i];

				// The title test runs first, and the continue keeps a title item from also being
				// handled as a body item.
				if (item is ToolTipTitleItem)
				{
					var toolTipTitleItem = (ToolTipTitleItem)item;
					// Keys are built from the element name. Element "btnSave" gives
					// "btnSaveToolTipTitle" and "btnSaveToolTip", and the current text is the
					// fallback.
					toolTipTitleItem.Text = TalbeViaResourceManager.Instance.GetString(groupName, elementName + "ToolTipTitle", toolTipTitleItem.Text);
					continue;
				}

				if (item is ToolTipItem)
				{
					var toolTipItem = (ToolTipItem)item;
					string newText = TalbeViaResourceManager.Instance.GetString(groupName, elementName + "ToolTip", toolTipItem.Text);
					toolTipItem.Text = newText;

					// A missing final period is appended to the body text, so "Save file" becomes
					// "Save file.". Empty text is left as it is.
					if (!string.IsNullOrEmpty(newText) && newText[newText.Length - 1] != '.')
					{
						toolTipItem.Text = string.Format("{0}.", newText);
					}
				}
			}
		}

		/// <summary>
		/// Обращение к ресурсной строке неформы (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetFormString(string resourceName)
		{
			// The key itself is the fallback text.
			return TalbeViaResourceManager.Instance.GetString("FormsGroup", resourceName, resourceName);
		}

		/// <summary>
		/// Обращение к ресурсной строке неформы (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <param name="defaultText">Если указан, то он будет использован для элемента оболочки ресурсов, если его не окажется.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetFormString(string resourceName, string defaultText)
		{
			return TalbeViaResourceManager.Instance.GetString("FormsGroup", resourceName, defaultText);
		}

		/// <summary>
		/// Обращение к ресурсной строке Toolbar (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetToolbarString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", resourceName, resourceName);
		}

		/// <summary>
		/// Обращение к ресурсной строке Toolbar (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <param name="defaultText">Если указан, то он будет использован для элемента оболочки ресурсов, если его не окажется.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetToolbarString(string resourceName, string defaultText)
		{
			return TalbeViaResourceManager.Instance.GetString("ToolbarGroup", resourceName, defaultText);
		}

		/// <summary>
		/// Обращение к ресурсной строке PopupMenu (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetPopupString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", resourceName, resourceName);
		}

		/// <summary>
		/// Обращение к ресурсной строке PopupMenu (без предопределенного значения).
		/// </summary>
		/// <param name="resourceName">Имя ресурса.</param>
		/// <param name="defaultText">Если указан, то он будет использован для элемента оболочки ресурсов, если его не окажется.</param>
		/// <returns>Локализованная строка или название ресурса.</returns>
		public static string GetPopupString(string resourceName, string defaultText)
		{
			return TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", resourceName, defaultText);
		}

		/// <summary>
		/// Если введен обработчик для типа control, который не удается обработать классом, этот метод можно переопределить.
		/// </summary>
		/// <param name="collection">Коллекция контролов.</param>
		protected virtual void IterateControlCollection(Control.ControlCollection collection)
		{
			log.Debug("Метод IterateControlCollection, вход");
			LocalizationProcessingFlags flags = LocalizationProcessingFlags.Full;
			foreach (Control control in collection)
			{
				// Flags are reset for each control, so one control's result never limits its
				// siblings.
				flags = LocalizationProcessingFlags.Full;

				if ((flags & LocalizationProcessingFlags.Self) == LocalizationProcessingFlags.Self)
				{
					// The localizer's result is ANDed in. Children are walked only if the returned
					// flags keep the Children bit.
					flags &= SelectControlProcessing(control);
				}

				if ((flags & LocalizationProcessingFlags.Children) == LocalizationProcessingFlags.Children)
				{
					IterateControlCollection(control.Controls);
				}
			}
			log.Debug("Метод IterateControlCollection, выход");
		}

		/// <summary>
		/// Если введен обработчик для типа component, который не удается обработать классом, этот метод можно переопределить.
		/// </summary>
		/// <param name="component">Компонент.</param>
		protected virtual void SelectComponentProcessing(Component component)
		{
			ILocalizer localizer = ControlTypeUtils.FindLocalizer(component);

			if (localizer != null)
			{
				localizer.Localize(component);
			}
		}

		/// <summary>
		/// Если введен обработчик для типа control, который не удается обработать классом, этот метод можно переопределить.
		/// </summary>
		/// <param name="control">Контрол.</param>
		/// <returns>Значение, которое указывает, как данная оболочка будет обрабатывать дочерние элементы.</returns>
		protected virtual LocalizationProcessingFlags SelectControlProcessing(Control control)
		{
			log.Debug("Метод SelectControlProcessing, элемент " + (control != null ? control.Name : null));
			if (control == null)
			{
				log.Warn("Пустой контрол = null !!!!!");
				// A null entry is reported, and Stop is returned.
				return LocalizationProcessingFlags.Stop;
			}

			if (control is BaseControl)
			{
				// BaseControl tooltips are set before the localizer lookup, so they are localized
				// even when no localizer is found.
				PreProcessBaseControl(control as BaseControl);
			}
			ILocalizer localizer = ControlTypeUtils.FindLocalizer(control);

			if (localizer != null)
			{
				return localizer.Localize(control);
			}

			log.WarnFormat("Никакой локализатор не найден: name={0}, type={1}", control.Name, control.GetType().FullName);
			// When no localizer is found, Stop is returned and the warning is logged. Whether
			// children are walked depends on the bits in Stop.
			return LocalizationProcessingFlags.Stop;
		}

		/// <summary>
		/// Локализует строки как LocalizableElement
		/// </summary>
		private static void SetLocalizableElementText(ILocalizableElement localizable, string controlName)
		{
			string resourceName = localizable.ResourceName;
			string defaultText = localizable.Text;

			if (string.IsNullOrEmpty(resourceName))
			{
				return;
			}

			try
			{
				localizable.Text = GetFormString(resourceName, defaultText);
			}
			catch (Exception exc)
			{
				log.WarnFormat("Ошибка локализации элемента {1}: {0}", exc.Message, controlName);
			}
		}

		private static bool IsDataBound(object control)
		{
			IDataBindableControl element = control as IDataBindableControl;
			return element != null && element.BoundToData;
		}

		private void PreProcessBaseControl(BaseControl control)
		{
			// The default is empty, so without a resource any ToolTip set earlier is replaced with
			// an empty string. The SuperTip then uses the same name-based keys in FormsGroup.
			control.ToolTip = GetFormString(control.Name + "ToolTip", string.Empty);
			LocalizeToolTip("FormsGroup", control.Name, control.SuperTip);
		}
	}
}
