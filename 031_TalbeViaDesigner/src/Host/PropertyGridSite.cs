/*
 * Site handed to a property grid so that the editors it opens can reach the designer's services.
 * Service requests are forwarded to the given provider, while the site reports no container, no
 * name and DesignMode false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Сайт сетки свойств: редакторы свойств получают службы дизайнера (IDesignerHost, IEventBindingService...)
	/// </summary>
	public class PropertyGridSite : ISite
	{
		private readonly IServiceProvider _host;
		private readonly IComponent _component;

		public PropertyGridSite(IServiceProvider host, IComponent component)
		{
			_host = host;
			_component = component;
		}

		public IComponent Component
		{
			get { return _component; }
		}

		public IContainer Container
		{
			get { return null; }
		}

		public bool DesignMode
		{
			get { return false; }
		}

		public string Name
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Every service type is passed unchanged to the host provider.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return _host.GetService(serviceType);
		}
	}
}
