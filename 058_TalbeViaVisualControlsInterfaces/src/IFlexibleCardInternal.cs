using System.Collections.Generic;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using System.ComponentModel;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Objects, implementing this interface are main containers of views (controls).
	/// All views (controls) and controllers, managed by the card,
	/// also should implement the IEntity_Specific_... (resp. IDockableCard_...) interface.
	/// </summary>
	public interface IFlexibleCardInternal : IFlexibleCard, IFlexibleCardView, ICurrentDocumentOperation, IValidationSupport
	{
		/// <summary>
		/// Controllers attached to this card; each can be bound to a view.
		/// </summary>
		ICollection<IAttachedController> Controllers { get; }

        void FireCompleteCallMethodEvent(CallMethodEventArgs result);
        void FireCompleteListOperationEvent(ListOperationEventArgs result);
        void FireContextAddedEvent(object customContext);

        /// <summary>
        /// Called before the card is detached, so controllers and views can let go of it.
        /// </summary>
        void BeforeDetach();

        /// <summary>
        /// Setting Cancel in the args is meant to stop the save; OnSaved follows only a save that
        /// went ahead.
        /// </summary>
        void OnSaving(CancelEventArgs args);
        void OnSaved();
	}
}
