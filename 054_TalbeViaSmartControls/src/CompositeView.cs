/*
 * A localizable control that holds one ProcessorView, which can be read or replaced through a
 * virtual property.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls;

namespace TalbeVia.SmartControls
{
    public class CompositeView : LocalizableControl
    {
        private ProcessorView objectProcessor;

        /// <summary>
        /// The setter stores whatever it is given, including null, with no check.
        /// </summary>
        public virtual ProcessorView Processor
        {
            get { return objectProcessor; }
            set { objectProcessor = value; }
        }

        public CompositeView() : base()
        {
        }
    }
}
