/*
 * Keeps the id of the last deputy user as a string in the user settings. A missing value, a
 * non-numeric value or a value at or below zero means there is no deputy.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Configuration;
using TalbeVia.GuiBase;

namespace TalbeVia.Client
{
	/// <summary>
	/// Запомненный режим работы за доверителя: идентификатор пользователя, за которого работали в
	/// прошлый раз, в настройках пользователя (PersistentDeputy, Id).
	/// </summary>
	public class PersistentDeputy
	{
		public bool DeputyExists
		{
			// For example, "" fails to parse, giving 0 and false. "-5" parses but is not above
			// zero.
			get { return DeputyObjId > 0; }
		}

		public long DeputyObjId
		{
			get
			{
				string id = ConfigurationHelper.UserConfig.GetConfigurationString(ConfigurationConstants.PersistentDeputy, ConfigurationConstants.PersistentDeputyId, string.Empty);
				long result;
				return long.TryParse(id, out result) ? result : 0;
			}
		}

		public void Save(ICurrentUser user)
		{
			ConfigurationHelper.UserConfig.SetConfigurationString(ConfigurationConstants.PersistentDeputy, ConfigurationConstants.PersistentDeputyId, user.UserID.ToString());
			ConfigurationHelper.UserConfig.SaveSettings();
		}

		/// <summary>
		/// Stores an empty string, which DeputyObjId reads back as 0. Nothing is written when no
		/// deputy is stored.
		/// </summary>
		public void Remove()
		{
			if (!DeputyExists)
				return;
			ConfigurationHelper.UserConfig.SetConfigurationString(ConfigurationConstants.PersistentDeputy, ConfigurationConstants.PersistentDeputyId, string.Empty);
			ConfigurationHelper.UserConfig.SaveSettings();
		}
	}
}
