/*
 * Stores the event-handler name and handler code for each component and event name in two nested
 * dictionaries owned by the service. GetEventProperty makes a new EventPropertyDescriptor on every
 * call, and all of them read and write those shared dictionaries, so the state lives only in the
 * service. Setting a name through a descriptor notifies the designer's change service; clearing it
 * also drops the stored code. The ShowCode overloads always return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Привязка событий элементов карточки к методам-обработчикам и хранение кода этих методов
	/// </summary>
	public class EventBindingService : IEventBindingService
	{
		/// <summary>
		/// Свойство события, хранящее код метода-обработчика для каждого элемента
		/// </summary>
		public interface IEventMethodCode
		{
			/// <summary>
			/// Returns the stored handler body for the component, or null if none is stored.
			/// </summary>
			string GetMethodCode(object component);
			/// <summary>
			/// A null code removes the stored body.
			/// </summary>
			void SetMethodCode(object component, string code);
		}

		/// <summary>
		/// Used only to find the IComponentChangeService when a name is set.
		/// </summary>
		private readonly IServiceProvider _provider;
		// имя метода и код по элементу и имени события
		private readonly Dictionary<object, Dictionary<string, string>> _methodNames = new Dictionary<object, Dictionary<string, string>>();
		/// <summary>
		/// Keyed by component object, then by event name, holding handler bodies alongside
		/// _methodNames.
		/// </summary>
		private readonly Dictionary<object, Dictionary<string, string>> _methodCodes = new Dictionary<object, Dictionary<string, string>>();

		public EventBindingService(IServiceProvider provider)
		{
			_provider = provider;
		}

		/// <summary>
		/// Имя вида button1_Click; при совпадении с уже занятым добавляется номер
		/// </summary>
		public string CreateUniqueMethodName(IComponent component, EventDescriptor e)
		{
			// A component without a site uses its type name. If button1_Click is already bound
			// anywhere, the loop tries button1_Click1, then button1_Click2, and so on.
			string baseName = (component.Site != null ? component.Site.Name : component.GetType().Name) + "_" + e.Name;
			string name = baseName;
			for (int i = 1; IsMethodNameUsed(name); i++)
			{
				name = baseName + i;
			}
			return name;
		}

		public ICollection GetCompatibleMethods(EventDescriptor e)
		{
			// Every bound name is returned regardless of the event's signature, and a name bound
			// to several events appears once per binding.
			List<string> methods = new List<string>();
			foreach (Dictionary<string, string> names in _methodNames.Values)
			{
				methods.AddRange(names.Values);
			}
			return methods;
		}

		public EventDescriptor GetEvent(PropertyDescriptor property)
		{
			EventPropertyDescriptor eventProperty = property as EventPropertyDescriptor;
			// Null for any descriptor this service did not create.
			return eventProperty == null ? null : eventProperty.Event;
		}

		public PropertyDescriptorCollection GetEventProperties(EventDescriptorCollection events)
		{
			List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
			foreach (EventDescriptor e in events)
			{
				properties.Add(GetEventProperty(e));
			}
			return new PropertyDescriptorCollection(properties.ToArray());
		}

		public PropertyDescriptor GetEventProperty(EventDescriptor e)
		{
			return new EventPropertyDescriptor(e, this);
		}

		public bool ShowCode()
		{
			return false;
		}

		public bool ShowCode(int lineNumber)
		{
			return false;
		}

		public bool ShowCode(IComponent component, EventDescriptor e)
		{
			return false;
		}

		private bool IsMethodNameUsed(string name)
		{
			foreach (Dictionary<string, string> names in _methodNames.Values)
			{
				if (names.ContainsValue(name))
				{
					return true;
				}
			}
			return false;
		}

		private static string Get(Dictionary<object, Dictionary<string, string>> store, object component, string eventName)
		{
			Dictionary<string, string> values;
			string value;
			// Null when the component or the event has no entry.
			return store.TryGetValue(component, out values) && values.TryGetValue(eventName, out value) ? value : null;
		}

		private static void Set(Dictionary<object, Dictionary<string, string>> store, object component, string eventName, string value)
		{
			Dictionary<string, string> values;
			// The inner dictionary is created even when the call only removes a value.
			if (!store.TryGetValue(component, out values))
			{
				values = new Dictionary<string, string>();
				store[component] = values;
			}
			if (value == null)
			{
				// Null removes the entry, so a missing key and a cleared binding read the same.
				values.Remove(eventName);
			}
			else
			{
				values[eventName] = value;
			}
		}

		/// <summary>
		/// Свойство события на вкладке событий: значение - имя метода, код метода - через IEventMethodCode
		/// </summary>
		private class EventPropertyDescriptor : PropertyDescriptor, IEventMethodCode
		{
			private readonly EventBindingService _service;

			public EventPropertyDescriptor(EventDescriptor e, EventBindingService service)
				: base(e, null)
			{
				Event = e;
				_service = service;
			}

			public EventDescriptor Event { get; private set; }

			public override Type ComponentType
			{
				get { return Event.ComponentType; }
			}

			public override bool IsReadOnly
			{
				get { return false; }
			}

			public override Type PropertyType
			{
				get { return typeof(string); }
			}

			public override bool CanResetValue(object component)
			{
				// Reset and serialization are offered only while a handler name is bound.
				return GetValue(component) != null;
			}

			public override object GetValue(object component)
			{
				return Get(_service._methodNames, component, Event.Name);
			}

			public override void ResetValue(object component)
			{
				SetValue(component, null);
			}

			/// <summary>
			/// Пустое имя снимает привязку и код метода; изменение сообщается службе изменений дизайнера
			/// </summary>
			public override void SetValue(object component, object value)
			{
				// The old name is read before any change so the notification can report old and
				// new values.
				string oldName = (string)GetValue(component);
				string name = value as string;
				if (string.IsNullOrEmpty(name))
				{
					// Both null and an empty string unbind the event and also remove the stored
					// handler code.
					name = null;
					Set(_service._methodCodes, component, Event.Name, null);
				}
				Set(_service._methodNames, component, Event.Name, name);

				IComponentChangeService changeService = (IComponentChangeService)_service._provider.GetService(typeof(IComponentChangeService));
				// The notification is sent only for IComponent objects and only if a change
				// service is available.
				if (changeService != null && component is IComponent)
				{
					changeService.OnComponentChanged(component, this, oldName, name);
				}
			}

			public override bool ShouldSerializeValue(object component)
			{
				return GetValue(component) != null;
			}

			public override object GetEditor(Type editorBaseType)
			{
				// A UITypeEditor request gets a new EventEditor; other editor types go to the base
				// implementation.
				return editorBaseType == typeof(UITypeEditor) ? new EventEditor() : base.GetEditor(editorBaseType);
			}

			public string GetMethodCode(object component)
			{
				return Get(_service._methodCodes, component, Event.Name);
			}

			public void SetMethodCode(object component, string code)
			{
				Set(_service._methodCodes, component, Event.Name, code);
			}
		}
	}
}
