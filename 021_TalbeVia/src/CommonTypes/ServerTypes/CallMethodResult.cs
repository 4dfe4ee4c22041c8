/*
 * Holds the return value and out parameters of a server method call. The KnownType list lets the
 * object-typed fields carry a DataSet or lists of strings, longs, doubles or dates through the
 * data contract serializer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace TalbeVia.CommonTypes.ServerTypes
{
	[DataContract]
	[KnownType(typeof(DataSet))]
	[KnownType(typeof(List<string>))]
	[KnownType(typeof(List<long>))]
	[KnownType(typeof(List<double>))]
	[KnownType(typeof(List<DateTime>))]
	public sealed class CallMethodResult
	{
		[DataMember]
		public object ReturnValue;

		[DataMember]
		public IDictionary<String, Object> OutParameters;
	}
}
