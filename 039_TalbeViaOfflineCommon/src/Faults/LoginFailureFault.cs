/*
 * Serializable fault that copies the exception's text into Message when given one.
 */
using System;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public class LoginFailureFault : AASBaseFault
    {
        public LoginFailureFault(Exception ex)
        {
            // With a null exception, Message keeps its default of null.
            if (ex != null)
                Message = ex.Message;
        }
    }
}
