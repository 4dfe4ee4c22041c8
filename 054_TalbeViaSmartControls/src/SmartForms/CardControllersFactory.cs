/*
 * Supplies the card attribute controllers for the client. Both controllers are unavailable here.
 */
using System;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;

namespace TalbeVia.SmartForms
{
    /// <summary>
    /// Controllers of the card's attribute controls for the client (ControllerFactory.Current).
    /// </summary>
    public class CardControllersFactory : IApplicationControllers
    {
        /// <summary>
        /// Every read throws NotSupportedException, so callers must not ask this factory for either
        /// controller.
        /// </summary>
        public IAttributeControllerFactory AttributeViewController
        {
            get { throw new NotSupportedException("No attribute view controller exists in this client."); }
        }

        public IAttributeControllerFactory AttributeChoiceViewController
        {
            get { throw new NotSupportedException("No attribute choice view controller exists in this client."); }
        }
    }
}
