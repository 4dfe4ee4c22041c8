using System.Reflection;

using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository.Constraints
{
    /// <summary>
    /// Ограничение отрицания. Возвращает истину только если
    /// ложно то выражение помещенное в отрицание
    /// </summary>
    public class NotConstraint : Constraint, INotConstraint
    {
        IConstraint subConstraint;

        /// <summary>
        /// Конструктор
        /// <param name="subConstraint">Выражение, отрицание которого призведется</param>
        /// </summary>
        public NotConstraint(IConstraint subConstraint)
        {
            log.Debug("Конструктор, вход");
            // A null sub-constraint is rejected here, so every constructed instance holds one.
            this.subConstraint = subConstraint;
            if (subConstraint == null)
            {
                throw new RepositoryException("Не указано отрицающееся утверждение для отрицающего ограничения", log);                
            }
            log.Debug("Конструктор, выход");
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Выражение, отрицание которого призведется
        /// </summary>
        public IConstraint SubConstraint
        {
            get { return subConstraint; }
        }

        /// <summary>
        /// Обновляет данные ссылающиеся на сущность
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="Repository"></param>
        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");
            // The constructor already rejects null. The cast below gives null for an IConstraint
            // that is not a Constraint, and the call then throws NullReferenceException.
            if (subConstraint == null)
                throw new RepositoryException("Не задано вложенное ограничение", log);
            (subConstraint as Constraint).UpdateData(entity, Repository);
            log.Debug("Метод UpdateData, выход");
        }

        /// <summary>
        /// Дублирует ограничение не включая в него данные зависящие от контекста
        /// </summary>
        /// <returns>Дубликат ограничения</returns>
        /// <remarks>Метод дублировает ограничение выполняя полное копирование всех его данных, без копирования данных
        /// зависящих от контекста выполнения. Эти данные должны инициализироваться заново.</remarks>
        public override IConstraint Clone()
        {
            // The sub-constraint is cloned rather than shared, and the constructor rejects a null
            // clone with RepositoryException.
            return new NotConstraint(subConstraint.Clone());
        }
    }
}
