/*
 * Wraps a WinForms DesignSurface as the card designer host and forwards the IDesignerHost and
 * IDesignerLoaderHost members to the surface's own host. Its ServiceContainer sits over the main
 * window's services and adds type resolution, event binding, resources and a serialization manager
 * whose session stays open until Dispose. GetService answers host requests with this object, so
 * services see the wrapper rather than the inner host. LoadDocument must run before anything that
 * needs RootComponent or Container. Selection changes are copied into the PropertyGrid found among
 * the hosting services.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Хост дизайнера карточки: поверхность дизайна (DesignSurface) со службами дизайнера карточки -
	/// разрешение типов, привязка событий, ресурсы, сериализация; сетка свойств показывает выделенное
	/// </summary>
	public class DesignerHost : IDesignerLoaderHost, IDisposable
	{
		/// <summary>
		/// Lookups that this container cannot answer fall through to the main window's provider
		/// given as parent.
		/// </summary>
		private readonly ServiceContainer _services;
		private readonly DesignSurface _surface;
		/// <summary>
		/// Inner host of the surface; every forwarded IDesignerHost member calls it.
		/// </summary>
		private readonly IDesignerLoaderHost _host;
		private DesignerLoader _loader;
		private readonly IDisposable _serializationSession;

		/// <param name="hostingServices">Службы главного окна (сетка свойств, панель инструментов, вкладки)</param>
		public DesignerHost(IServiceProvider hostingServices)
		{
			_services = new ServiceContainer(hostingServices);
			// Lets code that holds only a service provider reach this wrapper by asking for
			// DesignerHost.
			_services.AddService(typeof(DesignerHost), this);
			_services.AddService(typeof(ITypeResolutionService), new TypeResolutionService());
			// The binding service gets this wrapper, so its change-service lookups go through
			// GetService below and reach the surface.
			_services.AddService(typeof(IEventBindingService), new EventBindingService(this));
			_services.AddService(typeof(IResourceService), new ResourceService());
			// The session stays open for the life of the host: code generation reads the serialization context.
			DesignerSerializationManager serializationManager = new DesignerSerializationManager(this);
			_serializationSession = serializationManager.CreateSession();
			_services.AddService(typeof(IDesignerSerializationManager), serializationManager);

			// The surface is created after all services are registered and uses the container as
			// its parent provider.
			_surface = new DesignSurface(_services);
			_host = (IDesignerLoaderHost)_surface.GetService(typeof(IDesignerHost));

			// The handler is attached only if the surface supplies a selection service.
			ISelectionService selection = (ISelectionService)_surface.GetService(typeof(ISelectionService));
			if (selection != null)
			{
				selection.SelectionChanged += OnSelectionChanged;
			}
		}

		#region Card designer

		/// <summary>
		/// Загружает документ загрузчиком карточки
		/// </summary>
		public void LoadDocument(DesignerLoader loader)
		{
			// The loader is stored before loading so Loader returns it even if loading throws.
			_loader = loader;
			_surface.BeginLoad(loader);
			// Only a failed load raises: the first error is thrown as is if it is an Exception,
			// otherwise wrapped with its text; a load that succeeds with errors does not throw.
			if (!_surface.IsLoaded && _surface.LoadErrors.Count > 0)
			{
				foreach (object error in _surface.LoadErrors)
				{
					Exception exception = error as Exception;
					throw exception ?? new InvalidOperationException(error.ToString());
				}
			}
		}

		/// <summary>
		/// Загрузчик открытого документа
		/// </summary>
		public DesignerLoader Loader
		{
			get { return _loader; }
		}

		/// <summary>
		/// Окно дизайнера
		/// </summary>
		public Control View
		{
			get { return (Control)_surface.View; }
		}

		/// <summary>
		/// Элементы карточки по именам
		/// </summary>
		internal IDictionary Sites
		{
			get
			{
				// A new table is built on every read; components without a site or name are left
				// out, and a repeated name keeps the last site.
				Hashtable sites = new Hashtable();
				foreach (IComponent component in Container.Components)
				{
					if (component.Site != null && component.Site.Name != null)
					{
						sites[component.Site.Name] = component.Site;
					}
				}
				return sites;
			}
		}

		public event ComponentEventHandler ComponentAdding
		{
			// The subscription goes straight to the surface's change service, looked up again on
			// each add or remove.
			add { ChangeService.ComponentAdding += value; }
			remove { ChangeService.ComponentAdding -= value; }
		}

		/// <summary>
		/// Новой карточке свойства корневого элемента ставятся в значения по умолчанию
		/// </summary>
		public void SetupDefaultPropertyValues()
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(RootComponent))
			{
				// Only writable properties that report a resettable value are reset, on the root
				// component alone.
				if (!property.IsReadOnly && property.CanResetValue(RootComponent))
				{
					property.ResetValue(RootComponent);
				}
			}
		}

		/// <summary>
		/// Выделяет саму карточку (ее свойства - в сетке свойств)
		/// </summary>
		public void SelectCard()
		{
			ISelectionService selection = (ISelectionService)GetService(typeof(ISelectionService));
			selection.SetSelectedComponents(new object[] { RootComponent });
		}

		/// <summary>
		/// Метод-обработчик события элемента: привязывает событие к методу и возвращает объявление метода
		/// </summary>
		public CodeMemberMethod UseMethod(IComponent component, EventDescriptor e, string methodName)
		{
			IEventBindingService eventBinding = (IEventBindingService)GetService(typeof(IEventBindingService));
			// The cast relies on the event binding service returning descriptors that implement
			// IEventMethodCode, as EventBindingService does; the body reused is the code stored
			// for this component and event.
			EventBindingService.IEventMethodCode methodCode = (EventBindingService.IEventMethodCode)eventBinding.GetEventProperty(e);
			return UseMethod(component, e, methodName, methodCode.GetMethodCode(component));
		}

		/// <summary>
		/// То же, с заданным телом метода
		/// </summary>
		public CodeMemberMethod UseMethod(IComponent component, EventDescriptor e, string methodName, string code)
		{
			IEventBindingService eventBinding = (IEventBindingService)GetService(typeof(IEventBindingService));
			PropertyDescriptor eventProperty = eventBinding.GetEventProperty(e);
			// The name is set only when it differs, because SetValue raises a component-changed
			// notification.
			if ((string)eventProperty.GetValue(component) != methodName)
			{
				eventProperty.SetValue(component, methodName);
			}

			CodeMemberMethod method = new CodeMemberMethod();
			method.Name = methodName;
			method.Attributes = MemberAttributes.Private;
			// The signature is copied from the delegate's Invoke; for EventHandler that gives
			// (object sender, EventArgs e) returning void.
			MethodInfo invoke = e.EventType.GetMethod("Invoke");
			foreach (ParameterInfo parameter in invoke.GetParameters())
			{
				method.Parameters.Add(new CodeParameterDeclarationExpression(parameter.ParameterType, parameter.Name));
			}
			method.ReturnType = new CodeTypeReference(invoke.ReturnType);
			if (!string.IsNullOrEmpty(code))
			{
				// The whole body goes in as one snippet statement; a null or empty body leaves the
				// method empty.
				method.Statements.Add(new CodeSnippetStatement(code));
			}
			return method;
		}

		private IComponentChangeService ChangeService
		{
			get { return (IComponentChangeService)_surface.GetService(typeof(IComponentChangeService)); }
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			// The grid is found as a service from the main window; without one, selection changes
			// go nowhere.
			PropertyGrid propertyGrid = (PropertyGrid)_services.GetService(typeof(PropertyGrid));
			if (propertyGrid != null)
			{
				ICollection selected = ((ISelectionService)sender).GetSelectedComponents();
				object[] objects = new object[selected.Count];
				selected.CopyTo(objects, 0);
				propertyGrid.SelectedObjects = objects;
			}
		}

		#endregion

		#region IServiceProvider

		/// <summary>
		/// Хостом дизайнера для служб и редакторов свойств является этот объект
		/// </summary>
		public object GetService(Type serviceType)
		{
			// Requests for any host type get this wrapper, so designers and property editors call
			// back through it; all other types go to the surface.
			if (serviceType == typeof(IDesignerHost) || serviceType == typeof(IDesignerLoaderHost) || serviceType == typeof(DesignerHost))
			{
				return this;
			}
			return _surface.GetService(serviceType);
		}

		#endregion

		#region IDesignerHost, IServiceContainer, IDesignerLoaderHost

		public IContainer Container { get { return _host.Container; } }
		public bool InTransaction { get { return _host.InTransaction; } }
		public bool Loading { get { return _host.Loading; } }
		public IComponent RootComponent { get { return _host.RootComponent; } }
		public string RootComponentClassName { get { return _host.RootComponentClassName; } }
		public string TransactionDescription { get { return _host.TransactionDescription; } }

		public event EventHandler Activated { add { _host.Activated += value; } remove { _host.Activated -= value; } }
		public event EventHandler Deactivated { add { _host.Deactivated += value; } remove { _host.Deactivated -= value; } }
		public event EventHandler LoadComplete { add { _host.LoadComplete += value; } remove { _host.LoadComplete -= value; } }
		public event DesignerTransactionCloseEventHandler TransactionClosed { add { _host.TransactionClosed += value; } remove { _host.TransactionClosed -= value; } }
		public event DesignerTransactionCloseEventHandler TransactionClosing { add { _host.TransactionClosing += value; } remove { _host.TransactionClosing -= value; } }
		public event EventHandler TransactionOpened { add { _host.TransactionOpened += value; } remove { _host.TransactionOpened -= value; } }
		public event EventHandler TransactionOpening { add { _host.TransactionOpening += value; } remove { _host.TransactionOpening -= value; } }

		public void Activate() { _host.Activate(); }
		public IComponent CreateComponent(Type componentClass) { return _host.CreateComponent(componentClass); }
		public IComponent CreateComponent(Type componentClass, string name) { return _host.CreateComponent(componentClass, name); }
		public DesignerTransaction CreateTransaction() { return _host.CreateTransaction(); }
		public DesignerTransaction CreateTransaction(string description) { return _host.CreateTransaction(description); }
		public void DestroyComponent(IComponent component) { _host.DestroyComponent(component); }
		public IDesigner GetDesigner(IComponent component) { return _host.GetDesigner(component); }
		public Type GetType(string typeName) { return _host.GetType(typeName); }
		public void EndLoad(string baseClassName, bool successful, ICollection errorCollection) { _host.EndLoad(baseClassName, successful, errorCollection); }
		public void Reload() { _host.Reload(); }

		/// <summary>
		/// Services are added to the wrapper's container, which the surface uses as its parent
		/// provider.
		/// </summary>
		public void AddService(Type serviceType, object serviceInstance) { _services.AddService(serviceType, serviceInstance); }
		public void AddService(Type serviceType, object serviceInstance, bool promote) { _services.AddService(serviceType, serviceInstance, promote); }
		public void AddService(Type serviceType, ServiceCreatorCallback callback) { _services.AddService(serviceType, callback); }
		public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) { _services.AddService(serviceType, callback, promote); }
		public void RemoveService(Type serviceType) { _services.RemoveService(serviceType); }
		public void RemoveService(Type serviceType, bool promote) { _services.RemoveService(serviceType, promote); }

		#endregion

		public void Dispose()
		{
			// The serialization session opened in the constructor is closed before the surface is
			// disposed.
			_serializationSession.Dispose();
			_surface.Dispose();
		}
	}
}
