/*
 * Error cases for the external call: not installed, or no file returned.
 */
namespace TalbeVia.SmartControls.ExternalCallRoot
{
    public enum FenreMexError
    {
        NotInstalled,
        NoFileReturned
    }
}
