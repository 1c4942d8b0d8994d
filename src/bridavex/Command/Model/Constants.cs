/*
 * Defines the numeric codes shared by the command layer. CommandType gives each command a fixed
 * code, grouped by area in blocks of a hundred, and each code has a matching response class.
 * CommandStatus reports outcomes: zero is success, the positive values are non-error states, and
 * failures are negative, grouped into bands of a thousand. The other enums name license and login
 * modes and trial results.
 */
using bridavex.Command.Model;
using System;

namespace bridavex.Command.Model
{
    /// <summary>
    /// The values are explicit and sparse, which leaves room in each band. For example, the 600
    /// band holds the session lookups at 610 to 615 and the create and delete commands at 630, 650
    /// and 670. Renumbering an entry changes the integer that command maps to.
    /// </summary>
    internal enum CommandType
    {
        ScanRuntime = 100,
        ValidateInput = 110,
        Ping = 200,
        Authentication = 300,
        GetAuthNFormSetting = 301,
        Deauthentication = 310,
        GetAccessToken = 320,
        Authorization = 330,
        Deauthorization = 340,
        Reauthorization = 350,
        AuthNAndAuthZ = 360,
        GetAuthNAndAuthZFormSetting = 361,
        ExportSeedFile = 370,
        ImportActivationFile = 371,
        ExportDeactivationFile = 372,
        ValidateTrialFile = 380,
        ImportTrialFile = 381,
        CheckLicenseToken = 400,
        BorrowLicense = 500,
        ReturnLicense = 501,
        GetSessions = 600,
        GetSessionByTemporaryKey = 610,
        GetSessionByTemporaryKeyAndApplicationId = 611,
        GetSessionByDeveloperKeyAndApplicationId = 612,
        GetSessionBySessionId = 613,
        GetSessionBySessionIdAndApplicationSetId = 614,
        GetSessionByServerUrl = 615,
        CreateSession = 630,
        DeleteSession = 650,
        DeleteSessionLicense = 670,
        GetLatestVersion = 700,
        GetUpdaterSetting = 710
    }
}

namespace bridavex
{
    /// <summary>
    /// Most failure bands begin with a base member followed by the specific cases: -3003 falls in
    /// the -3000 band, whose base is NetworkError. Failed (-1) and Cancel (-2) are general codes
    /// outside the bands, and FileAuth (1) and None (99) are the only positive values.
    /// </summary>
    public enum CommandStatus
    {
        Succeed = 0,
        Failed = -1,

        None = 99,

        FileAuth = 1,

        Cancel = -2,

        InvalidInput = -1000,

        DeveloperKeyLimitError = -1010,

        ApplicationIdLimitError = -1020,

        EmailAddressLimitError = -1030,

        EmailAddressFormatError = -1031,

        PasswordLimitError = -1040,

        LicenseTypeLimitError = -1050,

        AutoLogoutLimitError = -1060,

        ProcessNameLimitError = -1070,

        SeedFileFlagLimitError = -1080,

        BorrowTermDateLimitError = -1090,

        ServerUrlLimitError = -1100,

        ServerUrlFormatError = -1101,

        LicenseStatusLimitError = -1110,

        PribedexError = -2000,

        PribedexNotFound = -2001,

        PribedexConnectionError = -2002,

        PribedexCompatibilityError = -2003,

        PribedexSignatureError = -2004,

        NetworkError = -3000,

        NoNetworkConnection = -3001,

        ApiConnectionError = -3002,

        ProxyAuthenticationRequired = -3003,

        AccountError = -4000,

        AccountNotFound = -4001,

        AccountNotMatched = -4010,

        AuthenticationFileNotFound = -4011,

        LicenseError = -5000,

        LicenseNotFound = -5001,

        LicenseExpired = -5002,

        LicenseNotAvailable = -5003,

        ApplicationNotFound = -5004,

        Invalidate = -5005,

        AttachedLicenseNotFound = -5006,

        TrialAlreadyUsed = -5007,

        ConcurrentUsed = -5008,

        BorrowedLicense = -5009,

        Terminated = -6001,

        Unauthorized = -6002,
    }

    /// <summary>
    /// None is 0, so a LicenseType field that is never assigned reads as None.
    /// </summary>
    public enum LicenseType
    {
        None,

        Network,

        Borrow,

        Standalone,
    }

    /// <summary>
    /// Network is 0, so a LoginType that is never assigned reads as Network.
    /// </summary>
    public enum LoginType
    {
        Network,

        Standalone,

        Trial,
    }

    public enum LicenseStatus
    {
        Single,

        Multi,
    }

    /// <summary>
    /// Succeed and Failed use the same 0 and -1 as CommandStatus. Expired is -2, which in
    /// CommandStatus means Cancel, so the two enums do not match beyond those first two values.
    /// </summary>
    public enum TrialState
    {
        Succeed = 0,

        Failed = -1,

        Expired = -2,
    }
}
