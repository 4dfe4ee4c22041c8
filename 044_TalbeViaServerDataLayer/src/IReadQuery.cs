/*
 * A read query. It keeps separate lists for plain, view, changed, mixed and calculated attribute
 * entries, adds and removes attributes by object or by name, and pages through StartFrom and
 * Count, with CalculateCount and HasPagingSettings alongside.
 */
using System.Collections.Generic;

using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IReadQuery : IQuery
   {
      IList<IAttributeEntry<IServerAttribute>> Attributes { get; }
      IList<IAttributeEntry<IServerViewAttribute>> ViewAttributes { get; }
      IList<IAttributeEntry<IServerAttribute>> ChangedAttributes { get; }
      IList<IAttributeEntry> MixedAttributes { get; }
      IList<IAttributeEntry> CalculatedAttributes { get; }
      void AddViewAttribute(IServerViewAttribute attribute);
      void AddAttribute(IServerAttribute attribute);
      void AddAttribute(string attributeName);
      void RemoveViewAttribute(IServerViewAttribute attribute);
      void RemoveAttribute(IServerAttribute attribute);
      bool CalculateCount { get; set; }
      bool HasPagingSettings { get; }
      int StartFrom { get; set; }
      int Count { get; set; }
      /// <summary>
      /// Only this overload sets a sort mode and whether the attribute appears in the result. The
      /// other AddAttribute overloads take neither.
      /// </summary>
      void AddAttribute(IServerAttribute attribute, SortModes sortMode,
                        bool includeInResult);
   }
}
