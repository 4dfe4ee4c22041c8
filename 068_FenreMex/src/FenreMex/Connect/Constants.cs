/*
 * Holds shared string constants: two timeout setting keys and the WCF contract's namespace, name
 * and configuration name.
 */
namespace FenreMex.Connect
{
    public static class Constants
    {
        public const string FenreMexOperationTimeout = "FenreMexOperationTimeout";
        public const string FenreMexConnectTimeout = "FenreMexConnectTimeout";

        public static class Contract
        {
            public const string Namespace = "FenreMex.Connect";
            public const string Name = "IFenreMexContract";
            /// <summary>
            /// Resolves to FenreMex.Connect.IFenreMexContract at compile time.
            /// </summary>
            public const string ConfigurationName = Namespace + "." + Name;
        }
    }
}
