using System.Collections.Generic;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Получатели сообщения (поручения): пользователи, роли, группы, подразделения и
    /// организации в порядке добавления.
    /// </summary>
    public class ReceiverCollection : List<SubjectInfo>
    {
        public ReceiverCollection()
        {
        }

        /// <summary>
        /// Копия коллекции получателей.
        /// </summary>
        public ReceiverCollection(IEnumerable<SubjectInfo> receivers)
            : base(receivers)
        {
        }
    }
}
