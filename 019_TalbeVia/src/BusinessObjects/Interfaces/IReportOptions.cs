/*
 * Three settable flags: show parameters form, wait form, report file.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	public interface IReportOptions
	{
        bool ShowParametersForm { get; set; }

        bool ShowWaitForm { get; set; }

        bool ShowReportFile { get; set; }
	}
}
