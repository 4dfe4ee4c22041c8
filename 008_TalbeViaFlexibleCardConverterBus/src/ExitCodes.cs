namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
    /// <summary>
    /// Values step by ten, one per failure kind; zero alone means success and becomes the process
    /// exit code.
    /// </summary>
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

        // the names the program start uses
        SUCCESFUL_COMPILATION       = SuccessCode,
        AUTHENTICATION_ERROR        = AuthentificationErrorCode,
        COMPILATION_ERROR           = BuildToFileErrorCode,
        NOTHING_TO_COMPILE          = NoActiveCardErrorCode,
        CONNECTION_ERROR            = ConnectionToServerFailedCode,
        STOPPED_BY_USER             = CancelledByUserCode
    }
}
