/*
 * Internal view container services that hand out a selection form for an object type,
 * select-objects forms for a type array or a map of types to constraints, auto-search bound to a
 * control, and custom filter edit forms, and that also show error messages.
 */
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.VisualControls.Interfaces
{
	public interface IViewContainerInternal : IViewContainer
	{
		ISelectionForm GetSelectionForm(string objectType);
        void ShowError(string message);

        ISelectObjectsForm GetSelectObjectsForm(string[] objectTypes, bool multiSelect);
        ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes, bool multiSelect);

        IAutoSearch CreateAutoSearch(Control control, IList<string> entityNames, int maxItemsCount);

        ICustomFilterEditForm GetCustomFilterEditForm(ICustomFilter customFilter, IEntity entity);
	}
}
