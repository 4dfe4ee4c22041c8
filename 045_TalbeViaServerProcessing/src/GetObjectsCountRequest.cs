/*
 * Counts the objects of one entity type that a user can read, optionally filtered by an XML
 * constraint parsed in the constructor. Execute resolves the entity from the current repository
 * and builds a read query with no group attributes. It attaches the constraint when there is one
 * and stores the count from SimpleDataLoader.GetCount in Response. Any failure while counting is
 * rethrown as a ProcessingException that names the object type.
 */
using System;
using log4net;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Constants;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;

namespace TalbeVia.Server.Processing
{
	public class GetObjectsCountRequest : ReadRequest
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private string objectType;
		private IConstraint constraint;

		public GetObjectsCountRequest(IObjectContainer container, IUserData user, string objectType, string constraint) :
			base(container, user, null, null)
		{
			this.objectType = objectType;
			// The XML text is parsed once, here; when the parse yields null, Execute adds no
			// filter.
			this.constraint = ConstraintLoader.LoadXmlConstraints(constraint);
		}

		public override void Execute()
		{
			IServerEntity entity = null;

			IServerRepository rep = Container.DataManager.RepositoryManager.CurrentRepository;
			entity = rep.GetEntity(objectType);
			ReadQuery query = new ReadQuery(entity, null);
			AddLoadingAttributes(query, CommonTypes.ServerTypes.GroupAttributes.None, null);
			if (constraint != null)
			{
				// The constraint is parsed without an entity, so it must be bound to the resolved
				// entity before the query uses it.
				constraint.SetEntity(entity);
				query.AddConstraint(constraint);
			}
			try
			{
				Response = SimpleDataLoader.GetCount(Container.DataManager, query, User);
			}
			catch (Exception ex)
			{
				throw new ProcessingException(log, ex, "Возникли ошибки при получении количества объектов типа {0}, запрос GetObjectsCountRequest", objectType);
			}
		}
	}

}
