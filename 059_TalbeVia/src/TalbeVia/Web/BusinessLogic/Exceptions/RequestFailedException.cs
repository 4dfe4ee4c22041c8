/*
 * Exception type with only a parameterless constructor and no added data.
 */
using System;

namespace TalbeVia.Web.BusinessLogic.Exceptions
{
	public class RequestFailedException: Exception
	{
		public RequestFailedException()
		{
		}
	}
}
