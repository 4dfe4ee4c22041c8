using System;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer.Locks.Service;

namespace TalbeVia.Server.DataLayer.Locks
{
	/// <summary>
	/// Provides methods for working with lock keys.
	/// </summary>
	public static class LockItemConstants
	{
		/// <summary>
		/// Number added for translating sessions to lock items.
		/// </summary>
		public const Int32 SessionPrefix = 1000000;

		/// <summary>
		/// Number added for translating mail rules to lock items.
		/// </summary>
		public const Int32 MailRulePrefix = 2000000;

		/// <summary>
		/// Converts the session id to a <see cref="LockItem"/> instance to use with the locking mechanism.
		/// </summary>
		/// <param name="id">The id of the session.</param>
		/// <returns>The corresponding <see cref="LockItem"/>.</returns>
		public static LockItem GetSessionKey(Int64 id)
		{
			// The key is the pair {prefix, id}, so a session id can never match a mail rule key
			// for the same number, since the first elements differ (1000000 against 2000000).
			return new LockItem(LockType.Exclusive, new Int64[] { SessionPrefix, id });
		}

		/// <summary>
		/// Converts the user id to a <see cref="LockItem"/> instance to use with the locking mechanism.
		/// </summary>
		/// <param name="userId">The id of the user.</param>
		/// <returns>The corresponding <see cref="LockItem"/>.</returns>
		/// <remarks>As a rule, the method accepts an actual user id, because user ids are
		/// not used as keys in other places.</remarks>
		public static LockItem GetMailRuleKey(Int64 userId)
		{
			// Each user has one exclusive key for all of that user's mail rules, e.g. user 42
			// gives {2000000, 42}.
			return new LockItem(LockType.Exclusive, new Int64[] { MailRulePrefix, userId });
		}
	}
}
