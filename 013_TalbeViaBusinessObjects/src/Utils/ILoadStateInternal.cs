/*
 * Extends load state with internal steps. A load begins for an attribute group, its server part is
 * ended separately, and EndLoad or EndLoadSafe finish it with an error, callback and async state.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	public interface ILoadStateInternal : ILoadState
	{
        void BeginLoad (GroupAttributes group);
		void EndServerOperation ();
		void EndLoad (object sender, Exception error, EventHandler<AsyncLoadEventArgs> callback, object asyncState);
        void EndLoadSafe(object sender, Exception error, EventHandler<AsyncLoadEventArgs> callback, object asyncState);
	}
}
