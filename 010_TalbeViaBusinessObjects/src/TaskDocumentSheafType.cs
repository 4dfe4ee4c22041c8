/*
 * Wraps one DataRow, on top of LockableObject, as a record for a type of task-document link,
 * holding a code and a name. Both values are read from and written to the inherited Attributes
 * collection. Each setter rejects null and any string longer than the limit that its
 * Get...MaxLength method looks up in the entity's attribute metadata. The entity defines no
 * references of its own.
 */
using System.Data;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// ТПУ "Тип «Документооборотная папка задачи»"
    /// </summary>
    [PublicInterface(typeof(ITaskDocumentSheafType))]
    [EntityName(EntityName)]
    public sealed class TaskDocumentSheafType : LockableObject, ITaskDocumentSheafType
    {
        /// <summary>
        /// Logger passed to the Logged exceptions thrown by the Code and Name setters.
        /// </summary>
        private static ILog __log = LogManager.GetLogger(typeof(TaskDocumentSheafType));

        #region Метаинформация

        /// <summary>
        /// Имя сущности
        /// </summary>
        public const string EntityName = "TASKDOCUMENTSHEAFTYPE";

        #region Атрибуты

        /// <summary>
        /// Имя атрибута "Код"
        /// </summary>
        public const string Attr_Code = "Code";

        /// <summary>
        /// Имя атрибута "Название"
        /// </summary>
        public const string Attr_Name = "Name";

        #endregion Атрибуты

        #region Ссылки

        #endregion Ссылки

        #endregion Метаинформация

        /// <summary>
        /// Конструктор
        /// </summary>
        public TaskDocumentSheafType(DataRow dataRow)
            : base(dataRow)
        {
        }

        /// <summary>
        /// Длина кода
        /// </summary>
        public int GetCodeMaxLength()
        {
            // Fetched on each call from the metadata for TASKDOCUMENTSHEAFTYPE.Code; the Code
            // setter calls it once per assignment.
            return AttributeTools.GetAttributeMaxLength(EntityName, Attr_Code);
        }

        /// <summary>
        /// Код
        /// </summary>
        public string Code
        {
            get
            {
                string code = Attributes.GetString(Attr_Code); ;
                return code;
            }
            set
            {
                // An empty code passes, since only null and over-length values are refused.
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                int maxLength = GetCodeMaxLength();

                // Inclusive limit: if it is 10, a 10-character code is stored and an 11-character
                // one throws, leaving the old code in place.
                if (value.Length > maxLength)
                {
                    throw new LoggedArgumentException(__log, "Длина кода не должна превышать {0} знаков.", maxLength);
                }

                Attributes[Attr_Code] = value;
            }
        }

        /// <summary>
        /// Длина названия
        /// </summary>
        public int GetNameMaxLength()
        {
            return AttributeTools.GetAttributeMaxLength(EntityName, Attr_Name);
        }

        /// <summary>
        /// Название
        /// </summary>
        public string Name
        {
            get
            {
                string name = Attributes.GetString(Attr_Name); ;
                return name;
            }
            set
            {
                if (value == null)
                {
                    throw new LoggedArgumentNullException(__log, "value");
                }

                // Same rule as Code, but checked against the limit for the Name attribute, which
                // can differ from the code's.
                int maxLength = GetNameMaxLength();

                if (value.Length > maxLength)
                {
                    throw new LoggedArgumentException(__log, "Длина названия не должна превышать {0} знаков.", maxLength);
                }

                // Written only after both checks pass.
                Attributes[Attr_Name] = value;
            }
        }

        #region Специфические свойства
        #endregion Специфические свойства

    }
}
