using System.ServiceModel;
using TalbeVia.CommonTypes;

namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// State of the request</br>
  /// Usage: affects pooling to the Feedback interfaces</br>
  /// </summary>
  public enum RequestStates
  {
    /// <summary>
    /// Client gets <b>new</b> request to service. <br/>
    /// State is equal to Request.InProgress.
    /// </summary>
    InProgress,

    /// <summary>
    /// Client completes request successfully.<br/>
    /// State is equal to Request.Completed.<br/><br/>
    /// <b>SideEffect</b>: stops pooling of the connection.
    /// </summary>
    Completed,

    /// <summary>
    /// Client completes request with unknown-reason-failure. <br/> <i>[this value is unusefull so far]</i><br/>
    /// State is equal to Request.Failed.<br/><br/>
    /// <b>SideEffect</b>: stops pooling of the client object <Request> with error handling.
    /// </summary>
    CompletedWithErrors,

    /// <summary>
    /// Client cancels request; <b>Client&Server objects removed</b>. Server ceases request execution. <br/>
    /// State is equal to Request.Canceled.<br/><br/>
    /// <b>SideEffect</b>: stops pooling of the connection, <b>cancels request on server side, and drops request from <Purgatory /></b>.
    /// </summary>
    Canceled,

    /// <summary>
    /// Client gets impossible value from server. <br/> <i>[this value is unusefull so far, reserved]</i><br/>
    /// State is equal to Request.Unknown.<br/>
    /// <b>SideEffect</b>: stops pooling of the client object <Request> without error handling.
    /// </summary>
    Unknown,
  }
}
