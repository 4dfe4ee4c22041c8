/*
 * The base query. It names the entity and child, holds a constraint extended through
 * AddConstraint, and carries hints and a request context.
 */
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IQuery
   {
      IServerEntity Entity { get; }
      IServerChild Child { get; }
      void AddConstraint(IConstraint additionalConstraint);
      IConstraint Constraint { get; }
      IQueryHints Hints { get; }
      IRequestContext RequestContext { get; }
   }
}
