/*
 * Exposes an IActualApplication through the narrower IApplication interface by forwarding each
 * call and property to the wrapped object. The one exception is WindowManager, which is created
 * once in the constructor for the owner window and cached, so every read returns that same
 * instance.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Класс-обертка, чтобы не раскрывать наружу свойства IActualApplication.
	/// </summary>
	public class ApplicationWrapper : IApplication
	{
		private IWin32Window _owner;
		private IActualApplication _application;
		private readonly IWindowManager _runtimeWindowManager;

		#region Construction

		public ApplicationWrapper(IWin32Window owner, IActualApplication application)
		{
			_owner = owner;
			_application = application;
			// The application is dereferenced here, so a null application fails during
			// construction, not on first use.
			_runtimeWindowManager = _application.CreateWindowManager(_owner);
		}

		#endregion

		#region IApplication Members

		public CallResult CallMethod(string entityName, string methodName, IDictionary<string, object> arguments)
		{
			return _application.CallMethod(entityName, methodName, arguments);
		}

		/// <summary>
		/// Returns the manager cached in the constructor, not a new one from the wrapped
		/// application.
		/// </summary>
		public IWindowManager WindowManager
		{
			get { return _runtimeWindowManager; }
		}

		public IObjectManager ObjectManager
		{
			get { return _application.ObjectManager; }
		}

		public IVocabularyList Vocabularies
		{
			get { return _application.Vocabularies; }
		}

		public IObjectList<IJournal> Journals
		{
			get { return _application.Journals; }
		}

		public IObjectList<IDocumentFolder> DocumentFolders
		{
			get { return _application.DocumentFolders; }
		}

		public IMessageFolders MessageFolders
		{
			get { return _application.MessageFolders; }
		}

		public ISpecialLists SpecialLists
		{
			get { return _application.SpecialLists; }
		}

		public ISendingGroup Groups
		{
			get { return _application.Groups; }
		}

		#endregion
	}
}
