/*
 * A smart-form view element that supplies an adapter for exporting its list.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public interface IExportableListOwner : ISmartFormElement, IView
    {
        IExportableListAdapter ExportableListAdapter { get; }
    }
}
