/*
 * Reply to a batch, holding one BatchOperationResult per step and sent as a header; the list is
 * not created automatically and may be null.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[MessageContract]
	public class BatchResult
	{
		[MessageHeader]
		public IList<BatchOperationResult> Results { get; set; }
	}
}
