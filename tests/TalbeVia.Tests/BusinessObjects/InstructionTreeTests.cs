namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Data;
    using System.Linq;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Instructions;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Repository;
    using Xunit;

    public class InstructionTreeTests
    {
        /// <summary>
        /// Apart from ID, these columns are added untyped, so they hold strings; rows fill only ID
        /// and State, leaving every other column DBNull.
        /// </summary>
        private static readonly string[] InstructionColumns =
        {
            "ParentID", "State", "ViewFlag", "UseControl", "RedirectFlag", "ReportFlag", "SheafTypeID", "SendTypeID", "Subject",
            "ATTACHEDDOCUMENT", "InstructionTypeName", "CreatorName", "ReceiverID", "CreatorID", "ReportReceiverID", "InitiatorID",
            "EXECAUDITOR", "Order", "CreateDateTime", "StateName", "ReceiverName", "Priority", "StartDate", "HasNotesResName",
            "RespReceiverResName", "StateNameResName", "PriorityResName"
        };

        /// <summary>
        /// Builds the tree from data as the server sends it: the given active instructions, and SHEAFS rows of
        /// master, slave and link type.
        /// </summary>
        private static DataTable BuildTree(Func<ISessionContext, DataTable> build, long[] instructionIds, params long[][] sheafs)
        {
            var treeData = new DataSet();
            var instructions = treeData.Tables.Add("INSTRUCTIONS");
            instructions.Columns.Add("ID", typeof(long));
            foreach (var column in InstructionColumns)
                instructions.Columns.Add(column);
            foreach (var id in instructionIds)
            {
                var row = instructions.NewRow();
                row["ID"] = id;
                row["State"] = (int)InstructionState.Active;
                instructions.Rows.Add(row);
            }
            // SHEAFS columns are typed long so the builders can read the link ids and types as
            // numbers.
            var links = treeData.Tables.Add("SHEAFS");
            links.Columns.Add("MasterMailID", typeof(long));
            links.Columns.Add("SlaveMailID", typeof(long));
            links.Columns.Add("SheafType", typeof(long));
            links.Columns.Add("INSTRUCTIONSHEAFTYPE", typeof(long));
            foreach (var sheaf in sheafs)
                links.Rows.Add(sheaf[0], sheaf[1], sheaf[2], sheaf[2]);

            // The session's module carries just one entity, INSTRUCTION, with a single integer key
            // attribute ID.
            var module = new RepositoryModule("MAIN");
            Entity instruction = module.AddEntity("INSTRUCTION", false, "Instructions", "i", "", "", "Поручение", null, null,
                false, true, MemberUsage.Default);
            instruction.AddAttribute("ID", DataTypes.Integer, "Main", "ID", true, true, false, false, null, null,
                SortModes.None, "ID", "", 100, "1", "", 0, "");
            // Calls are routed by method name; the tree data is delivered synchronously through
            // the callback at args[1], with null as its second argument, before the call returns
            // null.
            using (var session = new SessionStandIn((method, args) =>
            {
                if (method == "GetInstructionsTreeData")
                {
                    ((Callback<DataSet>)args[1])(treeData, null, default(ParseDataOptions));
                    return null;
                }
                // GetObjectsList: no further attributes.
                var additional = new DataSet();
                additional.Tables.Add("INSTRUCTION").Columns.Add("ID", typeof(long));
                return additional;
            }, module))
            {
                // build must finish inside the using block, because the session is disposed as
                // soon as it returns.
                return build(session);
            }
        }

        [Fact]
        public void LegacyTreeRootsAnInstructionWhoseMasterIsMissingAndEndsOnALoopOfMasters()
        {
            // Instruction 2 was sent from 1, which the server no longer returns (declined or revised).
            var orphan = BuildTree(LegacyCreator.Build, new[] { 2L }, new[] { 1L, 2L, 3L });
            // Only 2 is in INSTRUCTIONS, so exactly one row comes out, and its ParentID is 0 even
            // though SHEAFS names 1 as its master.
            var row = orphan.Rows.Cast<DataRow>().Single();
            Assert.Equal(2L, row["ID"]);
            Assert.Equal(0L, row["ParentID"]);

            // SHEAFS links 1 and 2 to each other in both directions.
            var loop = BuildTree(LegacyCreator.Build, new[] { 1L, 2L }, new[] { 1L, 2L, 3L }, new[] { 2L, 1L, 3L });
            // 1 masters 2 and 2 masters 1; each still appears once, and exactly one of them
            // becomes a root, though the test does not fix which.
            Assert.Equal(2, loop.Rows.Count);
            Assert.Equal(1, loop.Rows.Cast<DataRow>().Count(r => (long)r["ParentID"] == 0));
        }

        [Fact]
        public void SendGroupTakesAnInstructionLinkedToItTwiceOnlyOnce()
        {
            // A project's send link (type 1) and co-working link (type 3) join the same two instructions.
            var tree = BuildTree(Creator.Build, new[] { 1L, 2L }, new[] { 1L, 2L, 1L }, new[] { 1L, 2L, 3L });
            // Types 1 and 3 both link master 1 to slave 2; instruction 2 must still make up
            // exactly one row.
            Assert.Equal(1, tree.Rows.Cast<DataRow>().Count(r => (long)r["ID"] == 2));
        }

        private sealed class LegacyCreator : LegacyTreeListDataSourceCreator
        {
            private LegacyCreator(ISessionContext sessionContext) : base(sessionContext)
            {
            }

            public static DataTable Build(ISessionContext sessionContext)
            {
                // No instructions and no info provider are passed in; the tests still expect rows
                // for the ids given to BuildTree.
                return new LegacyCreator(sessionContext).CreateTreeDataTable(new IInstruction[0], null, true);
            }
        }

        private sealed class Creator : TreeListDataSourceCreator, IInstructionTreeInfoProvider
        {
            private Creator(ISessionContext sessionContext) : base(sessionContext)
            {
            }

            public static DataTable Build(ISessionContext sessionContext)
            {
                var creator = new Creator(sessionContext);
                // The creator is its own info provider, so the members below answer its
                // availability questions: every instruction counts as available, directly or
                // through a related one, and the forward filter is off.
                return creator.CreateTreeDataTable(new IInstruction[0], creator, true);
            }

            public bool ForwardFilterEnabled => false;
            public long DocumentId => 0;
            public bool IsInstructionAvailableToUser(DataRow instructionData) => true;
            public bool IsInstructionAvailableToUserViaRelatedInstruction(DataRow instructionData, DataRow relatedInstructionData,
                SheafTypes sheafType) => true;
        }
    }
}
