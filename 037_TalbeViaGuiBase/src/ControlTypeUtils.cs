/*
 * Maps a control or component object to an ILocalizer. It first checks an exact-type table built
 * at type initialization, then a per-type cache filled on demand. FindLocalizer is the entry
 * point: it tries the static table through GetStaticLocalizer, then reads the shared cache under a
 * reader lock. On a miss it asks GetActivator, which tests the object's types, interfaces and a
 * LocalizerAttribute, and stores the result under a writer lock. The cached activators are shared,
 * and each call asks one of them for a localizer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using TalbeVia.GuiBase.Interfaces;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using System.Reflection;
using TalbeVia.GuiBase.Localizers;
using System.Threading;

namespace TalbeVia.GuiBase {
	internal static class ControlTypeUtils {

		#region поля

		/// <summary>
		/// Used only by GetActivator, to log controls that fall through to the default localizer.
		/// </summary>
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Синхронизатор.
		/// </summary>
		private static readonly ReaderWriterLock monitor = new ReaderWriterLock();

		/// <summary>
		/// Словарь локализаторов.
		/// </summary>
		private static readonly IDictionary<Type, ILocalizerActivator> localizers = new Dictionary<Type, ILocalizerActivator>(200);

		/// <summary>
		/// Словарь статических локализаторов.
		/// </summary>
		private static readonly IDictionary<Type, ILocalizerActivator> staticLocalizers = FillStaticLocalizers();

		#endregion

		#region Поиск локализатора
		/// <summary>
		/// Matches the object's exact runtime type, so a subclass of a listed type gets no match
		/// here; for example, a class derived from GridControl goes on to the cache path. Returns
		/// null for a null object, an unlisted type or a null activator.
		/// </summary>
		private static ILocalizer GetStaticLocalizer(object control) {
			if(control == null)
				return null;
			Type type = control.GetType();
			ILocalizerActivator activator;
			if(!staticLocalizers.TryGetValue(type, out activator))
				return null;
			if(activator != null)
				return activator.CreateLocalizer();
			return null;
		}

		/// <summary>
		/// Получение локализатора для объекта верхнего уровня.
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public static ILocalizer FindLocalizer(object control) {

			// The static table takes precedence over the LocalizableControl,
			// INonLocalizableControl and LocalizerAttribute checks, but only for exactly the
			// listed types.
			ILocalizer localizer = GetStaticLocalizer(control);
			if(localizer != null) {
				return localizer;
			}

			if(control == null)
				return null;

			Type type = control.GetType();

			// The cache may hold null for a type with no localizer. TryGetValue still succeeds
			// then, so that negative result is returned without repeating the reflection in
			// GetActivator.
			monitor.AcquireReaderLock(Timeout.Infinite);
			ILocalizerActivator activator;
			try {
				if(localizers.TryGetValue(type, out activator)) {
					return activator == null ? null : activator.CreateLocalizer();
				}
			} finally {
				monitor.ReleaseReaderLock();
			}

			// Computed outside any lock. Two threads that miss the same type at once may both
			// compute it, and the later write replaces the earlier one.
			activator = GetActivator(control);

			monitor.AcquireWriterLock(Timeout.Infinite);
			try {
				// Indexer assignment rather than Add, so a second insert of the same key does not
				// throw.
				localizers[type] = activator;
			} finally {
				monitor.ReleaseWriterLock();
			}

			if(activator != null) {
				return activator.CreateLocalizer();
			}

			return null;
		}
		#endregion

		#region Создание статических локализаторов
		/// <summary>
		/// Keys are compared by exact type, so the Control entry matches only objects whose type is
		/// Control itself, not derived controls.
		/// </summary>
		private static IDictionary<Type, ILocalizerActivator> FillStaticLocalizers() {
			IDictionary<Type, ILocalizerActivator> result = new Dictionary<Type, ILocalizerActivator>(50) {
			    {typeof(BarManager),new StaticActivator<BarManagerLocalizer>()},
				{typeof(PopupMenu),new StaticActivator<PopupMenuLocalizer>()},
                {typeof(ContextMenuStrip),new StaticActivator<ContextMenuLocalizer>()},
				{typeof(ListView),new StaticActivator<ListViewLocalizer>()},
				{typeof(GridControl),new StaticActivator<GridLocalizer>()},
                {typeof(NavBarControl),new StaticActivator<NavBarControlLocalizer>()},
				{typeof(TreeList),new StaticActivator<TreeListLocalizer>()},
				{typeof(TextEdit),new StaticActivator<ChildrenLocalizer>()},
				{typeof(System.Windows.Forms.Panel),new StaticActivator<ChildrenLocalizer>()},
				{typeof(Splitter),new StaticActivator<ChildrenLocalizer>()},
				{typeof(TextBoxMaskBox),new StaticActivator<ChildrenLocalizer>()},
				{typeof(MemoEdit),new StaticActivator<ChildrenLocalizer>()},
				{typeof(DevExpress.XtraEditors.VScrollBar),new StaticActivator<ChildrenLocalizer>()},
				{typeof(DevExpress.XtraEditors.HScrollBar),new StaticActivator<ChildrenLocalizer>()},
				{typeof(System.Windows.Forms.VScrollBar),new StaticActivator<ChildrenLocalizer>()},
				{typeof(System.Windows.Forms.HScrollBar),new StaticActivator<ChildrenLocalizer>()},
				{typeof(Control),new StaticActivator<ChildrenLocalizer>()},
				{typeof(ButtonEdit),new StaticActivator<ChildrenLocalizer>()},
				{typeof(ComboBoxEdit),new StaticActivator<ChildrenLocalizer>()},
				{typeof(BarDockControl),new StaticActivator<ChildrenLocalizer>()},
                {typeof(NavBarGroupControlContainer),new StaticActivator<ChildrenLocalizer>()},
				{typeof(DateEdit),new StaticActivator<StopLocalizer>()},
				{typeof(DateTimePicker),new StaticActivator<StopLocalizer>()},
				{typeof(DevExpress.XtraBars.Ribbon.RibbonBarManager),new StaticActivator<RibbonBarManagerLocalizer>()},
				{typeof(DevExpress.XtraLayout.LayoutControl),new StaticActivator<LayoutControlLocalizer>()}
			};

			return result;
		}
		#endregion

		#region создание локализаторов
		/// <summary>
		/// Tests run in order and the first match wins. A type that satisfies several tests, for
		/// example one that is both a LocalizableControl and an INonLocalizableControl, gets the
		/// earlier activator.
		/// </summary>
		private static ILocalizerActivator GetActivator(object obj) {
			if(obj is DevExpress.XtraBars.Ribbon.RibbonBarManager) {
				return new StaticActivator<RibbonBarManagerLocalizer>();
			}

			if(obj is DevExpress.XtraBars.BarManager)
				return new StaticActivator<BarManagerLocalizer>();

            if (obj is DevExpress.XtraBars.PopupMenu)
                return new StaticActivator<PopupMenuLocalizer>();

		    if (obj is ContextMenuStrip)
		        return new StaticActivator<ContextMenuLocalizer>();

            if (obj is LocalizableControl)
				return new StaticActivator<LocalizableControlLocalizer>();

			if(obj is INonLocalizableControl) {
				return new StaticActivator<StopLocalizer>();
			}

			Type type = obj.GetType();

			// inherit is false, so the attribute counts only when it is declared on the type
			// itself. The first attribute returned is used, and its ActivatorType is created
			// through a parameterless constructor.
			LocalizerAttribute[] localizerAttributes = (LocalizerAttribute[])type.GetCustomAttributes(typeof(LocalizerAttribute), false);
			if(localizerAttributes.Length > 0) {
				return (ILocalizerActivator)Activator.CreateInstance(localizerAttributes[0].ActivatorType);
			}

			// Any other Control falls back to DefaultLocalizer. A non-control object with no match
			// yields null, which FindLocalizer then caches.
			Control control = obj as Control;
			if(control != null) {
				log.DebugFormat("Тип контрола: default. Name={0}, type={1}", control.Name, control.GetType().FullName);
				return new StaticActivator<DefaultLocalizer>();
			}
			return null;
		}
		#endregion

	}
}
