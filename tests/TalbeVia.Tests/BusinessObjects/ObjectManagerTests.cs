/*
 * Checks ObjectManager's cache of business objects by type name and key. A registered object is
 * found under its key, with the type name matched regardless of case. ReregisterObject moves the
 * object from an old key to the key now in its ModelKey. ReplaceObject swaps in a new instance
 * only when given the instance actually registered. KeyedObject is a minimal IBusinessObject whose
 * working members are its type, settable key, key names, state, viewer flag and identity check;
 * each other member throws NotSupportedException, so the test fails if the manager reaches any of
 * them on these paths.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Data;
    using TalbeVia.Common.Interfaces.CommonTypes;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.Repository;
    using Xunit;

    public class ObjectManagerTests
    {
        [Fact]
        public void SavedNewObjectIsFoundUnderItsNewKeyOnlyAndReplaceNeedsTheRegisteredObject()
        {
            // As DataLayerEventSink.SaveNewObject and StorableObject after a save: the cached object
            // moves from its temporary key to the key the server gave it.
            var manager = new ObjectManager(null, null);
            // A negative id stands for the temporary key an unsaved object holds before the server
            // assigns one.
            var doc = new KeyedObject("DOCUMENT", -5);
            manager.RegisterObject(doc);
            // The lookup passes "document" in lowercase and still finds the DOCUMENT object, so
            // type names compare regardless of case.
            Assert.Same(doc, manager.FindBusinessObject(new CompoundKey(-5L), "document"));

            doc.ModelKey = new CompoundKey(42L);
            // ModelKey is changed before the call and the old key is passed separately: the entry
            // is found under -5 and re-filed under 42, after which -5 finds nothing.
            manager.ReregisterObject(doc, new CompoundKey(-5L));
            Assert.Null(manager.FindBusinessObject(new CompoundKey(-5L), "DOCUMENT"));
            Assert.Same(doc, manager.FindBusinessObject(new CompoundKey(42L), "DOCUMENT"));

            // A stale copy is not replaced; the registered one is.
            var stale = new KeyedObject("DOCUMENT", 42);
            var fresh = new KeyedObject("DOCUMENT", 42);
            // stale has the same type and key as doc but is another instance, so the replace is
            // refused and returns false: the check is on the instance, not on the key.
            Assert.False(manager.ReplaceObject(stale, fresh));
            Assert.True(manager.ReplaceObject(doc, fresh));
            // After a successful replace, key 42 resolves to fresh instead of doc.
            Assert.Same(fresh, manager.FindBusinessObject(new CompoundKey(42L), "DOCUMENT"));
        }

        private sealed class KeyedObject : IBusinessObject
        {
            public KeyedObject(string type, long id)
            {
                ObjectType = type;
                ModelKey = new CompoundKey(id);
            }

            public string ObjectType { get; }
            public CompoundKey ModelKey { get; set; }
            public string[] KeyNames => new[] { "ID" };
            public ObjectState State => ObjectState.Unchanged;
            /// <summary>
            /// Throwing members mark what the manager must not touch in this test; calling any of
            /// them fails the test with NotSupportedException.
            /// </summary>
            public IAttributeCollection Attributes => throw new NotSupportedException();
            public IEntity Entity => throw new NotSupportedException();
            public bool IsUserAViewer { get; set; }
            /// <summary>
            /// Handlers are accepted and dropped, so no state change is ever raised.
            /// </summary>
            public event StateChangedEventHandler StateChanged { add { } remove { } }
            public bool IsA(string entityName) => throw new NotSupportedException();
            public IIdentifiableBusinessObject GetReference(string name) => throw new NotSupportedException();
            public bool SetReference(string name, IIdentifiableBusinessObject objRef) => throw new NotSupportedException();
            public void Restore() => throw new NotSupportedException();
            /// <summary>
            /// Identity is the only comparison this object supports; two KeyedObjects with equal
            /// type and key are still different objects.
            /// </summary>
            public bool ReferenceEquals(IBusinessObject another) => object.ReferenceEquals(this, another);
            public bool CreateSign(SignFormat format, out byte[] signature) => throw new NotSupportedException();
            public bool CheckCreateRight() => throw new NotSupportedException();
            public bool CheckReadRight() => throw new NotSupportedException();
            public bool CheckUpdateRight() => throw new NotSupportedException();
            public bool CheckDeleteRight() => throw new NotSupportedException();
            public bool HasRight(long rightID) => throw new NotSupportedException();
            public bool IsUserCreator(long userID) => throw new NotSupportedException();
            public bool IsModeAvailable(string mode) => throw new NotSupportedException();
            public IAsyncResultEx BeginLoad(string loadMode) => throw new NotSupportedException();
            public LoadResults EndLoad(IAsyncResultEx handle) => throw new NotSupportedException();
            public bool IsInMode(string loadMode, params string[] extraMembers) => throw new NotSupportedException();
            public LoadResults Load(string loadMode) => throw new NotSupportedException();
            public void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState) => throw new NotSupportedException();
            public void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers) => throw new NotSupportedException();
            public void EnsureMode(GroupAttributes loadMode) => throw new NotSupportedException();
        }
    }
}
