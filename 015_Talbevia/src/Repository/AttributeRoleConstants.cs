namespace TalbeVia.Repository
{
    /// <summary>
    /// Role names are compared as plain strings, so renaming a value changes what stored or
    /// overlaid role text matches.
    /// </summary>
    internal class AttributeRoleConstants
    {

        /// <summary>
        /// The create role constant
        /// </summary>
        public const string Create = "createRole";
        /// <summary>
        /// The update role constant
        /// </summary>
        public const string Update = "updateRole";
        /// <summary>
        /// the any constant
        /// </summary>
        public const string Any = "Optional";
        /// <summary>
        /// the client constant
        /// </summary>
        public const string Client = "ClientOnly";
        /// <summary>
        /// the client only constant
        /// </summary>
        public const string ClientUseOnly = "ClientUseOnly";
        /// <summary>
        /// the server constant
        /// </summary>
        public const string Server = "ServerOnly";
        /// <summary>
        /// the unused constant
        /// </summary>
        public const string Unused = "Unused";
        /// <summary>
        /// The server check constant
        /// </summary>
        public const string ServerCheck = "ServerCheck";
    }
}
