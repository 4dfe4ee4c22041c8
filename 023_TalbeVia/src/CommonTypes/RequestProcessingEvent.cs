/*
 * Declares a callback type that takes only an Int64 requestID.
 */
using System.ServiceModel;
using TalbeVia.CommonTypes;
using System;
namespace TalbeVia.CommonTypes
{
  public delegate void RequestProcessingEvent(Int64 requestID);
}
