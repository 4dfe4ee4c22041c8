/*
 * Extension methods that collect the IDs instructions report through GetRefreshIds, remove
 * duplicates and ask a window manager or tree view to refresh those rows of its "INSTRUCTION"
 * grid. Each target type has one overload for loose instructions and one for several instruction
 * sequences, which ExtractIds flattens. Null arrays, sequences and instructions are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Extensions to view elements
    /// </summary>
    public static class UIExtensions
    {
        /// <summary>
        /// A null array returns without refreshing; null elements are filtered out, but an empty or
        /// all-null array still calls RefreshGridAfterChange with an empty ID array.
        /// </summary>
        public static void RefreshInstruction(this IActualWindowManager window, params Instruction[] instructions)
        {
            if (instructions == null)
            {
                return;
            }

            var refreshIds = instructions.Where(i => i != null).SelectMany(i => i.GetRefreshIds());

            // Distinct drops IDs shared between instructions: IDs {5, 7} and {7, 9} become [5, 7,
            // 9], in first-seen order.
            window.RefreshGridAfterChange("INSTRUCTION", refreshIds.Distinct().ToArray());
        }

        public static void RefreshInstruction(this ILegacyWindowManager window, params Instruction[] instructions)
        {
            if (instructions == null)
            {
                return;
            }

            var refreshIds = instructions.Where(i => i != null).SelectMany(i => i.GetRefreshIds());

            window.RefreshGridAfterChange("INSTRUCTION", refreshIds.Distinct().ToArray());
        }

        /// <summary>
        /// Works like the window-manager overloads, but the tree view is refreshed through
        /// RefreshGrid rather than RefreshGridAfterChange.
        /// </summary>
        public static void RefreshInstruction(this ITreeNodeContentView window, params Instruction[] instructions)
        {
            if (instructions == null)
            {
                return;
            }

            var refreshIds = instructions.Where(i => i != null).SelectMany(i => i.GetRefreshIds());

            window.RefreshGrid("INSTRUCTION", refreshIds.Distinct().ToArray());
        }

        public static void RefreshInstructions(
            this IActualWindowManager window,
            params IEnumerable<Instruction>[] instructions)
        {
            // Unlike the single-instruction overloads, these return early when nothing was passed
            // or no IDs were collected, so the grid is never refreshed with an empty list.
            if (instructions == null || instructions.Length == 0)
            {
                return;
            }

            List<long> refreshIds = ExtractIds(instructions);

            if ( refreshIds.Count == 0 )
            {
                return;
            }

            window.RefreshGridAfterChange("INSTRUCTION", refreshIds.Distinct().ToArray());
        }

        public static void RefreshInstructions(
            this ILegacyWindowManager window,
            params IEnumerable<Instruction>[] instructions)
        {
            if (instructions == null || instructions.Length == 0)
            {
                return;
            }

            List<long> refreshIds = ExtractIds(instructions);

            if (refreshIds.Count == 0)
            {
                return;
            }

            window.RefreshGridAfterChange("INSTRUCTION", refreshIds.Distinct().ToArray());
        }

        /// <summary>
        /// Flattens the sequences in order, skipping null sequences and null items; duplicates are
        /// kept here and removed by the callers.
        /// </summary>
        private static List<long> ExtractIds(IEnumerable<IEnumerable<Instruction>> instructions)
        {
            var refreshIds = new List<long>();

            foreach (var instructionsEnum in instructions.Where(i => i != null))
            {
                foreach (var instruction in instructionsEnum.Where(i => i != null))
                {
                    refreshIds.AddRange(instruction.GetRefreshIds());
                }
            }

            return refreshIds;
        }

        public static void RefreshInstructions(
            this ITreeNodeContentView tree,
            params IEnumerable<Instruction>[] instructions)
        {
            if (instructions == null || instructions.Length == 0)
            {
                return;
            }

            List<long> refreshIds = ExtractIds(instructions);

            if ( refreshIds.Count == 0 )
            {
                return;
            }

            tree.RefreshGrid("INSTRUCTION", refreshIds.Distinct().ToArray());
        }
    }
}
