using System;

namespace TalbeVia.Server.DataLayer.Locks.Service
{
	/// <summary>
	/// Represents an auto-release timer.
	/// </summary>
	sealed class AutoReleaseItem
	{
		/// <summary>
		/// Both fields are set only in the constructor, so an instance never changes once created.
		/// </summary>
		private Int32 requestNumber;
		private DateTime endTime;

		/// <summary>
		/// Creates a new instance of the <see cref="AutoReleaseItem"/> class.
		/// </summary>
		public AutoReleaseItem(Int32 requestNumber, DateTime endTime)
		{
			// The end time is stored as given, with no check that it lies in the future.
			this.requestNumber = requestNumber;
			this.endTime = endTime;
		}

		/// <summary>
		/// Gets the id of the request to which the the timer is currently following.
		/// </summary>
		public Int32 RequestNumber
		{
			get { return this.requestNumber; }
		}

		/// <summary>
		/// When the timer is set to run out. 
		/// </summary>
		public DateTime EndTime
		{
			get { return this.endTime; }
		}
	}
}
