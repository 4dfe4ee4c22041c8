/*
 * Plain mutable carrier for a requested object's key and type, its container's key and type, and
 * an attribute name, exposed through the request-objects interface.
 */
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
    public class RequestObjects:IRequestObjects
    {

		#region IRequestObjects Members

		public CompoundKey ObjectID
		{
			get;
			set;
		}

		public string ObjectType
		{
			get;
			set;
		}

		public CompoundKey ContainerID
		{
			get;
			set;
		}

		public string ContainerType
		{
			get;
			set;
		}

		public string AttributeName
		{
			get;
			set;
		}

		#endregion
	}
}
