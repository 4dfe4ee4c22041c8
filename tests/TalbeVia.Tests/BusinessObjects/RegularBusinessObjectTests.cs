/*
 * Checks that a regular business object reads its last edit date from the LastEditDateTime column
 * of the row it wraps. The test registers an entity in a repository module under the name the
 * object's EntityName attribute gives. It then opens a SessionStandIn, so the object finds that
 * repository through the current session, and gives the session an object manager before
 * constructing the object.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Data;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.Repository;
    using Xunit;

    public class RegularBusinessObjectTests
    {
        /// <summary>
        /// The name here is the entity the test adds to its repository module.
        /// </summary>
        [EntityName("EDITEDOBJECT")]
        private sealed class EditedObject : RegularBusinessObject
        {
            public EditedObject(DataRow objectData) : base(objectData) { }
            /// <summary>
            /// Locking is stubbed out: the object reports no lock of its own, and the lock calls do
            /// nothing.
            /// </summary>
            public override bool IsMyLock => false;
            public override void LockObject() { }
            public override void UnlockObject() { }
            public override void UpdateLockStatus() { }
        }

        [Fact]
        public void TheLastEditDateIsTheStoredLastEditTime()
        {
            var module = new RepositoryModule("MAIN");
            module.AddEntity("EDITEDOBJECT", false, "EDITEDOBJECT", "e", "", "", "EDITEDOBJECT", null, null, false, true, MemberUsage.Default)
                .AddAttribute("ID", DataTypes.Integer, "Main", "ID", true, true, false, false, null, null,
                    SortModes.None, "ID", "", 100, "1", "", 0, "");
            var table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("LastEditDateTime", typeof(DateTime));
            var row = table.Rows.Add(7L, new DateTime(2024, 5, 6, 7, 8, 9));

            // The data source throws for any call, so the test passes only if the date comes from
            // the row and not from a data request.
            using (var session = new SessionStandIn((method, args) => throw new NotSupportedException(method), module))
            {
                // This is set because the session's ObjectManager getter throws when none was
                // given; the proxy has no interceptors.
                session.ObjectManager = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IObjectManagerEx>();

                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), new EditedObject(row).LastEditDate);
            }
        }
    }
}
