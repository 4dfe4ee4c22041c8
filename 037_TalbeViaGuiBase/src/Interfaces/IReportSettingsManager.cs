/*
 * Stores and reads parameter values for each report, keyed by an integer report ID.
 */
using System.Collections.Generic;

namespace TalbeVia.GuiBase.Interfaces
{
  public interface IReportSettingsManager
  {
    void SetParametersForReport(int reportId, IEnumerable<ParamWithValue> paramValues);
    IEnumerable<ParamWithValue> GetParamValuesForReport(int reportId);
  }
}
