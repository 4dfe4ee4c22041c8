using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Holds settings that control how a report is shown.
	/// </summary>
	public class ReportOptions : IReportOptions
	{
		#region Properties
        /// <summary>
        /// Determines if report parameters form will be shown when report parameters are needed.
        /// </summary>
        public Boolean ShowParametersForm
        { get; set; }
        /// <summary>
        /// Determines if wait form will be shown to indicate that report has not been generated yet.
        /// </summary>
        public Boolean ShowWaitForm
        {
            // Auto-property; it stays false until set, like the other flags here.
            get;
            set;
        }
        /// <summary>
        /// Determines if external reports viewer will be used. In this instance, built-in report viewer will not be displayed.
        /// Instead,  RTF report will be produced.
        /// </summary>
        public Boolean ShowReportFile
        { get; set; }
        #endregion
	}
}
