/*
 * Imports a document from an XML-based source into the server, either registering it as new or
 * updating an existing registration found by its UID. TryImport drives the flow. For an existing
 * document, it briefly takes a lock to confirm no one else holds it. It then checks that the
 * source's files exist and resolves a journal. CheckJournal validates that journal against state
 * and rights. A new document with an unsuitable journal can be moved to one the user picks from
 * the suitable ones. Every outcome is reported through the interaction service, and only a
 * successful registration yields a document.
 */
using System;
using System.Linq;

using log4net;

using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Exchange
{
  public sealed class DocumentImportManager : IDocumentImportManager
  {
    private readonly IDocumentImportInteractionService _interactionService;
    private readonly IDocumentImportServerService _serverService;

    /// <summary>
    /// The logger is named after the declaring type, found by reflection rather than written out.
    /// </summary>
    private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public DocumentImportManager(IDocumentImportInteractionService interactionService, IDocumentImportServerService serverService)
    {
      _interactionService = interactionService;
      _serverService = serverService;
    }

    /// <summary>
    /// Uses a default DocumentImportServerService when the caller supplies only the interaction
    /// service.
    /// </summary>
    public DocumentImportManager(IDocumentImportInteractionService interactionService)
      : this(interactionService, new DocumentImportServerService())
    {
    }

    /// <summary>
    /// Failures combine as bits so that one check can report several at once. Appropriate is zero,
    /// so equality with it means no failure bit is set.
    /// </summary>
    [Flags]
    private enum JournalCheckResults
    {
      Appropriate = 0,
      Absent = 1 << 0,
      IsNotOpened = 1 << 1,
      HasNoEditClosedItemsRight = 1 << 2,
      HasNoRegistrationRight = 1 << 3,
      HasNoFileCreateRight = 1 << 4
    }

    /// <summary>
    /// A null journal yields only Absent. Otherwise one rights code is tested (584 for a registered
    /// document, 512 for a new one), the journal's State attribute must equal 1, and code 838 is
    /// tested only when the source carries files.
    /// </summary>
    private static JournalCheckResults CheckJournal(IJournal journal, bool isDocumentRegistered, bool hasDocumentFiles)
    {
      JournalCheckResults results = JournalCheckResults.Appropriate;

      if (journal == null)
        results |= JournalCheckResults.Absent;
      else
      {
        if (isDocumentRegistered)
        {
          // Пользователь, импортирующий документ, должен обладать правами на изменение закрытых 
          // документов и регистрацию - в рамках журнала.
          if (!journal.CheckRight(584L))
            results |= JournalCheckResults.HasNoEditClosedItemsRight;
        }
        else
        {
          // Пользователь, импортирующий документ, должен обладать правами на регистрацию - в рамках журнала.
          if (!journal.CheckRight(512L))
            results |= JournalCheckResults.HasNoRegistrationRight;
        }

        if (journal.Attributes.GetInt("State") != 1)
          results |= JournalCheckResults.IsNotOpened;

        if (hasDocumentFiles && !journal.CheckRight(838L))
          results |= JournalCheckResults.HasNoFileCreateRight;
      }

      return results;
    }

    #region IDocumentImportManager

    public bool TryImport(IDocumentImportSource source, out IDocument document)
    {
      document = null;

      _log.InfoFormat(
        "Инициирован процесс импорта из XML документа с UID '{0}'.",
        source.DocumentUID);

      // Проверяем, зарегистрирован ли документ на сервере.
      IDocument existingDocument;
      // The result decides the rest of the flow: update with a lock check versus registration with
      // a possible journal choice.
      bool isDocumentRegistered = _serverService.TryGetDocument(source.DocumentUID, out existingDocument);

      if (isDocumentRegistered)
        _log.InfoFormat("Документ уже зарегистрирован. Будет проводиться обновление.");
      else
        _log.InfoFormat("Документ ещё не зарегистрирован. Будет проводиться регистрация.");

      // Проверяем наличие файлов документа.
      var docFilesCount = source.Files.Count();

      _log.InfoFormat("Выявлено файлов документа: {0}.", docFilesCount);

      // Zero files means the file-creation right is never demanded by CheckJournal.
      bool hasDocumentFiles = (docFilesCount != 0);

      // Обрабатываем UID журнала файла перед проверкой условий.
      var journalUID = Guid.Empty;
      IJournal journal = null;

      // The lock is taken only as a probe. If IsMyLock is true after refreshing the status, no
      // other user holds the document, and the lock is released at once.
      if (isDocumentRegistered)
      {
        // Монополизируем документ, на который указывает действующая регистрация.
        ILockableObject targetObject = (ILockableObject)existingDocument;
        ILockable targetLockable = (ILockable)existingDocument;

        try
        {
          targetObject.LockObject();
          targetObject.UpdateLockStatus();

          if (targetLockable.IsMyLock)
          {
            // Теперь документ монополизирован и его можно считать однопользовательским.
            targetObject.UnlockObject();
          }
          else
          {
            // Не удалось получить монопольную блокировку на документ. Причина неизвестна.
            _log.InfoFormat("Не удалось получить монопольную блокировку на документ.");

            // Name and current editor are read only to tell the user who is blocking the document.
            var docName = existingDocument.Attributes.GetString("Name");
            var currentEditorID = existingDocument.Attributes.GetLong("CurEditorID");
            var currentEditorName = _serverService.GetUserNameById(currentEditorID);

            _interactionService.OnDocumentBlocked(docName, currentEditorName);

            return false;
          }
        }
        catch (Exception ex)
        {
          _log.ErrorFormat(
            "При попытке импорта документа Рег. №{0} при попытке получения монопольной блокировки произошла ошибка: {1}",
            existingDocument.RegistrationNumber, ex.Message);

          targetObject.UnlockObject();

          var docName = existingDocument.Attributes.GetString("Name");

          _interactionService.OnDocumentLockFailed(docName);

          return false;
        }
      }

      // Проверяем полноту содержимого источника документа.
      if (!source.CheckFilesExistance())
      {
        _log.InfoFormat("Не удалось найти один или несколько файлов, прикрепленных к документу.");

        _interactionService.OnDocumentFilesNotFound();

        return false;
      }

      // Получаем объект журнала.
      if (isDocumentRegistered)
        journal = existingDocument.Journal;
      else 
      {
        if (source.TryGetJournalUID(out journalUID))
          _serverService.TryGetJournal(journalUID, out journal);
      }

      if (journal == null)
        _log.InfoFormat("Журнал документа не задан.");
      else
        _log.InfoFormat("Журнал документа задан. UID журнала: '{0}'.", journal.UID);

      JournalCheckResults journalCheckResult = CheckJournal(journal, isDocumentRegistered, hasDocumentFiles);

      if (journalCheckResult != JournalCheckResults.Appropriate)
      {
        _log.InfoFormat("Журнал документа признан неудовлетворяющим бизнес-требованиям.");

        // An existing registration cannot be moved to another journal, so any failed check ends
        // the import here.
        if (isDocumentRegistered)
        {
          // Документ зарегистрирован, журнал не удовлетворяет требованиям. Однако, нельзя предлагать пользователю другой журнал.

          _log.InfoFormat("Пользователь не имеет прав на операции изменения документа в журнале. Процесс импорта будет прерван.");

          _interactionService.OnDocumentNoEditRight();

          return false;
        }
        else 
        {
          // These branches only choose which message to give before journals are offered. For
          // example, a null journal has only Absent (1), so no branch matches and the list is
          // shown directly. A closed journal lacking the file right gives 2|16 = 18: the first
          // test fails on IsNotOpened, and the second sends OnDocumentNoEditRight.
          if (!journalCheckResult.HasFlag(JournalCheckResults.IsNotOpened) && (journalCheckResult.HasFlag(JournalCheckResults.HasNoRegistrationRight) || journalCheckResult.HasFlag(JournalCheckResults.HasNoEditClosedItemsRight)))
          {
            _log.InfoFormat("Пользователь не имеет прав на регистрацию документа в журнале, доступном ему только на чтение.");
          }
          else if (journalCheckResult.HasFlag(JournalCheckResults.HasNoEditClosedItemsRight) || journalCheckResult.HasFlag(JournalCheckResults.IsNotOpened))
          {
            _log.InfoFormat("Пользователь не имеет прав на внесение изменений в журнал.");
            _interactionService.OnDocumentNoEditRight();
          }
          else if (journalCheckResult.HasFlag(JournalCheckResults.HasNoRegistrationRight))
          {
            _log.InfoFormat("Пользователь не имеет прав на регистрацию документа в журнале.");
            _interactionService.OnDocumentNoCreateRight();
          }
          else if (journalCheckResult.HasFlag(JournalCheckResults.HasNoFileCreateRight))
          {
            _log.InfoFormat("Пользователь не имеет прав на регистрацию файлов документа журнала.");
            _interactionService.OnFileNoCreateRight();
          }

          // Проверяем наличие журналов, которые удовлетворяют условиям регистрации новых документов.
          var journals = _serverService.GetJournals()
            .Where(j => CheckJournal(j, isDocumentRegistered, hasDocumentFiles) == JournalCheckResults.Appropriate).ToArray();

          // With no candidates the user is told so, and nothing is registered.
          if (journals.Length == 0)
          {
            _log.InfoFormat("Отсутствуют журналы, удовлетворяющие бизнес-требованиям. Процесс импорта будет прерван.");

            _interactionService.OnJournalNoAnyAppropriate();

            return false;
          }

          // Предлагаем журналы выбрать вручную.
          if (!_interactionService.TrySelectJournal(journals, out journal))
          {
            _log.InfoFormat("Пользователь решил не указывать журнал. Процесс импорта будет прерван.");

            return false;
          }
        }
      }

      try
      {
        if (isDocumentRegistered)
          _log.InfoFormat("Производится обновление документа.");
        else
          _log.InfoFormat("Производится регистрация документа.");

        // Регистрируем (или обновляем, если документ уже зарегистрирован) документ.
        var registeredDocument = _serverService.RegisterDocument(source.GetContent(), journal.ID);

        if (isDocumentRegistered)
        {
          _log.InfoFormat("Документ обновлён.");
          _interactionService.OnDocumentUpdated(registeredDocument.RegistrationNumber);
        }
        else
        {
          _log.InfoFormat("Документ зарегистрирован.");
          _interactionService.OnDocumentRegistered(registeredDocument.RegistrationNumber);
        }

        // The out parameter is set only here. On every return false it stays null.
        document = registeredDocument;

        return true;
      }
      catch (Exception ex)
      {
        _log.Error("Ошибка при регистрации документа из источника.", ex);
        _interactionService.OnDocumentRegisterationFailed();

        return false;
      }
    }

    #endregion IDocumentImportManager
  }
}
