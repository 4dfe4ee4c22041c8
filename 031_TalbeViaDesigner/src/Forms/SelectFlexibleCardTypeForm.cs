/*
 * Lets the user pick an entity and a window view kind, then hands back a new, otherwise empty
 * CardEntry holding just those two values. The parameterless constructor builds the controls and
 * fills both lists. The card-taking constructor runs it first and then preselects the card's
 * entity and view. OnOK checks that both choices exist before it builds SelectedCard and closes
 * with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Repository;

namespace TalbeVia.Designer.Forms
{
	/// <summary>
	/// Выбор типа документа и вида окна для новой гибкой карточки
	/// </summary>
	public class SelectFlexibleCardTypeForm : Form
	{
		private readonly ComboBox cmbEntity = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
		private readonly ComboBox cmbView = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

		public SelectFlexibleCardTypeForm()
		{
			Button btnOK = new Button { Text = "OK", Dock = DockStyle.Bottom };
			btnOK.Click += OnOK;
			Controls.Add(btnOK);
			// WinForms docks controls in reverse order of addition, so cmbEntity, added last, ends
			// up on top and cmbView sits under it.
			Controls.Add(cmbView);
			Controls.Add(cmbEntity);
			Text = "Тип гибкой карточки";
			Width = 400;
			Height = 130;
			StartPosition = FormStartPosition.CenterParent;

			cmbEntity.DisplayMember = "Caption";
			// Items are the IEntity objects themselves, sorted by Caption and shown through
			// DisplayMember, so SelectedItem can be cast back to IEntity in OnOK.
			cmbEntity.Items.AddRange(ObjectManager.Instance.RepositoryManager.CurrentRepository.Entities.OrderBy(entity => entity.Caption).ToArray());
			cmbView.Items.AddRange(new object[] { CardEntry.TypeOfView.ReadWrite, CardEntry.TypeOfView.ReadOnly, CardEntry.TypeOfView.Web });
			// Format changes only the text shown; the item itself stays a TypeOfView value, which
			// OnOK casts directly.
			cmbView.Format += (sender, e) => e.Value = CardEntry.ViewTypeToString((CardEntry.TypeOfView)e.ListItem);
			// The view always starts at ReadWrite, while the entity starts unselected, so OK does
			// nothing until an entity is chosen.
			cmbView.SelectedIndex = 0;
		}

		/// <param name="card">Карточка, тип и вид которой выбраны сначала</param>
		public SelectFlexibleCardTypeForm(CardEntry card)
			: this()
		{
			// If no entity has the card's EntityName, FirstOrDefault yields null and the entity
			// list is left with nothing selected.
			cmbEntity.SelectedItem = cmbEntity.Items.Cast<IEntity>().FirstOrDefault(entity => entity.Name == card.EntityName);
			// The boxed enum value is found among the items by equality, so the matching view
			// entry is selected.
			cmbView.SelectedItem = card.ViewType;
		}

		/// <summary>
		/// Новая карточка выбранного типа документа и вида
		/// </summary>
		public CardEntry SelectedCard { get; private set; }

		private void OnOK(object sender, EventArgs e)
		{
			IEntity entity = cmbEntity.SelectedItem as IEntity;
			// With either choice missing the handler returns without closing, and SelectedCard
			// stays unset.
			if (entity == null || cmbView.SelectedItem == null)
			{
				return;
			}
			CardEntry card = new CardEntry();
			card.EntityName = entity.Name;
			card.ViewType = (CardEntry.TypeOfView)cmbView.SelectedItem;
			SelectedCard = card;
			DialogResult = DialogResult.OK;
		}
	}
}
