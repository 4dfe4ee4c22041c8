/*
 * Wraps a future CompoundKey as a future long and passes null through unchanged.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.Processing.Batches
{
	public static class FutureValueEx
	{
	  public static IFutureValue<long> Convert(this IFutureValue<CompoundKey> src)
	  {
	    if (src == null)
	    {
	      return null;
	    }
	    return new TransformValue(src);
	  }
	}
}
