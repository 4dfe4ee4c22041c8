/*
 * Shows a named list taken from a document business object. DisplayedList looks the list up by
 * ListName through the document's indexer. It falls back to the inherited list when no document is
 * shown or ListName is empty. CanDisplayObject accepts only business objects whose IsA("DOCUMENT")
 * check passes.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.ViewPicker;
using System.Data;
using System.Linq;

namespace TalbeVia.SmartControls
{
    public class DocumentView : SpecificListView
    {
        /// <summary>
        /// Null when the shown object is not a Document, which sends DisplayedList down the
        /// inherited path.
        /// </summary>
        protected BusinessObjects.Document DisplayedDocument
        {
            get
            {
                return DisplayedObject as BusinessObjects.Document;
            }
        }

        public override IRuntimeObjectList DisplayedList
        {
            get
            {
                if (null != this.DisplayedDocument &&
                    !string.IsNullOrEmpty(this.ListName))
                {
                    return CommonUtils.Cast<IRuntimeObjectList>(
                        this.DisplayedDocument
                        [this.ListName], true);
                }

                return base.DisplayedList;
            }
        }

        public override bool CanDisplayObject(IDocumentViewDocument objectToDisplay)
        {
            return 
                (objectToDisplay is IBusinessObject) && 
                (objectToDisplay as IBusinessObject).IsA("DOCUMENT");
        }
    }
}
