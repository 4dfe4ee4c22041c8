/*
 * Attribute schema lookups: a collection of AttributeInfo addressable by name, and a dictionary of
 * such schemas keyed by list name, both with Contains.
 */
using System.Collections;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ISchemaProvider : ICollection<AttributeInfo>, IIdentifiable
    {
        bool Contains(string name);
        AttributeInfo this[string name] { get; }
    }

    public interface ISchemaProviderList : IDictionary 
    {
        bool Contains(string name);
        ISchemaProvider this[string listName] { get; }
    }
}
