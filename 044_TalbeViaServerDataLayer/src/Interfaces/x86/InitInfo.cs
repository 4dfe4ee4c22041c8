/*
 * Gathers document server, exchange, security and report settings, plus a license manager server
 * name, into one initialization payload.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public class InitInfo
    {
        public DocumentServerInfo DSInfo { get; set; }
        public string LicenseManagerServer { get; set; }
        public ExchangeInfo ExchInfo { get; set; }
        public SecurityInfo SecurityInfo { get; set; }
		public MakeReportInfo ReportInfo { get; set; }
    }
}
