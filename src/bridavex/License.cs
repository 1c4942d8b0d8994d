using System.Collections.Generic;

namespace bridavex
{
    /// <summary>
    /// License details read by GetLicense. An untouched instance reads as a failure: Status
    /// Failed, empty strings and metadata, no license type and no perpetual license (-1).
    /// </summary>
    public class License
    {
        public string ApplicationName { get; set; } = string.Empty;

        public string Grade { get; set; } = string.Empty;

        /// <summary>
        /// Email address of the license's user.
        /// </summary>
        public string User { get; set; } = string.Empty;

        public bool IsLicenseValid { get; set; }

        public LicenseType LicenseType { get; set; } = LicenseType.None;

        public bool IsTrial { get; set; }

        public string BorrowTermDate { get; set; } = string.Empty;

        public string TermDate { get; set; } = string.Empty;

        public Dictionary<string, string> UserMeatadata { get; set; } = new Dictionary<string, string>();

        public CommandStatus Status { get; set; } = CommandStatus.Failed;

        public bool IsAutoAttach { get; set; }

        public int PerpetualLicenseId { get; set; } = -1;
    }
}
