/*
 * Record for one scheduled entry: its key, action, status and next run time, plus an optional last
 * run time and last status.
 */
using System;

namespace TalbeVia.Client.Offline
{
	public class SchedulerItem
	{
		public ScheduleKey Key
		{
			get;
			set;
		}

		public SyncActions Action
		{
			get;
			set;
		}

		public int Status
		{
			get;
			set;
		}

		public DateTime NextRun
		{
			get;
			set;
		}

		public DateTime? LastRun
		{
			get;
			set;
		}

		public int? LastStatus
		{
			get;
			set;
		}

		public override string ToString()
		{
			// The o format gives round-trip ISO 8601 timestamps. A null LastRun or LastStatus
			// prints as empty text.
			return string.Format("Key={0} Action={1} Status={2} NextRun={3:o} LastRun={4:o} LastStatus={5}", Key, Action, Status, NextRun, LastRun, LastStatus);
		}
	}
}
