/*
 * Serializable security settings: an enable switch, a path, an identifier and prefix, and a
 * container with its password and use flag.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public sealed class SecurityInfo
    {
        public bool Enabled { get; set; }


        public string Path { get; set; }
        public string SecurityID { get; set; }
        public string Prefix { get; set; }
        public string Container { get; set; }
        public string Password { get; set; }
        public Boolean UseContainer { get; set; }
    }
}
