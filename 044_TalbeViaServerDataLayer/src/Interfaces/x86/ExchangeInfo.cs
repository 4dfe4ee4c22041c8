/*
 * Serializable exchange settings: client system, logging switch and file, database type, alias and
 * credentials, document server name and port, security switch, file location and security system
 * name.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public class ExchangeInfo
    {
        public int ClientSystem { get; set; }
        public bool LogLevel { get; set; }
        public string LogFile { get; set; }
        public string DBType { get; set; }
        public string DBAlias { get; set; }
        public string DBLogin { get; set; }
        public string DBPassword { get; set; }
        public string DSName { get; set; }
        public Int32 DSPort { get; set; }
        public Boolean EnableSecurity { get; set; }
        
        public string FileLocation { get; set; }
        public string SecuritySystem { get; set; }
    }
}
