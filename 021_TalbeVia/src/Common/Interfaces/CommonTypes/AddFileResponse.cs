/*
 * Carries the new file's ID back as a message header; the implicit conversion lets a service
 * method return a plain long where this response is expected.
 */
using TalbeVia.CommonTypes.Utils;
using System.ServiceModel;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
	[MessageContract]
	public class AddFileResponse
	{
		[MessageHeader]
		public long ID { get; set; }

		public static implicit operator AddFileResponse(long id)
		{
			return new AddFileResponse
				       {
					       ID = id
				       };
		}
	}
}
