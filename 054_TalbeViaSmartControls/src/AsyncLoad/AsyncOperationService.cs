/*
 * Starts asynchronous server method calls and list loads for a client view, keeps each pending one
 * in a list, and reports completion back through the business layer's synchronization context.
 * Each operation owns a task source that its data-layer callback completes. A continuation then
 * posts removal from the pending list and a notification to the event sink, while handlers added
 * to Complete get their own posted calls. GetBlockMode reads the same list to decide whether
 * saving or closing must wait or be blocked, and Dispose cuts the links to context and sink.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using log4net;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls.AsyncLoad
{
    public class AsyncOperationService : IAsyncOperationService, IDisposable
    {
        /// <summary>
        /// Non-generic view of an operation, so GetBlockMode can check the state and options of
        /// every pending entry whatever its event argument type.
        /// </summary>
        private interface IOperResult
        {
            bool IsCompleted { get; }
            AsyncOperationOptions Options { get; }
        }

        /// <summary>
        /// Shared completion machinery: subclasses supply a callback that calls TrySetResult, and
        /// FireSyncEvent to route the result to the matching sink method.
        /// </summary>
        private abstract class AsyncResultBase< T > : IOperResult, IAsyncOperationResult< T > where T : EventArgs
        {
            private readonly AsyncOperationService _owner;
            private readonly AsyncOperationOptions _options;
            protected abstract void FireSyncEvent( IAsyncEventSink sink, T result );

            private readonly TaskCompletionSource< T > _taskSource = new TaskCompletionSource< T >().IgnoreExceptions();

            protected AsyncResultBase( AsyncOperationService owner, AsyncOperationOptions options )
            {
                _owner = owner;
                // Null options become the shared None/None instance, so such an operation never
                // delays saving or closing.
                _options = options ?? _none;
                // Registered at construction, so completion always schedules CompleteThis whether
                // or not anyone subscribed to Complete.
                _taskSource.Task.ContinueWith( t => PostComplete( this ), TaskContinuationOptions.ExecuteSynchronously ).IgnoreExceptions();
            }

            public bool IsCompleted { get { return TaskSource.Task.IsCompleted; } } 
            
            public AsyncOperationOptions Options { get { return _options; } }

            public event EventHandler< T > Complete
            {
                add
                {
                    if ( value != null )
                    {
                        // Each handler gets its own continuation, and if the task has already
                        // completed the continuation still runs, so late subscribers are called
                        // too. Through PreFire and Fire the handler ends up on the synchronization
                        // context via the sink's PostPrivateEvent.
                        TaskSource.Task.ContinueWith( t => PreFire( value, Owner._context, this ), TaskContinuationOptions.ExecuteSynchronously ).IgnoreExceptions();
                    }
                }

                remove
                {
                }
            }

            protected AsyncOperationService Owner { get { return _owner; } } 

            protected TaskCompletionSource< T > TaskSource { get { return _taskSource; } }

            private static void PreFire( EventHandler< T > value, IBusinessLayerContext context, AsyncResultBase< T > callMethodResult )
            {
                // The context is null after Dispose, and then the handler is dropped.
                if ( context != null )
                {
                    context.DataSource.SyncronizationContext.Post( callMethodResult.Fire, value );
                }
            }

            private void Fire( object state )
            {
                var value = state.Cast< EventHandler< T > >();
                var owner = Owner._owner;
                // A null sink, as after Dispose, drops the call; otherwise the sink decides when
                // the handler runs, and the service is passed as the sink's source argument.
                if ( owner != null )
                {
                    owner.PostPrivateEvent( Owner, () => value( this, TaskSource.Task.Result ) );
                }
            }

            private void PostComplete( AsyncResultBase< T > asyncResultBase )
            {
                var context = asyncResultBase._owner._context;
                if ( context != null )
                {
                    // Posting moves removal and the sink notification onto the data source's
                    // synchronization context, so the pending list is changed there rather than on
                    // the thread that completed the task.
                    context.DataSource.SyncronizationContext.Post( x => asyncResultBase.CompleteThis(), null );
                }
            }

            private void CompleteThis()
            {
                // Until this runs, a finished operation stays in the list, but GetBlockMode skips
                // it because IsCompleted is already true.
                _owner._operations.Remove( this );
                
                var owner = _owner._owner;
                if ( owner != null )
                {
                    FireSyncEvent( owner, TaskSource.Task.Result );
                }
            }
        }

        private class CallMethodResult : AsyncResultBase< CallMethodEventArgs >
        {
            private readonly string _entityName;
            private readonly string _methodName;

            public CallMethodResult( AsyncOperationService owner, string entityName, string methodName, AsyncOperationOptions options ) 
                : base( owner, options )
            {
                _entityName = entityName;
                _methodName = methodName;
            }

            protected override void FireSyncEvent( IAsyncEventSink sink, CallMethodEventArgs result )
            {
                sink.FireMethodEvent( Owner, result );               
            }

            /// <summary>
            /// On error the event carries a default call result and the exception; otherwise the
            /// return value and out parameters are copied from the server type into the client
            /// CallResult. TrySetResult makes any later invocation a no-op.
            /// </summary>
            public void Callback( CommonTypes.ServerTypes.CallResult result, Exception error, ParseDataOptions options )
            {
                CallMethodEventArgs eventArgs;
                if ( error != null )
                {
                    eventArgs = new CallMethodEventArgs( _entityName, _methodName, default( Common.Client.ApiInterfaces.CallResult ), error );
                }
                else
                {
                    var callResult = new Common.Client.ApiInterfaces.CallResult
                    {
                        ReturnValue = result.ReturnValue,
                        OutParameters = result.OutParameters
                    };

                    eventArgs = new CallMethodEventArgs( _entityName, _methodName, callResult, null );
                }

                TaskSource.TrySetResult( eventArgs );
            }
        }

        private class ListResult : AsyncResultBase< ListOperationEventArgs >
        {
            private IObjectListContainer _container;
            private string _listName;

            public ListResult( AsyncOperationService owner, IObjectListContainer container, string listName, AsyncOperationOptions options )
                : base( owner, options )
            {
                _container = container;
                _listName = listName;
            }

            protected override void FireSyncEvent( IAsyncEventSink sink, ListOperationEventArgs result )
            {
                sink.FireListEvent( Owner, result );
            }

            /// <summary>
            /// Only the load error is taken from the arguments, while the container and list name
            /// come from construction. A second call is ignored by TrySetResult.
            /// </summary>
            public void Callback( object sender, AsyncLoadEventArgs result )
            {
                var eventArgs = new ListOperationEventArgs( _container, _listName, result.Error );
                TaskSource.TrySetResult( eventArgs );
            }
        }

        /// <summary>
        /// Operations started and not yet removed by CompleteThis; entries are added only after the
        /// start call returns without throwing.
        /// </summary>
        private readonly LinkedList< IOperResult > _operations = new LinkedList< IOperResult >();
        private IBusinessLayerContext _context;
        private IAsyncEventSink _owner;

        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly AsyncOperationOptions _none = new AsyncOperationOptions( BlockMode.None, BlockMode.None );

        //----------------------------

        public AsyncOperationService( IBusinessLayerContext context, IAsyncEventSink owner )
        {
            // Dispose sets both to null, and the completion and handler paths check them before
            // posting or firing.
            _context = context;
            _owner = owner;
        }

        public IAsyncOperationResult< CallMethodEventArgs > CallMethod( string entityName, string methodName, IDictionary< string, object > arguments, AsyncOperationOptions options )
        {
            log.DebugFormat("CallMethod. entity=[{0}], method=[{1}]", entityName, methodName);
            try
            {
                // The result object is created first so its Callback can be handed to the data
                // source. It is tracked only after the call returns, so a failing start leaves
                // nothing pending and the exception is logged and rethrown.
                var callMethodResult = new CallMethodResult(this, entityName, methodName, options);
                _context.DataSource.CallMethod(entityName, methodName, arguments, false, callMethodResult.Callback);
                _operations.AddLast(callMethodResult);

                return callMethodResult;
            }
            catch (Exception e)
            {
                log.WarnFormat("CallMethod. entity=[{0}], method=[{1}]: {2}", entityName, methodName, e);
                throw;
            }
        }

        public IAsyncOperationResult< ListOperationEventArgs > LoadList( IObjectListContainer container, string listName, AsyncOperationOptions options, params string[] extraMembers )
        {
            log.DebugFormat("LoadList. container=[{0}], listName=[{1}]", container, listName);
            try
            {
                var listResult = new ListResult(this, container, listName, options);
                var listSupplier = container.Cast<IObjectListSupplier>();
                // Loads with the Details and ExtraDetails groups in async mode; completion arrives
                // through listResult.Callback.
                listSupplier.LoadList(listName, GroupAttributes.Details | GroupAttributes.ExtraDetails, ListLoadOptions.Async, listResult.Callback, null);
                _operations.AddLast(listResult);

                return listResult;
            }
            catch (Exception e)
            {
                log.WarnFormat("LoadList. container=[{0}], listName=[{1}]: {2}", container, listName, e);
                throw;
            }
        }

        public IAsyncOperationResult< ListOperationEventArgs > EnsureListMode( IObjectListContainer container, string listName,
            AsyncOperationOptions options, params string[] extraMembers )
        {
            // Copy of the code above It seems that no need to handle ensuring differently
            log.DebugFormat("EnsureListMode. container=[{0}], listName=[{1}]", container, listName);
            try
            {
                var listResult = new ListResult(this, container, listName, options);
                var listSupplier = container.Cast<IObjectListSupplier>();
                listSupplier.EnsureListMode(listName, GroupAttributes.Details | GroupAttributes.ExtraDetails, ListLoadOptions.Async, listResult.Callback, null);
                _operations.AddLast(listResult);

                return listResult;
            }
            catch (Exception e)
            {
                log.WarnFormat("EnsureListMode. container=[{0}], listName=[{1}]: {2}", container, listName, e);
                throw;
            }
        }

        public BlockMode GetBlockMode( bool forClose )
        {
            // Scans pending operations: Block in the relevant option returns at once, Wait is
            // remembered, and None is ignored. Example: for a save check, one pending operation
            // with PreventSave Wait and another with None gives Wait, and adding a pending one
            // with Block gives Block.
            var lock_required = false;

            foreach ( var operation in _operations )
            {
                if ( !operation.IsCompleted )
                {
                    var mode = forClose ? operation.Options.PreventClose : operation.Options.PreventSave;
                    switch ( mode )
                    {
                        // Unknown modes are treated like None.
                        default:
                        case BlockMode.None:
                            break;

                        case BlockMode.Wait:
                            lock_required = true;
                            break;

                        case BlockMode.Block:
                            return BlockMode.Block;
                    }
                }
            }

            return lock_required ? BlockMode.Wait : BlockMode.None;
        }

        public void Dispose()
        {
            // After this, pending completions post nothing and handlers are not called, since the
            // context and sink checks fail.
            _owner = null;
            _context = null;
            _operations.Clear();
        }
    }
}
