namespace TalbeVia.VisualControls.Interfaces.AttributeControlTypes
{
    /// <summary>
    /// Marks an attribute control shown as a tree; the values converter picks the kind of displayed values by it.
    /// </summary>
    public interface ITreeView
    {
    }
}
