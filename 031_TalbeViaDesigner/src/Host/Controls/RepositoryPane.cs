/*
 * Builds a one-level-deep tree describing one entity for the card designer. Each node's Tag is a
 * type descriptor object for that entity, attribute or child list. FillPaneAttributes clears the
 * tree and rebuilds it from the entity's attributes and child lists. Reference and linked
 * attributes get sub-nodes for the child lists of the entity they point to. Clear is also called
 * from outside to empty the pane.
 */
using System.Windows.Forms;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Forms;
using TalbeVia.Repository;

namespace TalbeVia.Designer.Host.Controls
{
	/// <summary>
	/// Дерево реквизитов сущности карточки; узлы перетаскиваются на форму (Tag - описатель реквизита)
	/// </summary>
	public class RepositoryPane : UserControl
	{
		/// <summary>
		/// Дерево реквизитов
		/// </summary>
		public TreeView tree;

		public RepositoryPane()
		{
			tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			tree.HideSelection = false;
			Controls.Add(tree);
		}

		/// <summary>
		/// Заполняет дерево реквизитами сущности: простые реквизиты, ссылочные и связанные (под ними - списки
		/// сущности, на которую они ссылаются) и списки самой сущности
		/// </summary>
		public void FillPaneAttributes(string entityName)
		{
			// Clearing first keeps repeated calls from stacking roots; an unknown entity name
			// leaves the tree empty.
			Clear();
			IEntity entity = CardEntry.CheckEntityName(entityName);
			if (entity == null)
			{
				return;
			}

			TreeNode root = new TreeNode(entity.Caption) { Tag = new EntityTypeDescriptor(entity) };
			foreach (IAttribute attribute in entity.Attributes)
			{
				// Reference attributes are tested before linked ones; the sub-nodes come from the
				// referenced entity, while a linked attribute takes its entity from its source
				// reference.
				if (attribute is IReferenceAttribute)
				{
					IReferenceAttribute reference = (IReferenceAttribute)attribute;
					root.Nodes.Add(CreateChildsNode(reference.Caption, new ReferenceAttributeTypeDescriptor(reference), reference.Entity));
				}
				else if (attribute is ILinkedAttribute)
				{
					ILinkedAttribute linked = (ILinkedAttribute)attribute;
					root.Nodes.Add(CreateChildsNode(linked.Caption, new LinkedAttributeTypeDescriptor(linked), linked.SourceReference.Entity));
				}
				else
				{
					root.Nodes.Add(new TreeNode(attribute.Caption) { Tag = new AttributeTypeDescriptor(attribute) });
				}
			}
			// Only many-to-many and one-to-many children get nodes; a child of any other kind is
			// skipped.
			foreach (IChild child in entity.Childs)
			{
				if (child is IMany2ManyChild)
				{
					root.Nodes.Add(new TreeNode(child.Caption) { Tag = new Many2ManyChildTypeDescriptor((IMany2ManyChild)child) });
				}
				else if (child is IOne2ManyChild)
				{
					root.Nodes.Add(new TreeNode(child.Caption) { Tag = new One2ManyChildTypeDescriptor((IOne2ManyChild)child) });
				}
			}
			tree.Nodes.Add(root);
			// Only the root is expanded, so sub-lists under reference and linked attributes start
			// collapsed.
			root.Expand();
		}

		/// <summary>
		/// Очищает дерево
		/// </summary>
		public void Clear()
		{
			tree.Nodes.Clear();
		}

		/// <summary>
		/// A null referenced entity yields a node with no children; otherwise every child list of
		/// that entity becomes a leaf tagged with a ChildTypeDescriptor.
		/// </summary>
		private static TreeNode CreateChildsNode(string caption, object descriptor, IEntity referencedEntity)
		{
			TreeNode node = new TreeNode(caption) { Tag = descriptor };
			if (referencedEntity != null)
			{
				foreach (IChild child in referencedEntity.Childs)
				{
					node.Nodes.Add(new TreeNode(child.Caption) { Tag = new ChildTypeDescriptor(child) });
				}
			}
			return node;
		}
	}
}
