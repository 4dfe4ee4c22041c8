using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Attribute view of this library (the base of its attribute controls)
    /// </summary>
    internal interface IAttributeViewInternal : IAttributeView
    {
    }
}
