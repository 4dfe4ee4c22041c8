using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    public partial class ReceiverCollection
    {
        /// <summary>
        /// Тип первого получателя (ответственного исполнителя) или null, если получателей нет.
        /// </summary>
        public string FirstReceiverType
        {
            get { return FirstReceiver != null ? FirstReceiver.Type : null; }
        }

        /// <summary>
        /// Объект получателя из справочника MEMBERS или null, если его там нет.
        /// </summary>
        public static IBusinessObject GetReceiverObject(Guid receiverId)
        {
            return VocabulariesLists.Instance["MEMBERS"][(CompoundKey)receiverId];
        }

        /// <summary>
        /// Заменяет получателей списком <paramref name="receivers"/>, сохраняя их порядок.
        /// </summary>
        public void RestoreReceiverList(IEnumerable<SubjectInfo> receivers)
        {
            var copy = new List<SubjectInfo>(receivers);
            Clear();
            AddRange(copy);
        }
    }
}
