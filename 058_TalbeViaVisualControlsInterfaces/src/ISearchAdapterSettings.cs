/*
 * Search adapter options for separator character, multi-select and auto-search attributes, plus a
 * read-only popup flag.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.VisualControls.Interfaces
{
    public interface ISearchAdapterSettings
    {
        char Separator { get; set; }

        bool MultiSelect { get; set; }

        bool NeedToShowPopup { get; }

        bool UseAutoSearchAttributes { get; set; }
    }
}
