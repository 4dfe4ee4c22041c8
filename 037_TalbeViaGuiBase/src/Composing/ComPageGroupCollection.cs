/*
 * Adapts a RibbonPageGroupCollection to IComGroupCollection, wrapping each group in a new
 * ComposeGroup on every enumeration. Add and Insert change the underlying collection and then look
 * up the wrapper whose IsA matches the given group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
	public class ComPageGroupCollection: IComGroupCollection
	{

		private readonly RibbonPageGroupCollection _groups;

		#region Члены IEnumerable<IComGroup>

		public IEnumerator<IComGroup> GetEnumerator()
		{
			return _groups.Cast<RibbonPageGroup>().Select(p => new ComposeGroup(p)).GetEnumerator();
		}

		#endregion

		#region Члены IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _groups.Cast<RibbonPageGroup>().Select(p => new ComposeGroup(p)).GetEnumerator();
		}

		#endregion

		#region IComGroupCollection Members


		public IComGroup Add(RibbonPageGroup group)
		{
			_groups.Add(group);
			return this.FirstOrDefault(el => el.IsA(group));
		}

		public IComGroup Insert(int index, RibbonPageGroup group)
		{
			if (group == null) throw new ArgumentNullException("group");

			// Index may equal Count, which appends; with two groups, indexes 0 to 2 are accepted.
			if (index < 0 || index > _groups.Count)
				throw new ArgumentOutOfRangeException("index");

			_groups.Insert(index, group);
			return this.FirstOrDefault(el => el.IsA(group));
		}

		#endregion

		public ComPageGroupCollection(RibbonPageGroupCollection groups)
		{
			_groups = groups;
		}

		public IComGroup this[int key]
		{
			get
			{
				// Builds every wrapper on each access; a key outside 0 to Count-1 throws
				// IndexOutOfRangeException.
				return this.ToArray()[key];
			}
		}
	}
}
