using System.Data;
using System.Threading;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// StatusProhibited is kept apart from Denied so a caller can tell a refusal due to the file
	/// status from one due to rights.
	/// </summary>
	public enum AccessState
	{
		Denied,
		Granted,
		StatusProhibited,
	}

	public interface IFileSource : IFile
	{
		bool IsViewed { get; }
		/// <summary>
		/// Сохраняет файл в выбранной папке
		/// </summary>
		/// <param name="getPath">Делегат, открывающий диалог выбора пути. (Параметром в делегат передается файл)</param>
		OperationResult Save(ShowSaveFileDialogDelegate getPath, bool checkEditRights);
		string GetFileNameInOS();
		OperationResult View(IWin32Window owner, IProcessAdapterFactory processAdapterFactory);
		/// <summary>
		/// Открывает файл для редактирования
		/// </summary>
		/// <param name="owner">Родительское окно для редактирования файла</param>
		/// <param name="editFinished">Делегат, который будет вызван по окончании редактирования файла</param>
		OperationResult Edit(IWin32Window owner, FileEditFinishedDelegate editFinished, IProcessAdapterFactory processAdapterFactory);
		/// <summary>
		/// Проверяет права доступа к изменению флага версии файла
		/// </summary>
		bool CheckFileStatusFlagRights(string FlagName);
		/// <summary>
		/// Проверяет права доступа к просмотру файла 
		/// </summary>
		bool CheckViewFileRights();
		/// <summary>
		/// Проверяет права доступа к изменению флагов файла
		/// </summary>
		bool CheckChangeFileRights();
		/// <summary>
		/// Проверяет права доступа к удалению версии файла
		/// </summary>
		bool CheckDeleteVersionRights();
		/// <summary>
		/// Проверяет права доступа к редактированию файла 
		/// </summary>
		bool CheckEditFileRights();
		/// <summary>
		/// Проверяет права доступа к удалению файла
		/// </summary>
		bool CheckDeleteFileRights();
		/// <summary>
		/// Проверяет право доступа на изменения статуса файла
		/// </summary>
		bool CheckChangeStatusRight();
		/// <summary>
		/// Проверяет права доступа к изменению имени файла
		/// </summary>
		bool CheckChangeNameRight();
		/// <summary>
		/// excludeDeleted chooses whether deleted instructions count.
		/// </summary>
		bool HasSheafInstruction(bool excludeDeleted);
		bool HasSignOperation(System.Guid operationTypeID);
		bool CheckExternalSignature(DataRow dr);
	}

	public interface IDataLayerEventSink
	{
		/// <summary>
		/// Callbacks from the data layer; each identifies the object by key and type name.
		/// </summary>
		void ReceiveData(CompoundKey id, string objectType, DataSet data);
		void ObjectDeleted(CompoundKey id, string objectType);
		/// <summary>
		/// A saved new object gets a new key; both keys are passed so holders of the old key can
		/// remap it.
		/// </summary>
		void SaveNewObject(CompoundKey oldId, CompoundKey newId, string objectType);

		void RequestCanceled(System.Guid requestID, CompoundKey objectID, string objectType,
			RequestCancelReason сancelReason);

		void RequestError(System.Guid requestID, CompoundKey objectID, string objectType, string message);
	}

	public interface IEventsPublisher
	{
		/// <summary>
		/// Each Fire method takes the SynchronizationContext on which subscribers are to be called,
		/// such as the UI thread.
		/// </summary>
		void FireSessionChanged(SynchronizationContext syncContext, object sender, System.EventArgs e);

		event System.EventHandler SessionChanged;

		event System.EventHandler<RequestErrorEventArgs> RequestError;

		void FireRequestError(SynchronizationContext syncContext, object sender, RequestErrorEventArgs args);

		event System.EventHandler<ObjectDataReceivedEventArgs> DataReceived;

		void FireDataReceived(SynchronizationContext syncContext, object sender, ObjectDataReceivedEventArgs args);

		event System.EventHandler<SaveNewObjectEventArgs> SaveNewObject;

		void FireSaveNewObject(SynchronizationContext syncContext, object sender, SaveNewObjectEventArgs args);

		event System.EventHandler<ObjectGuidChangedEventArgs> ObjectGuidChanged;

		void FireObjectGuidChanged(SynchronizationContext syncContext, object sender, ObjectGuidChangedEventArgs args);

		/// <summary>
		/// Raised through FireRequestCanceled; the cancel reason sits in the event arguments.
		/// </summary>
		event System.EventHandler<RequestCancelEventArgs> RequestExpired;

		void FireRequestCanceled(SynchronizationContext syncContext, object sender, RequestCancelEventArgs args);

		event System.EventHandler InstructionViewersChanged;

		void FireInstructionViewersChanged(SynchronizationContext syncContext, object sender, System.EventArgs args);

		event System.EventHandler<ObjectInstanceChangedArgs> ObjectInstanceChanged;

		void FireObjectInstanceChanged(SynchronizationContext syncContext, object oldObj, ObjectInstanceChangedArgs args);

		event System.EventHandler ClientDataChanged;

		void FireClientDataChanged(SynchronizationContext syncContext, object sender);
	}

	/// <summary>
	/// Result and exception come together; the exception is what tells a failed call apart from a
	/// good one.
	/// </summary>
	public delegate void Callback<T>(T result, System.Exception exception, ParseDataOptions options);

	public delegate void DataSetCallback(DataSet result, System.Exception exception, ParseDataOptions options);

	public delegate void ListDataSetCallback(DataSet result, System.Exception exception,
		IRuntimeParseDataSchema options);

	public delegate void VoidCallback(System.Exception exception);

	public delegate DialogResult DispProblems(OperationResult operationResult);

	/// <summary>
	/// Режим фильтра информационных объектов
	/// </summary>
	public enum AutoSearchMode
	{
		StartWith,
		Contains,
		Deny,
		/// <summary>
		/// Распознавание введённых имён (MultipleValuesControl); value not given by any source; next free value.
		/// </summary>
		Normal,
	}

	/// <summary>
	/// Фабрика адаптеров файловых процессов
	/// </summary>
	public interface IProcessAdapterFactory
	{
		/// <summary>
		/// Создает адаптер процесса для файла
		/// </summary>
		IProcessAdapter Create(IWin32Window owner, IFileAdapter file);
	}

	/// <summary>
	/// Операция, вызываемая по завершению редактирования файла
	/// </summary>
	public delegate void FileEditFinishedDelegate(IFileSource file, string fileName, bool modified, bool processExited,
		System.Exception exception);

	/// <summary>
	/// Duplicate marks a request cancelled as a copy of one already pending.
	/// </summary>
	public enum RequestCancelReason
	{
		Error,
		Expired,
		Duplicate,
	}

	public interface ISessionContext : System.IDisposable
	{
		/// <summary>
		/// Возвращает объект, обеспечиваюий доступ к серверу данных.
		/// </summary>
		Data.IDataManager DataSource { get; }

		/// <summary>
		/// ExecutionStage below is settable here, so every object parsed in this session reads the
		/// same stage.
		/// </summary>
		IRuntimeObjectManager ObjectManager { get; }

		Talbevia.Client.CommonTypes.IClientRepositoryManager RepositoryManager { get; }

		/// <summary>
		/// Текущая стадия разбора runtime объектов
		/// </summary>
		ExecutionStage ExecutionStage { get; set; }
	}

	/// <summary>
	/// Провайдер контекста пользовательской сессии.
	/// </summary>
	public interface ISessionContextProvider
	{
		// позволяет получить текущий контекст
		ISessionContext GetCurrentContext();

		// создает экземпляр нового контекста
		ISessionContext CreateInstance();
		/// <summary>
		/// Returns an ISessionContext, so the caller can get a context back when switching.
		/// </summary>
		ISessionContext SetContext(ISessionContext context);
	}

	/// <summary>
	/// Родительский список объектов в терминах runtime-объектов.
	/// </summary>
	public interface IRuntimeObjectListContainer : IObjectListContainer
	{
		/// <summary>
		/// Looks up a child list by its name.
		/// </summary>
		IRuntimeObjectList this[string listName] { get; }
	}
}
