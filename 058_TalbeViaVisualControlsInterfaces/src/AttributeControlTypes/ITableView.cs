/*
 * Contract for table views that apply grid settings and export table settings.
 */
using System;

namespace TalbeVia.VisualControls.Interfaces.AttributeControlTypes
{
    public interface ITableView
    {
        void ApplyTableSettings(object gridSettings);
        void ExportTableSettings(String configurationNode);
    }
}
