using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AgreementWorkPlan;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.DocWork;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using log4net;
using ILog = log4net.ILog;
using TalbeVia.GuiBase;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.DocOperations;
using System.Xml.Linq;

namespace TalbeVia.BusinessObjects.DocumentStrategy
{
    /// <summary>
    /// Strategy for a registered document in a working journal. It can be moved to another journal
    /// or archived, but not restored.
    /// </summary>
    class RegisteredDocumentStrategy : Document.DocumentStrategyBase
    {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public RegisteredDocumentStrategy(Document doc): base(doc)
        {
        }

		public override IModifiableRuntimeObjectList ContainerList
	    {
	        get
	        {
                var journal = Document.Journal;
               	if (journal == null)
		        {
			        // A missing journal is only logged here, and execution still reaches the cast
			        // below.
			        Document.LogDocumentStateError("ContainerList");

			        bool isMinimalMode = Document.IsInMode("Minimal");
					object innerJournal = ((IDictionary<string, object>)Document.Attributes)["JournalID"];
		        }

				// The working list is "DOCUMENTS", while the archive strategy uses
				// "ARCHIVEDOCUMENTS".
				return (IModifiableRuntimeObjectList)((ObjectListContainer)(AbstractJournal)this.Document.Journal)["DOCUMENTS"];
	        }
	    }

		public override string EntityName
	    {
		    get
		    {
                if (Document.CardID == Guid.Empty) return "REGISTEREDDOCUMENT";
                return Document.BuildDocumentEntityName(DocumentType, Document.CardID);
		    }
	    }

	    public override DocumentType DocumentType
        {
            get { return DocumentType.RegisteredDocument; }
            set { base.DocumentType = value; }
        }

	    public override void Move(IJournal journal, bool renumber)
	    {
		    // The target must be a Journal instance, because its ID is sent to the server.
		    Journal destJournal = journal as Journal;

			// Заблокировать документ
			Document.LockObject();
		    string msg;
		    // A lock held by someone else is reported with that editor's name, and a LockException
		    // is kept as the inner exception.
		    if (!Document.IsMyLock) 
		    {
				msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUnableLockToMoveToJournal");
			    string errMessage = string.Format(msg, Document.CurrentEditorName);
				throw new BusinessLayerException(errMessage, new LockException(errMessage, log), log);
		    }

		    // The current number text and its numeric index go to the server together with the
		    // renumber flag.
		    string registrationNumber = Document.Attributes.GetString("RegistrationNumber");
		    int registrationNumberIndex = Document.Attributes.GetInt("Number");

		    try
		    {
			DataSource.MoveDocument(
				Document.ID, destJournal.ID,
				registrationNumber, 
				registrationNumberIndex, 
				renumber);

            // Runs only after the server move has succeeded, and before the document is
            // unregistered from the object model.
            ContainerList.RemoveObject(Document);

            // После операции изменения журнала в списке документов второго журнала появлялась дублирующая
            // запись. Потому что перемещенный в другой журнал документ все еще оставался
            // зарегистрированным в модели ObjectManager. И когда затем грузился список
            // документов второго журнала - вновь создавался прокси-объект документа, а
            // поскольку документ в модели уже был - создавался дубликат.
            ((IBusinessObjectFactory)ObjectManager.Instance).UnregisterObject( Document );

		    }
		    finally
		    {
            ((RegularBusinessObject) Document).UnlockObject();
		    }
	    }

        // сокращенный вариант операции MoveToArchive
        public override void MoveToArchive(bool checkActiveInstruction)
        {
            try
            {
                Document.LockObject();
                if (!Document.IsMyLock) throw new BusinessLayerException(@"errUnableLockToMoveToArchive", log);

                // Read before the server call, as on the restore path, so that the journal's list
                // is loaded.
                var journalDocuments = ContainerList;
                try
                {
                    DataSource.MoveDocumentToArchive(Document.ID, checkActiveInstruction);
                }
                catch (AccessDeniedException)
                {
                    // Access and operation denials propagate with their own types. Every other
                    // error is wrapped below.
                    throw;
                }
                catch (OperationDeniedException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new BusinessLayerException("При перемещении документа в архив произошла ошибка на стороне сервера.", e, log);
                }

                // Removal and Purged marking happen only when the cached list has entries.
                if (journalDocuments.Count > 0)
                {
                    journalDocuments.RemoveObject(Document);
                    this.Document.State = ObjectState.Purged;
                }
            }
            finally
            {
                // Always unlocks and refreshes, including after a failed lock.
                Document.UnlockObject();
                Document.Refresh();
            }
        }

        public override void RestoreFromArchive()
        {
			throw new NotSupportedException(@"Операция восстановления из архива вызвана для неархивного документа");
        }

		public override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
		{
			base.FillObjectData(objectBuilder, action, excludeAttributes);

			// Only on creation is the registration number rewritten into server notation. A null
			// or empty number is left as the base class filled it.
			if (action == @"CREATE")
			{
				// Рег. номер при создании всегда заполняется как атрибут, образуемый из данных о нумераторе и шаблоне (т.е. не может прийти как РК).
				if (!string.IsNullOrEmpty(Document.RegistrationNumber))
				{
					string regnumToServer = GuiTemplateToServerTemplate(Document.RegistrationNumber);
					objectBuilder["RegistrationNumber"] = regnumToServer;
				}
			}
		}

		private static string SeqNumberClientMacro
		{
			// Read from resources on every access, so the macro text follows the resource set in
			// use.
			get { return TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "SeqNumberMacro"); }
		}

		/// <summary>
		/// Перевод формата шаблона нумератора с формата клиента в нотацию сервера
		/// </summary>
		/// <param name="registrationNumber"> Шаблон номера в нотации GUI. </param>
		/// <returns> Шаблон номера в нотации сервера. </returns>
		internal static string GuiTemplateToServerTemplate(string registrationNumber)
		{
			// Every occurrence of the client macro is replaced. For example, with the macro
			// "<Счетчик>", "ВХ-<Счетчик>" becomes "ВХ-~N~". A null argument throws.
			string regnumToServer = registrationNumber.Replace(SeqNumberClientMacro, @"~N~");
			return regnumToServer;
		}

		/// <summary>
		/// Функция преобразования шаблона регистрационного номера, заданного в формате нуммератора ЛД,
		/// в шаблон, соответствующий внутреннему формату клиентской библиотеки GuiTemplates.cs
		/// </summary>
		/// <param name="numberTemplate"> Шаблон регистрационного номера в формате ЛД </param>
		/// <returns> Шаблон регистрационного номера в формате клиентской библиотеки GuiTemplates.cs </returns>
		/// <remarks> Заменяет 4 символьную последовательность '~N~' на символ '<Счетчик>', <br/>
		/// символьные константы в одинарных кавычках заменяет на соответствующие ей значения без кавычек. <br/>
		/// Замечание: единственный символ '<Счетчик>' в шаблоне может встречаться только один раз,
		/// в противном случае не гарантируется корректность выполнения функции.
		/// </remarks>
		internal static string LDTemplateToGuiTemplate(string numberTemplate)
		{
			log.DebugFormat("PrepareRegistrationNumber(`{0}`)", numberTemplate);
			// An empty template gives an empty result, and a null one throws.
			var res = new StringBuilder();
			for (int i = 0; i < numberTemplate.Length; i++)
			{
				char c = numberTemplate[i];
				if (c == '\'')
				{
					// A quote without a closing pair raises BusinessLayerException. Text between
					// the quotes is copied without the quotes, so "'ВХ-'" gives "ВХ-".
					int n = numberTemplate.IndexOf('\'', i + 1);
					if (n < 0)
					{
						throw new Interfaces.Exceptions.BusinessLayerException(log, "Не найдена парная кавычка в шаблоне `{0}` (i={1})", 
							numberTemplate, i);
					}
					res.Append(numberTemplate, i + 1, n - (i + 1));
					i = n;
				}
				else if (c == '~')
				{
					// A '~' outside quotes must begin "~N~"; anything else raises
					// BusinessLayerException.
					if (numberTemplate.Substring(i, 3) != "~N~")
					{
						throw new Interfaces.Exceptions.BusinessLayerException(log, "Неверный шаблон номера `{0}` (i={1})", 
							numberTemplate, i);
					}
					res.Append(SeqNumberClientMacro);
					i += 2;
				}
				else
				{
					// Any other character outside quotes ends parsing. The rest of the template is
					// copied unchanged and a warning is logged.
					log.WarnFormat("Неожиданный символ в шаблоне `{0}` (i={1})", numberTemplate, i);
					res.Append(numberTemplate, i, numberTemplate.Length - i);
					break;
				}
			}
			log.DebugFormat("PrepareRegistrationNumber(`{0}`)=`{1}`", numberTemplate, res);
			return res.ToString();
		}

	}
}
