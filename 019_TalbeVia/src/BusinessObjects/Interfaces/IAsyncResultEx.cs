/*
 * Declares a serializable event delegate and an asynchronous request contract that adds errors, a
 * target object, data and completion events, explicit execution and a timed wait to the standard
 * IAsyncResult.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    [Serializable]
    public delegate void LightDataEventHandler(object sender, Data.DataEventArgs e);
}

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    public interface IAsyncResultEx : IAsyncResult, IIdentifiable
    {
        ErrorInfo[] Errors { get; }
        bool Executed { get; }
        bool HasErrors { get; }
        IMultiKeyObject Target { get; }

        event DataEventHandler DataReceived;
        event LightDataEventHandler LightDataReceived;
        event AsyncEventHandler PreFinished;
        event AsyncEventHandler Finished;
        event AsyncEventHandler Canceled;

        bool Execute();
        /// <summary>
        /// Takes one handler for each of the five events declared above, in a different order from
        /// their declarations.
        /// </summary>
        bool SubscribeIfNotCompleted(AsyncEventHandler finished, AsyncEventHandler preFinished, AsyncEventHandler canceled,
                                     DataEventHandler dataReceived, LightDataEventHandler lightDataReceived);
        bool WaitForComplete(TimeSpan timeout);
    }
}
