/*
 * Runs a repository method as one batch step and turns its return value into a single CompoundKey.
 * Parse looks up the method by entity and method name and expands macros in the arguments. Execute
 * later resolves future references among those arguments, calls the method as the batch user and
 * reduces the result to a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using log4net;

namespace TalbeVia.Server.Processing.Batches
{
  internal class CallMethodProcessor : BatchProcessor
  {
    private readonly CallMethodOperation _callMethodOp;
    private IMethod _method;

    public CallMethodProcessor(CallMethodOperation callMethodOp, IBatchContext context)
      : base(callMethodOp, context)
    {
      _callMethodOp = callMethodOp;
    }

    public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
    {
      _method = CallRequest.GetMethod(_callMethodOp.EntityName, _callMethodOp.MethodName, Context.Container.DataManager);
      ReplaceMacros(_callMethodOp.Arguments);
      return null;
    }

    public override CompoundKey Execute()
    {
      ReplaceFutures(_callMethodOp.Arguments);
      var res = CallRequest.ExecuteMethod(_method, _callMethodOp.Arguments, Context.Container.DataManager, Context.User);
      var retval = res.ReturnValue;
      if (retval == null)
      {
        // A method with no return value yields key 0.
        return (CompoundKey)0;
      }
      // A string is also IEnumerable, so it is excluded here. For any other collection only the
      // first element counts: a result of [42, 7] becomes key 42.
      var e = retval as System.Collections.IEnumerable;
      if ((e != null) && !(retval is String))
      {
        var en = e.Cast<object>();
        retval = en.FirstOrDefault();
      }
      try
      {
        return (CompoundKey)retval.ConvertToLong();
      }
      catch (Exception ex)
      {
        log.InfoFormat("Execute. Fail to convert result [{0}] of {1}: {2}", retval, _callMethodOp, ex);
        return (CompoundKey)0;
      }
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
