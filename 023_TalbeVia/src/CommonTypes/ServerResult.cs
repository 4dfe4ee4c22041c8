/*
 * Result codes: NoError is 0, UnknownFailure 1, and the rest run from 2 to 6.
 */
using System;

namespace TalbeVia.CommonTypes
{
  [Serializable]
  public enum ServerResult
  {
    NoError = 0,
    UnknownFailure = 1,
    WrongSessionID,
    WrongRequestID,
    WrongRefFeedbackInterface,
    EmptyXMLRequest,
    OverfullQueue,
  }
}
