namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    public delegate void AnaliticalReportEventHandler(object sender, AnaliticalReportEventArgs e);
}
