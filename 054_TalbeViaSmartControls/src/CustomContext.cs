using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Реализация <see cref="ICustomContext"/>
    /// </summary>
    public class CustomContext : ICustomContext
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // список контекстов и указателей на формы, для которых они устанавливались.
        // указатели нужны для того, чтобы корректно сбрасывать контекст при закрытии форм
        private List<System.Tuple<object, Form>> values = new List<System.Tuple<object, Form>>();

        /// <summary>
        /// Текущий контекст (последний добавленный в <see cref="values"/> или null в случае отссутсвия записей
        /// </summary>
        public object Current
        {
            get
            {
                // The last added entry is current, like the top of a stack; empty gives null.
                if (values.Count > 0)
                    return values[values.Count - 1].Item1;
                return null;
            }
        }

        /// <summary>
        /// Список контекстов
        /// </summary>
        public IList<object> All
        {
            // Returns a new list, oldest first; changing it does not change the stored contexts.
            get { return values.Select(v => v.Item1).ToList(); }
        }

        /// <summary>
        /// Добавление контекста.
        /// </summary>
        /// <param name="customContext">объект контекста</param>
        /// <param name="owner">форма(указатель на форму, инициировавшую установку контекста)</param>
        public void Add(object customContext, Form owner)
        {
            // Null contexts are dropped, so Current is null only when nothing is stored. The owner
            // may be null.
            if (customContext != null)
                values.Add(new System.Tuple<object, Form>(customContext, owner));
        }

        /// <summary>
        /// Удаление всех записей, ассоциированных с данной формой
        /// </summary>
        /// <param name="owner">форма</param>
        public void RemoveAll(Form owner)
        {
            int count = this.values.Count;
            if (count == 0)
                return;

            // Every entry of this owner is removed, not just the top one, so Current falls back to
            // the newest context of another form. Forms are compared by reference, and a null
            // owner removes entries added with a null owner.
            this.values = this.values.Where(v => v.Item2 != owner).ToList();

            int afterCount = this.values.Count;
            // Logs only when something was removed; the form is identified by its hash code.
            if(afterCount!=count)
            {
                if (owner == null)
                    log.InfoFormat("RemoveAll. {0} contextes released for NULL form",(count-afterCount));
                else
                    log.InfoFormat("RemoveAll. {0} contextes released for form hash={1}", (count - afterCount),owner.GetHashCode());
            }
        }

        public void Clear()
        {
            // Drops every context whatever its owner, without logging.
            values.Clear();
        }
    }
}
