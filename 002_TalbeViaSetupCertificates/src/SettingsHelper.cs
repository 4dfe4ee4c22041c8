/*
 * Reads the installer settings from appSettings and falls back to built-in defaults when a key is
 * absent.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Setup.Certificates
{
	public static class SettingsHelper
	{
		public static string SubjectName
		{
			get
			{
				// Defaults to the machine name.
				return AppSettingsHelper.GetAppSettingsString(ConfigurationConstants.SubjectName, Environment.MachineName);
			}
		}

		public static System.Security.Cryptography.X509Certificates.StoreLocation StoreLocation
		{
			get
			{
				return AppSettingsHelper.GetAppSettingsEnum(ConfigurationConstants.StoreLocation, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
			}
		}

		/// <summary>
		/// Cached on first read so that ValidFrom and every ValidTo derived from it use the same
		/// UTC instant.
		/// </summary>
		private static DateTime? _validFrom;
		public static DateTime ValidFrom
		{
			get
			{
				if (_validFrom == null)
				{
					_validFrom = DateTime.UtcNow;
				}
				return _validFrom.Value;
			}
		}

		public static DateTime ValidTo
		{
			get
			{
				// Validity is given in years and defaults to 30, so a start time T gives an end of
				// T plus 30 years.
				return ValidFrom.AddYears(AppSettingsHelper.GetAppSettingsInt(ConfigurationConstants.Validity, 30));
			}
		}

		public static ServerType ServerType
		{
			get
			{
				return AppSettingsHelper.GetAppSettingsEnum(ConfigurationConstants.ServerType, ServerType.Both);
			}
		}

		public static IEnumerable<string> GrantAccessUsers
		{
			get
			{
				var userNames = AppSettingsHelper.GetAppSettingsString(ConfigurationConstants.PrivateKeyGrantAccessUserNames, "NETWORK SERVICE");

				// The value is semicolon-separated: "a;b" yields a and b, and doubled or trailing
				// semicolons leave empty entries in the list.
				return userNames.Split(new [] {';'});
			}
		}
	}
}
