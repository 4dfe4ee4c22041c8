/*
 * Holds one static SynchronizationContext that any caller can read or replace through
 * CurrentContext.
 */
using System.Threading;

namespace Talbevia.Client.CommonTypes
{
    public static class ClientSynchronizationContext
    {
        private static SynchronizationContext current;

        public static SynchronizationContext CurrentContext
        {
            get { return current; }
            set { current = value; }
        }
    }
}
