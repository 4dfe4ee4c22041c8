/*
 * Negates a single nested constraint. The constructor rejects a null one with RepositoryException.
 * UpdateData passes the same entity and repository on to it, and Clone builds a new negation
 * around a clone of it.
 */
using System.Reflection;
using log4net;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
	public class NotConstraint : Constraint, INotConstraint
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IConstraint subConstraint;

		public NotConstraint(IConstraint subConstraint)
		{
			log.Debug(@"Конструктор, вход");

			this.subConstraint = subConstraint;

			if (subConstraint == null)
			{
				throw new RepositoryException("Не указано отрицающееся утверждение для отрицающего ограничения", log);
			}

			log.Debug(@"Конструктор, выход");
		}

		public IConstraint SubConstraint
		{
			get { return subConstraint; }
		}

		internal override void UpdateData(IEntity entity, IRepository Repository)
		{
			log.Debug(@"Метод UpdateData, вход");

			if(subConstraint == null)
			{
				throw new RepositoryException("Не задано вложенное ограничение", log);
			}

			(subConstraint as Constraint).UpdateData(entity, Repository);

			log.Debug(@"Метод UpdateData, выход");
		}

		public override IConstraint Clone()
		{
			return new NotConstraint(subConstraint.Clone());
		}
	}
}
