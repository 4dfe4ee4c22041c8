/*
 * Numeric result codes: zero is success, and each failure kind, from authentication errors to
 * cancellation by the user, has its own multiple of ten.
 */
namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
    public enum ExitCodes
    {
        SuccessCode                 = 0,
        AuthentificationErrorCode   = 10,
        SaveToDirectoryErrorCode    = 20,
        SaveToServerErrorCode       = 30, 
        BuildToFileErrorCode        = 40,
        NoActiveCardErrorCode       = 50,
        ConnectionToServerFailedCode= 60,
        CancelledByUserCode         = 70,
    }
}
