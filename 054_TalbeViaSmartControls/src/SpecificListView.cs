/*
 * Base for list views that show one named child list of the displayed object, picked by the
 * ListName a subclass supplies.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.ViewPicker;
using System.Data;
using System.Linq;

namespace TalbeVia.SmartControls
{
    public class SpecificListView : ObjectListView
    {
        /// <summary>
        /// Empty here, so an instance of this class itself always falls back to the inherited
        /// DisplayedList; subclasses override it to choose a list.
        /// </summary>
        protected virtual string ListName
        {
            get
            {
                return string.Empty;
            }
        }

        public override IRuntimeObjectList DisplayedList
        {
            get
            {
                if (DisplayedObject is IObjectListContainer &&
                    !string.IsNullOrEmpty(this.ListName))
                {
                    return CommonUtils.Cast<IRuntimeObjectList>(
                        (DisplayedObject as IObjectListContainer)[this.ListName], true);
                }

                return base.DisplayedList;
            }
        }

        /// <summary>
        /// Does nothing in this class; it is a virtual hook for subclasses.
        /// </summary>
        public virtual void MakeConfigNode(string parentObjectType, string parentID)
        {
        }
    }
}
