/*
 * Plain holder that bundles a GenericXmlSecurityToken with a session Guid and fault details (code,
 * subcode, message). It has no logic, so callers decide which fields are filled.
 */
using System;
using System.IdentityModel.Tokens;

namespace TalbeVia.CommonTypes.Authorization
{

    public class SecurityTokenContainer
    {
        public GenericXmlSecurityToken Token
        {
            get; set;
        }

        public Guid SessionID
        {
            get; set;
        }

        public FaultCodes Fault
        {
            get; set;
        }

        public string FaultSubCode { get; set; }

        public string FaultMessage { get; set; }
    }
}
