/*
 * Exposes read-only form data: the component container, caption, caption object name and type, a
 * ReadOnly flag, and an ElementPosition for TalbeviaInCaption.
 */
using System.ComponentModel;

namespace TalbeVia.GuiBase.Providers
{
    public interface ILocalizableForm
    {
        IContainer ComponentContainer { get; }
        ElementPosition TalbeviaInCaption { get; }
        string CaptionObjectName { get; }
        bool ReadOnly { get; }
        string CaptionObjectType { get; }
        string Caption { get; }
    }
}
