/*
 * Acts as one shared hub that lets business objects raise client events. Each event keeps its
 * subscribers in its own DelegateStorage, and each Fire method posts the call to the
 * SynchronizationContext it is given, so handlers run later on that context (for example a UI
 * thread) and not on the caller's thread. Every posted callback checks for subscribers only when
 * it runs. ObjectGuidChanged is the one exception: it is a plain field-backed event and is raised
 * synchronously.
 */
using System.Diagnostics;
using System;
using System.Threading;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.BusinessObjects
{
    public sealed class EventsPublisher : IEventsPublisher
    {
        /// <summary>
        /// Each storage backs exactly one event through its add/remove accessors; _requestCanceled
        /// backs the RequestExpired event and is raised by FireRequestCanceled.
        /// </summary>
        private readonly DelegateStorage _instructionViewersChangedEvent = new DelegateStorage();
        private readonly DelegateStorage _objectInstanceChanged = new DelegateStorage();
        private readonly DelegateStorage _requestError = new DelegateStorage();
        private readonly DelegateStorage _requestCanceled = new DelegateStorage();
        private readonly DelegateStorage _dataReceived = new DelegateStorage();
        private readonly DelegateStorage _saveNewObject = new DelegateStorage();
        private readonly DelegateStorage _clientDataChanged = new DelegateStorage();
        private readonly DelegateStorage _sessionChanged = new DelegateStorage();
        /// <summary>
        /// A private constructor plus the static initializer means exactly one instance exists,
        /// created when the type is first used. Callers reach it only through Instance, typed as
        /// the interface.
        /// </summary>
        private EventsPublisher()
        {
        }
        private static EventsPublisher _instance = new EventsPublisher();
        public static IEventsPublisher Instance
        {
            get
            {
                return _instance;
            }
        }

        public event EventHandler<RequestErrorEventArgs> RequestError
        {
            add 
            {
                _requestError.Add(value);
            }
            remove 
            {
                _requestError.Remove(value);
            }
        }

        public void FireSessionChanged(SynchronizationContext syncContext, object sender, EventArgs e)
        {
            // Post queues the callback and returns at once, so FireSessionChanged returns before
            // any handler runs. A null syncContext throws NullReferenceException here. Subscribers
            // are checked inside the callback, so a handler added or removed between Fire and
            // dispatch changes who receives the event.
            syncContext.Post(x =>
            {
                if (_sessionChanged.HasSubscribers)
                {
                    _sessionChanged.Invoke(sender, e);
                }

            }, null);
        }

        public event EventHandler SessionChanged
        {
            add
            {
                _sessionChanged.Add(value);
            }
            remove
            {
                _sessionChanged.Remove(value);
            }
        }

        public void FireRequestError(SynchronizationContext syncContext, object sender, RequestErrorEventArgs args)
        {
            // The lambda captures sender and args, so handlers see these exact objects later;
            // changes made to args after firing are visible to them.
            syncContext.Post(x =>
            {
                if (_requestError.HasSubscribers)
                {
                    _requestError.Invoke(sender, args);
                }

            }, null);
        }

        public event EventHandler<ObjectDataReceivedEventArgs> DataReceived
        {
            add
            {
                _dataReceived.Add(value);
            }
            remove
            {
                _dataReceived.Remove(value);
            }
        }

        public void FireDataReceived(SynchronizationContext syncContext, object sender, ObjectDataReceivedEventArgs args)
        {
            syncContext.Post(x =>
            {
                if (_dataReceived.HasSubscribers)
                {
                    _dataReceived.Invoke(sender, args);
                }

            }, null);
        }

        public event EventHandler<SaveNewObjectEventArgs> SaveNewObject
        {
            add
            {
                _saveNewObject.Add(value);
            }
            remove
            {
                _saveNewObject.Remove(value);
            }
        }

        /// <summary>
        /// Fired after the new object has been stored at DB (SaveData)
        /// </summary>
        public void FireSaveNewObject(SynchronizationContext syncContext, object sender, SaveNewObjectEventArgs args)
        {
            // Handlers run asynchronously after the save has finished, so nothing they do can
            // affect the save that triggered them.
            syncContext.Post(x =>
            {
                if (_saveNewObject.HasSubscribers)
                {
                    _saveNewObject.Invoke(sender, args);
                }

            }, null);
        }
        /// <summary>
        /// Unlike the other events, this one uses the compiler-generated delegate field and not a
        /// DelegateStorage.
        /// </summary>
        public event EventHandler<ObjectGuidChangedEventArgs> ObjectGuidChanged;
        public void FireObjectGuidChanged(SynchronizationContext syncContext, object sender, ObjectGuidChangedEventArgs args)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot leave a null to invoke. Handlers run synchronously on
            // the caller's thread, and syncContext is ignored.
            var tmp = ObjectGuidChanged;
            if (tmp != null)
                tmp(sender, args);
        }

        public event EventHandler<RequestCancelEventArgs> RequestExpired
        {
            add
            {
                _requestCanceled.Add(value);
            }
            remove
            {
                _requestCanceled.Remove(value);
            }
        }

        public void FireRequestCanceled(SynchronizationContext syncContext, object sender, RequestCancelEventArgs args)
        {
            // Subscribers to RequestExpired receive these notifications, because that event shares
            // _requestCanceled.
            syncContext.Post(x =>
            {
                if (_requestCanceled.HasSubscribers)
                {
                    _requestCanceled.Invoke(sender, args);
                }

            }, null);
        }

        public event EventHandler InstructionViewersChanged
        {
            add
            {
                _instructionViewersChangedEvent.Add(value);
            }
            remove
            {
                _instructionViewersChangedEvent.Remove(value);
            }
        }

        public void FireInstructionViewersChanged(SynchronizationContext syncContext, object sender, EventArgs args)
        {
            syncContext.Post(x =>
            {
                if (_instructionViewersChangedEvent.HasSubscribers)
                {
                    _instructionViewersChangedEvent.Invoke(sender, args);
                }

            }, null);
        }

        public event EventHandler<ObjectInstanceChangedArgs> ObjectInstanceChanged
        {
            add
            {
                _objectInstanceChanged.Add(value);
            }
            remove
            {
                _objectInstanceChanged.Remove(value);
            }
        }

        public void FireObjectInstanceChanged(SynchronizationContext syncContext, object oldObj, ObjectInstanceChangedArgs args)
        {
            // The assertion runs only in debug builds; callers must pass an IObjectListBase as
            // oldObj, which handlers then receive as the sender.
            Debug.Assert(oldObj is IObjectListBase);
            syncContext.Post(x =>
            {
                if (_objectInstanceChanged.HasSubscribers)
                {
                    _objectInstanceChanged.Invoke(oldObj, args);
                }

            }, null);
        }
        public event EventHandler ClientDataChanged
        {
            add
            {
                _clientDataChanged.Add(value);
            }
            remove
            {
                _clientDataChanged.Remove(value);
            }
        }

        public void FireClientDataChanged(SynchronizationContext syncContext, object sender)
        {
            syncContext.Post(x =>
            {
                if (_clientDataChanged.HasSubscribers)
                {
                    // The event args are null here, so ClientDataChanged handlers must not
                    // dereference e.
                    _clientDataChanged.Invoke(sender, null);
                }
            }, null);
        }

        /// <summary>
        /// Generic form of the post-then-check pattern each Fire method repeats, with the target
        /// DelegateStorage passed in as a parameter.
        /// </summary>
        private void InvokeSubscribers(SynchronizationContext syncContext, object sender, DelegateStorage eventDelegate, EventArgs args)
        {
            syncContext.Post(x =>
            {
                if (eventDelegate.HasSubscribers)
                {
                    eventDelegate.Invoke(sender, args);
                }
            }, null);
        }
    }
}
