/*
 * Base for objects that have a card, addressed through the CardID attribute. The Card property
 * reads the "CARD" reference and writes through the "CardID" reference. GetReferenceID supplies
 * the CARD reference identifier from CardID scaled by 10000. CardIntID reads the same attribute as
 * an int and throws a LoggedException when it is absent.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using log4net;

using System.Reflection;
using System.Data;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
	/// Класс объектов, имеющих карточку.
	/// </summary>
	[EntityName("CARDDESCRIBED")]
    public abstract class CardDescribed : SecuredObjectList
    {
        #region Protected constructors
        /// <summary>
        /// Конструктор, принимающий строку данных.
        /// </summary>
        protected CardDescribed(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор.
        /// </summary>
        protected CardDescribed(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }
        #endregion Protected constructors

        /// <summary>
        /// Получить ссылку на экземпляр класса, хранящего карточку
        /// </summary>
        public new IFlexibleCardInfo Card
        {
            get
            {
                // The as-cast yields null when the CARD reference is not an IFlexibleCardInfo.
                var c = GetReference("CARD");
                return c as IFlexibleCardInfo;
            }
            // A value that is not an IIdentifiableBusinessObject is passed to SetReference as
            // null.
            set { SetReference("CardID", value as IIdentifiableBusinessObject); }
        }

        /// <summary>
        /// Свойство, возвращающее GUID карточки объекта.
        /// </summary>
        public virtual Guid CardID
        {
            // The same CardID attribute is read as a Guid here, as an int in CardIntID and as a
            // long in GetReferenceID.
            get { return Attributes.GetGuid("CardID"); }
            set { Attributes["CardID"] = value; }
        }

        protected int CardIntID
        {
            get
            {
                // Message placeholders: {0} is ID, {1} ObjectType, {2} the missing attribute name
                // "CardID".
                if (!Attributes.Contains("CardID"))
                    throw new LoggedException(log, "Не удалось определить тип карточки: отсутствует атрибут {2}; id {0}, entity {1}", ID, ObjectType, "CardID");
                return Attributes.GetInt("CardID");
            }
        }
        #region Protected members
        /// <summary>
        /// Возвращаемый идентификатор карточки.
        /// </summary>
        protected override long GetReferenceID(string name)
        {
            if (name == "CARD" && Attributes.Contains("CardID"))
            {
                // Example: CardID 12 yields reference ID 120000; without a CardID attribute, or
                // for any other name, the base implementation decides.
                return Attributes.GetLong("CardID") * 10000;
            }
            return base.GetReferenceID(name);
        }

        #endregion Protected members

        /// <summary>
        /// Логгер.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
