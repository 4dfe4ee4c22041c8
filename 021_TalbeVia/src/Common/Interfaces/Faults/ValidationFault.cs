/*
 * Data contract fault that copies Reason and the long-keyed Objects dictionary from a
 * ValidationException; both are serialized as data members.
 */
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;
using System.Collections.Generic;

namespace TalbeVia.Common.Interfaces.Faults {
	[DataContract]
	public sealed class ValidationFault {

		public ValidationFault(ValidationException ex) {
			Reason = ex.Reason;
			Objects = ex.Objects;
		}

		[DataMember]
		public string Reason { get; set; }

		[DataMember]
		public Dictionary<long, string> Objects { get; set; }

	}
}
