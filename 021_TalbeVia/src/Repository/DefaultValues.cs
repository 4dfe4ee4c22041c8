/*
 * Converts an attribute's create and update role strings into AttributeRoleValue values once, in
 * the constructor, and then answers questions about them. The Is methods test for one exact role,
 * and the May methods accept a set of roles. The two string properties turn a role back into text
 * that the constructor accepts again. Unknown, null or empty text becomes Any, so every attribute
 * ends up with a role. Text is matched case-sensitively against the AttributeRoleConstants
 * strings.
 */
using System;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Both role fields are readonly and set only in the constructor, so an instance never changes
    /// after it is built.
    /// </summary>
    public class AttributeRole
    {
        private readonly AttributeRoleValue _create;
        private readonly AttributeRoleValue _update;

        /// <summary>
        /// Either argument may be null or empty; that role then becomes Any.
        /// </summary>
        public AttributeRole(string createRole, string updateRole)
        {
            _create = Convert(createRole);
            _update = Convert(updateRole);
        }

        /// <summary>
        /// For example, "ServerOnly" maps to Server, while "serveronly" or null falls through to
        /// Any.
        /// </summary>
        private AttributeRoleValue Convert(string role)
        {
            var text = role;
            if (string.IsNullOrEmpty(text))
            {
                return AttributeRoleValue.Any;
            }

            switch (text)
            {
                case AttributeRoleConstants.Any:
                    return AttributeRoleValue.Any;
                case AttributeRoleConstants.Client:
                    return AttributeRoleValue.Client;
                case AttributeRoleConstants.ClientUseOnly:
                    return AttributeRoleValue.ClientUseOnly;
                case AttributeRoleConstants.Server:
                    return AttributeRoleValue.Server;
                case AttributeRoleConstants.Unused:
                    return AttributeRoleValue.Unused;
                case AttributeRoleConstants.ServerCheck:
                    return AttributeRoleValue.ServerCheck;
                default:
                    return AttributeRoleValue.Any;
            }
        }

        /// <summary>
        /// True only for ClientOnly; each Is check singles out one role, whereas the May checks
        /// accept several.
        /// </summary>
        public bool IsFillOnClientForCreation()
        {
            if (AttributeRoleValue.Client==_create)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Client fill is allowed for Any, Client, ServerCheck and ClientUseOnly, so only Server
        /// and Unused rule it out.
        /// </summary>
        public bool MayBeFilledOnClientForCreation()
        {
            if (AttributeRoleValue.Any == _create || AttributeRoleValue.Client == _create || AttributeRoleValue.ServerCheck == _create || AttributeRoleValue.ClientUseOnly == _create)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Server fill is allowed for Any, Server and ServerCheck, so Any and ServerCheck are the
        /// roles that both sides may fill.
        /// </summary>
        public bool MayBeFilledOnServerForCreation()
        {
            if (AttributeRoleValue.Any == _create || AttributeRoleValue.Server == _create || AttributeRoleValue.ServerCheck == _create)
            {
                return true;
            }
            return false;
        }

        public bool IsFillOnServerForCreation()
        {
            if (AttributeRoleValue.Server == _create)
            {
                return true;
            }
            return false;
        }

        public bool IsFillOnClientForUpdate()
        {
            if (AttributeRoleValue.Client == _update)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts the same three roles as server fill at creation.
        /// </summary>
        public bool MayBeFilledOnServerForUpdate()
        {
            if (AttributeRoleValue.Server == _update || AttributeRoleValue.Any == _update || AttributeRoleValue.ServerCheck==_update)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts the same four roles as client fill at creation.
        /// </summary>
        public bool MayBeFilledOnClientForUpdate()
        {
            if (AttributeRoleValue.Any == _update || _update==AttributeRoleValue.Client || _update==AttributeRoleValue.ServerCheck || _update==AttributeRoleValue.ClientUseOnly)
            {
                return true;
            }
            return false;
        }

        public bool IsFillOnServerForUpdate()
        {
            if (AttributeRoleValue.Server == _update)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ClientUseOnly counts as unused here while still being client-fillable, so it answers
        /// true both here and in MayBeFilledOnClientForCreation.
        /// </summary>
        public bool IsUnusedForCreation()
        {
            if (AttributeRoleValue.Unused == _create || _create==AttributeRoleValue.ClientUseOnly)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// As at creation, both Unused and ClientUseOnly report unused.
        /// </summary>
        public bool IsUnusedForUpdate()
        {
            if (AttributeRoleValue.Unused == _update || _update == AttributeRoleValue.ClientUseOnly)
            {
                return true;
            }
            return false;
        }

        public bool IsCheckOnServerForCreation()
        {
            if (AttributeRoleValue.ServerCheck == _create)
            {
                return true;
            }
            return false;
        }

        public bool IsCheckOnServerForUpdate()
        {
            if (AttributeRoleValue.ServerCheck == _update)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each role back to the text Convert accepts, so Server gives "ServerOnly" and Any
        /// gives "Optional", and the result can be passed back to the constructor.
        /// </summary>
        public string createRoleToString 
        {
            get 
            {
                var strRole="";
                // ClientUseOnly must be handled before the other checks, because
                // IsUnusedForCreation would also match it and return "Unused"; its enum member
                // name equals the ClientUseOnly constant.
                if (_create==AttributeRoleValue.ClientUseOnly)
                {
                    return _create.ToString();
                }
                if (IsFillOnClientForCreation())
                {
                    strRole+=AttributeRoleConstants.Client;
                }
                else if (IsFillOnServerForCreation())
                {
                    strRole+=AttributeRoleConstants.Server;
                }
                else if (IsCheckOnServerForCreation())
                {
                    strRole += AttributeRoleConstants.ServerCheck;
                }
                else if (IsUnusedForCreation())
                {
                    strRole += AttributeRoleConstants.Unused;
                }
                else
                {
                    strRole += AttributeRoleConstants.Any;
                }
                return strRole;
            }
        }

        /// <summary>
        /// Unused is tested before ServerCheck here, the reverse of the create version, but once
        /// ClientUseOnly is handled the branches are exclusive, so each role still gets its own
        /// text.
        /// </summary>
        public string updateRoleToString
        {
            get
            {
                var strRole = "";

                if (_update == AttributeRoleValue.ClientUseOnly)
                {
                    return _update.ToString();
                }
                if (IsFillOnClientForUpdate())
                {
                    strRole += AttributeRoleConstants.Client;
                }
                else if (IsFillOnServerForUpdate())
                {
                    strRole += AttributeRoleConstants.Server;
                }
                else if (IsUnusedForUpdate())
                {
                    strRole += AttributeRoleConstants.Unused;
                }
                else if (IsCheckOnServerForUpdate())
                {
                    strRole += AttributeRoleConstants.ServerCheck;
                }
                else
                {
                    strRole += AttributeRoleConstants.Any;
                }
                return strRole;
            }
        }

    }

    /// <summary>
    /// Role texts matched exactly and case-sensitively by AttributeRole.Convert; Any is spelled
    /// "Optional", Client is "ClientOnly" and Server is "ServerOnly".
    /// </summary>
    internal class AttributeRoleConstants
    {
        public const string Create = "createRole";

        public const string Update = "updateRole";

        public const string Any = "Optional";

        public const string Client = "ClientOnly";

        public const string ClientUseOnly = "ClientUseOnly";

        public const string Server = "ServerOnly";

        public const string Unused = "Unused";

        public const string ServerCheck = "ServerCheck";
    }
}
