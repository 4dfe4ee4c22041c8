/*
 * Plain container with no logic: two mode flags, a sequence of AttributeValue variants and an
 * IObjectList, all freely settable.
 */
using System.Collections.Generic;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.VisualControls
{
    public class SelectionFormState
    {
        public bool MultiSelectMode { get; set; }

        public bool TreeViewMode { get; set; }

        public IEnumerable<AttributeValue> Variants { get; set; }

        public IObjectList ObjectList { get; set;}
    }
}
