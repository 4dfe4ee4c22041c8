/*
 * Non-generic IList of attribute columns with typed Add, Remove, Contains, an indexer hiding
 * IList's object indexer, AddRange and GetValues.
 */
using System.Collections;
using TalbeVia.CommonTypes;

namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAttributeColumnsCollection: IList
    {
        IAttributeColumn Add(IAttributeColumn ac);
        void Remove(IAttributeColumn ac);
        bool Contains(IAttributeColumn ac);
        IAttributeColumn this[int i]{ set; get; }
        void AddRange(IAttributeColumn[] ac);
        IAttributeColumn[] GetValues();
    }
}
