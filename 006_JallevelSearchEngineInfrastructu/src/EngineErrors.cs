/*
 * Pairs a numeric error code with its message, using the same member name in both classes.
 */
using System;

namespace Jallevel.SearchEngine.Infrastructure{
    public static class EngineErrorCode{
        public static readonly int ServerURIUndefined=-100000;
    }
    
    public static class EngineError{
        public static readonly String ServerURIUndefined="Server URI undefined";
    }
}
