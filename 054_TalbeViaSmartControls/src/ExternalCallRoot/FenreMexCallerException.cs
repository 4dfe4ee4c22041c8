/*
 * Exception carrying a FenreMexError, which GetResourceCode maps to a resource key so callers can
 * look up a message for the failure.
 */
using System;

namespace TalbeVia.SmartControls.ExternalCallRoot
{
    public class FenreMexCallerException : Exception
    {
        public FenreMexError ErrorCode { get; private set; }

        public string GetResourceCode()
        {
            switch (ErrorCode)
            {
                case FenreMexError.NotInstalled:
                    return "usrErrGetFenreMex";
                case FenreMexError.NoFileReturned:
                    return "usrErrFileScan";
                default:
                    // Any error without a key throws, so a new FenreMexError value needs a case
                    // here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the error code is stored; no message is passed to the base Exception.
        /// </summary>
        public FenreMexCallerException(FenreMexError error)
        {
            this.ErrorCode = error;
        }
    }
}
