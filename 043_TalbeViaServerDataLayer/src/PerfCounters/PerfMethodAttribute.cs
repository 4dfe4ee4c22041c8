using System;

namespace TalbeVia.Server.DataLayer.PerfCounters
{
    /// <summary>
    /// Sets the performance counter name used for the marked method instead of the method name
    /// </summary>
    [AttributeUsage( System.AttributeTargets.Method, AllowMultiple = false, Inherited = true )]
    public class PerfMethodAttribute : Attribute
    {
        public PerfMethodAttribute( string methodName )
        {
            MethodName = methodName;
        }
        public string MethodName { get; private set; }
    }
}
