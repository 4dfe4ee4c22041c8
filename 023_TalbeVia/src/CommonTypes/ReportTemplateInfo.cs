/*
 * Plain data holder for a report template; ToString gives e.g. "Summary (Id: 3, Type: 2)".
 */
namespace TalbeVia.CommonTypes
{
    public class ReportTemplateInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ReportTypeId { get; set; }

        public override string ToString()
        {
            return string.Format("{0} (Id: {1}, Type: {2})", Name, Id, ReportTypeId);
        }
    }
}
