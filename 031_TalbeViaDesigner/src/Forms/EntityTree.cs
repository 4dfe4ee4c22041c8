/*
 * Shows the current repository's flexible cards as a tree, with one top node per entity and one
 * child per card, and in select mode returns the chosen card. The constructor reads cards through
 * CardLoader with "ListItem" for each of three view kinds and selects the node whose ID matches
 * the card passed in. The Open button reads the chosen card again by ID with "AllAttributes", and
 * that copy becomes SelectedCard. In manage mode there is no button, so SelectedCard stays null.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Repository;

namespace TalbeVia.Designer.Forms
{
	/// <summary>
	/// Гибкие карточки сервера по типам документов; выбор карточки для открытия или просмотр (управление)
	/// </summary>
	public class EntityTree : Form
	{
		/// <summary>
		/// HideSelection is off so the preselected card stays highlighted while focus is on the
		/// button.
		/// </summary>
		private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

		/// <param name="manage">Только просмотр карточек, без выбора</param>
		/// <param name="current">Открытая карточка, ее узел выделяется</param>
		public EntityTree(bool manage, CardEntry current)
		{
			Controls.Add(tree);
			if (!manage)
			{
				Button btnOK = new Button { Text = "Открыть", Dock = DockStyle.Bottom };
				btnOK.Click += OnOpen;
				Controls.Add(btnOK);
			}
			Text = "Гибкие карточки";
			Width = 500;
			Height = 500;
			StartPosition = FormStartPosition.CenterParent;

			foreach (IEntity entity in ObjectManager.Instance.RepositoryManager.CurrentRepository.Entities)
			{
				int typeId;
				string explanation;
				// An entity for which no card type ID is found gets no node at all; the
				// explanation text is not used.
				if (!CardLoader.TryGetCardTypeID(entity.Name, entity.Type, out typeId, out explanation))
				{
					continue;
				}
				TreeNode entityNode = new TreeNode(entity.Caption);
				foreach (CardEntry.TypeOfView view in new[] { CardEntry.TypeOfView.ReadWrite, CardEntry.TypeOfView.ReadOnly, CardEntry.TypeOfView.Web })
				{
					// Views are read in the order ReadWrite, ReadOnly, Web, so a card's children
					// appear grouped in that order; a null result means that view has nothing to
					// add.
					CardEntry[] cards = CardLoader.Read(entity.Name, entity.Type, view, "ListItem");
					if (cards == null)
					{
						continue;
					}
					foreach (CardEntry card in cards)
					{
						TreeNode cardNode = new TreeNode(card.DisplayLabel + " (" + card.ViewTypeString + ")") { Tag = card };
						entityNode.Nodes.Add(cardNode);
						if (current != null && current.ID == card.ID)
						{
							tree.SelectedNode = cardNode;
						}
					}
				}
				// The entity node is added even when no view returned cards, so it can have no
				// children.
				tree.Nodes.Add(entityNode);
			}
		}

		/// <summary>
		/// Выбранная карточка со всеми данными
		/// </summary>
		public CardEntry SelectedCard { get; private set; }

		private void OnOpen(object sender, EventArgs e)
		{
			// Entity nodes carry no Tag, so with one of them selected the click does nothing and
			// the dialog stays open.
			CardEntry card = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as CardEntry;
			if (card == null)
			{
				return;
			}
			SelectedCard = CardLoader.ReadByID(card.ID, card.EntityName, "AllAttributes");
			// Setting DialogResult closes a form shown with ShowDialog and reports OK to the
			// caller.
			DialogResult = DialogResult.OK;
		}
	}
}
