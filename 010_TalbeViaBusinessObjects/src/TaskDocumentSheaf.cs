/*
 * Wraps one DataRow as a link between a task and a document, with a comment and a link type.
 * Scalar values are read and written through the inherited Attributes collection under the Attr_
 * names. Document, Task and Type resolve and store their references under those same names through
 * GetReference and SetReference. The comment setter checks length against a limit taken from the
 * entity's attribute metadata, and ContainerList uses the linked task to find the list that holds
 * this object.
 */
using System.Data;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;


namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// ТПУ "Связь задачи с документом"
    /// </summary>
    [PublicInterface(typeof(ITaskDocumentSheaf))]
    [EntityName(EntityName)]
    public sealed class TaskDocumentSheaf : ObjectListSupplier, ITaskDocumentSheaf
    {
        /// <summary>
        /// Logger passed to the Logged exceptions thrown by the setters below.
        /// </summary>
        private static ILog __log = LogManager.GetLogger(typeof(TaskDocumentSheaf));

        #region Метаинформация

        /// <summary>
        /// Имя сущности
        /// </summary>
        public const string EntityName = "TASKDOCUMENTSHEAF";

        #region Атрибуты

        /// <summary>
        /// Имя атрибута "Комментарий"
        /// </summary>
        public const string Attr_Comment = "Comment";


        /// <summary>
        /// Имя атрибута "ИД документа"
        /// </summary>
        public const string Attr_DocumentID = "DOCUMENT";

        /// <summary>
        /// Имя атрибута "ИД задачи"
        /// </summary>
        public const string Attr_TaskID = "TASK";

        /// <summary>
        /// Имя атрибута "ИД типа"
        /// </summary>
        public const string Attr_TypeID = "TYPE";

        #endregion Атрибуты

        #region Ссылки

        /// <summary>
        /// Имя ссылки "Документ"
        /// </summary>
        public const string Ref_Document = "DOCUMENT";

        /// <summary>
        /// Имя ссылки "Задача"
        /// </summary>
        public const string Ref_Task = "TASK";

        /// <summary>
        /// Имя ссылки "Тип"
        /// </summary>
        public const string Ref_Type = "TYPE";

        #endregion Ссылки

        #endregion Метаинформация

        /// <summary>
        /// Конструктор
        /// </summary>
        public TaskDocumentSheaf(DataRow dataRow)
            : base(dataRow)
        {
        }

        /// <summary>
        /// Длина комментария
        /// </summary>
        public int GetCommentMaxLength()
        {
            // The limit is fetched on every call, not kept in a field; the Comment setter calls
            // this once per assignment.
            return AttributeTools.GetAttributeMaxLength(EntityName, Attr_Comment);
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment
        {
            get
            {
                string comment = Attributes.GetString(Attr_Comment); ;
                return comment;
            }
            set
            {
                // Null is refused outright; an empty string passes both checks, since its length 0
                // never exceeds the limit.
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                int maxLength = GetCommentMaxLength();

                // The check is inclusive: with a limit of 200, a 200-character comment is stored
                // and a 201-character one throws, with the limit put in the message.
                if (value.Length > maxLength)
                {
                    throw new LoggedArgumentException(__log, "Длина комментария не должна превышать {0} знаков.", maxLength);
                }

                // Reached only after both checks, so a rejected value leaves the stored comment
                // unchanged.
                Attributes[Attr_Comment] = value;
            }
        }


        #region Специфические свойства

        /// <summary>
        /// Список - содержатель этого объекта
        /// </summary>
        public override IModifiableRuntimeObjectList ContainerList
        {
            get
            {
                // The container is derived from the Task reference rather than stored, so a link
                // without a task has no container list.
                ITask container = Task;
                if (container == null)
                {
                    return null;
                }

                // The task's DocumentSheafs collection is treated as the modifiable list that owns
                // this link.
                return CommonTools.Cast<IModifiableRuntimeObjectList>(container.DocumentSheafs);
            }
        }

        /// <summary>
        /// Сссылка на Документ (ID)
        /// </summary>
        public long DocumentID
        {
            get
            {
                // Reads the raw key from the attribute that the Document reference also uses,
                // without going through GetReference.
                return Attributes.GetLong(Attr_DocumentID);
            }
        }
        /// <summary>
        /// Ссылка на Документ
        /// </summary>
        public IDocument Document
        {
            get
            {
                // Resolved under Attr_DocumentID, whose value equals Ref_Document, then cast to
                // IDocument.
                var rel = GetReference(Attr_DocumentID);
                var result = CommonTools.Cast<IDocument>(rel, true);
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                // A link cannot be cleared through this setter, because null throws before
                // SetReference is reached; Task and Type follow the same rule.
                SetReference(Attr_DocumentID, value);
            }
        }
        /// <summary>
        /// Сссылка на Задача (ID)
        /// </summary>
        public long TaskID
        {
            get
            {
                return Attributes.GetLong(Attr_TaskID);
            }
        }
        /// <summary>
        /// Ссылка на Задача
        /// </summary>
        public ITask Task
        {
            get
            {
                // ContainerList relies on this getter, so the task resolved here decides which
                // list holds the link.
                var rel = GetReference(Attr_TaskID);
                var result = CommonTools.Cast<ITask>(rel, true);
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                SetReference(Attr_TaskID, value);
            }
        }
        /// <summary>
        /// Сссылка на Тип (ID)
        /// </summary>
        public long TypeID
        {
            get
            {
                return Attributes.GetLong(Attr_TypeID);
            }
        }
        /// <summary>
        /// Ссылка на Тип
        /// </summary>
        public ITaskDocumentSheafType Type
        {
            get
            {
                var rel = GetReference(Attr_TypeID);
                var result = CommonTools.Cast<ITaskDocumentSheafType>(rel, true);
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                SetReference(Attr_TypeID, value);
            }
        }

        #endregion Специфические свойства

    }
}
