/*
 * Extends the report parameter contracts for runtime use: the collection gains user IDs, an export
 * mode, read-only WYSIWYG and auto-size flags and a report ID setter, and each parameter gains
 * setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes.Report;

namespace TalbeVia.CommonTypes
{
    public interface IReportParametersRuntime : IReportParameters, IEnumerable<IReportParameter>
    {
         Guid PhysicalUserID { get; set; }

         Guid UserID { get; set; }

         FastReportExportType FastReportExportMode { get; set; }
         
         bool WysiwygFastReport { get; }
         
         bool AutoSize { get; }

         void SetReportID(int id);

         /// <summary>
         /// Hides the inherited enumerator, so foreach over this interface yields
         /// IReportParameterRuntime items.
         /// </summary>
         new IEnumerator<IReportParameterRuntime> GetEnumerator();
    }

    public interface IReportParameterRuntime : IReportParameter
    {
        void SetParameterName(string newName);

        void SetParameterDefaultValue(object newValue);

        void SetParameterBreak(bool newValue);

        void SetParameterWidth(int newValue);
    }
}
