using System;
using System.ServiceModel;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    public static class Connection
    {
        /// <summary>
        /// Must match a named binding in the application configuration file; the constructor throws
        /// when it is absent.
        /// </summary>
        private const string BindingConfigurationName = "DorvaDor32_NamedPipes";

        public static EndpointAddress CreateAddress(Int32 processID)
        {
            return new EndpointAddress(string.Format("net.pipe://localhost/TalbeVia32/pipe{0}", processID));
        }

        public static NetNamedPipeBinding CreateBinding()
        {
            return new NetNamedPipeBinding(BindingConfigurationName);
        }

        /// <summary>
        /// Event name keyed by pid, for example "DorvaDor32#4120", so both sides derive the
        /// same name.
        /// </summary>
        public static String GetEventName(int pid)
        {
            return string.Format("DorvaDor32#{0}", pid);
        }
    }
}
