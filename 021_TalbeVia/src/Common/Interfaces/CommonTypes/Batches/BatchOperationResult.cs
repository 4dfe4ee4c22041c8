/*
 * Outcome of one batch step, carrying the same LocalID and Tag fields as an operation. Result and
 * ResultEx read and write one CompoundKey field, and only ResultEx is a data member on the wire.
 */
using System;
using System.Runtime.Serialization;
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public class BatchOperationResult
	{
		private CompoundKey _result;

		[DataMember]
		public long LocalID { get; set; }

		[DataMember]
		public String Tag { get; set; }

		public long Result
		{
			get
			{
				// A missing key reads as 0 instead of going through the CompoundKey-to-long
				// conversion.
				if (_result == null)
					return 0;

				return _result;
			}
			set { _result = value; }
		}

		[DataMember]
		public CompoundKey ResultEx
		{
			get { return _result; }
			set { _result = value; }
		}
	}
}
