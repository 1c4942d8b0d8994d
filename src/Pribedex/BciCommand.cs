/*
 * Gives fixed string names to commands and numeric codes to command results and login kinds; none
 * of these types has any behavior of its own.
 */
namespace Pribedex {
	internal static class CommandName {
		
		public const string Ping = "Ping";
		public const string PingSession = "PingSession";
		public const string GetVersion = "GetVersion";
		public const string Echo = "Echo";

		public const string RestoreSession = "Restore";
		public const string DeviceInfo = "DeviceInfo";
		public const string Login = "Login";
		public const string Logout = "Logout";

		/// <summary>
		/// Several constants carry values unlike their names, such as LicenseValid holding "Ask";
		/// go by the string value.
		/// </summary>
		public const string LicenseValid = "Ask";
		public const string LicenseValidSession = "AskS";
		public const string DeleteSession = "DeleteSession";

		public const string SwitchApplication = "SwitchApp";
		public const string SwitchStandalone = "SWLICSA";
		public const string SwitchNetwork = "SWLICNIC";
		public const string GetSession = "GET";
		public const string ListSessions = "LIST";
		public const string HasValidSessions = "ANY";

		public const string PutFile = "PUTFILE";
		public const string ClearFiles = "CLEARFILES";

		public const string ImportSession = "ImportSession";
		public const string ExportSession = "ExportSession";
		public const string SeedFile = "SeedFile";
	}

	public enum CommandStatus {
		/// <summary>
		/// None is 99 because 0 is taken by Succeed, so an unset CommandStatus field defaults to
		/// Succeed.
		/// </summary>
		None = 99,
		FileAuth = 1,
		Succeed = 0,
		Failed = -1,
		Cancel = -2,
		LoginAccountNotFound = -100,
		LoginLicenseNotFound = -101,
	}

	public enum LoginType {
		Network = 0,
		Permanent = 1,
		Trial = 2,
	}

}
