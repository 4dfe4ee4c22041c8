/*
 * Defines a collection of typed attribute entries that adds lookup, a presence test and removal by
 * attribute name, plus insertion at an index. Each entry carries its attribute, sort mode, a
 * result-inclusion flag, a settable value and its value source.
 */
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Repository;
using System;
using BaseTypes = TalbeVia.CommonTypes;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public interface IAttributeCollection : System.Collections.Generic.ICollection<IAttributeEntry<IServerAttribute>>, System.Collections.Generic.IEnumerable<IAttributeEntry<IServerAttribute>>, System.Collections.IEnumerable
    {
        bool Contains(string name);
        IAttributeEntry<IServerAttribute> this[string name] { get; }

        bool Remove(string name);
        void InsertItem(int index, IAttributeEntry<IServerAttribute> item);
    }

    public interface IAttributeEntry
    {
        ISimpleDataMember Attribute { get; }

        SortModes SortMode { get; }
        bool IncludeInResult { get; }
        Object Value { get; set; }
        ValueSource Source { get; }
    }

    public interface IAttributeEntry<TAttribute> : IAttributeEntry
    {
        /// <summary>
        /// Hides the untyped Attribute of the base interface, so implementers provide both, one of
        /// them explicitly.
        /// </summary>
        TAttribute Attribute { get; }
    }
}
