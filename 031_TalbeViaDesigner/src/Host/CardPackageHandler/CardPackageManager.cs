using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Repository;


namespace TalbeVia.Designer.Host.CardPackageHandler
{
    public class CardPackageManager : ICardPackageManager
    {
        /// <summary>
        /// get list of all cards
        /// </summary>
        public List<PackageItem> AllCards
        {
            get { return _cardCollection; }
            set { _cardCollection = value; }
        }
        /// <summary>
        /// return a list with only active cards
        /// </summary>
        public List<PackageItem> ActiveCards
        {
            // Returns a new filtered copy on each read; adding to it does not change AllCards.
            // Throws if an item's Card is null.
            get { return (AllCards == null) ? null : AllCards.Where(card => card.Card.IsActive).ToList(); }
        }
        /// <summary>
        /// return a list with only cards in error state
        /// </summary>
        public List<PackageItem> ErrorCards
        {
            // Checks AllCards for null but filters the backing field, which is the same list.
            get { return (AllCards == null) ? null : _cardCollection.Where(card => card.Status == Status.Error).ToList(); }
        }


        /// <summary>
        /// Throws FormatException for text that is not a Guid and InvalidOperationException when no
        /// card has that id.
        /// </summary>
        public PackageItem FindCard(string id)
        {
            Guid searchId;
            // The catch only rethrows, so a null id still ends with ArgumentNullException.
            try
            {
                searchId = new Guid(id);
            }
            catch (ArgumentNullException)
            {
                throw;
            }

            return _cardCollection.Where(card => card.Card.ID == searchId).First();
        }

        /// <summary>
        /// return a card by ID
        /// </summary>
        /// <param name="id">unique card identifier</param>
        /// <returns>package item</returns>
        public PackageItem FindCard(Guid id)
        {
            // First() throws InvalidOperationException when no card matches, instead of returning
            // null.
            return _cardCollection.Where(card => card.Card.ID == id).First();
        }

        // root entities to collect derived entities from
        private readonly string[] entityNames = new string[] { "DOCUMENT", "OPENVOCABULARY" };

        /// <summary>
        /// constructor, fill list with all existing available for designing entities
        /// </summary>
        public CardPackageManager()
        {
            // Both lists must exist before loading, since the fill steps only add to them.
            _cardCollection = new List<PackageItem>();

            _flatEntityList = new List<IEntity>();
            // Order matters: LoadCardsFromDB reads from _flatEntityList, which this call fills.
            LoadCardSignatureFromRepository();
            LoadCardsFromDB();
        }

        /// <summary>
        /// load all entities and fill list
        /// </summary>
        private void LoadCardSignatureFromRepository()
        {
            foreach (var entityName in entityNames)
            {
                // Requires SessionContext.CurrentContext and its repository to be ready when the
                // manager is built.
                var rootEntity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity(entityName);
                FillNodeChildsDerived(rootEntity);
            }

            // Distinct uses the entities' own equality, so duplicates are removed only if one
            // instance is reached from both roots.
            _flatEntityList = _flatEntityList.Distinct().ToList();
        }

        /// <summary>
        /// recursive fill list of entities
        /// </summary>
        /// <param name="parentEntity">parent</param>
        private void FillNodeChildsDerived(IEntity parentEntity)
        {
            bool baseIsRegisteredDocument = false;
            bool shortIsRegisteredDocument = false;
            bool baseIsProject = false;
            bool shortIsProject = false;

            // The flags are reset for each child, so each test is about that child alone.
            foreach (var child in parentEntity.DirectChildEntities)
            {
                baseIsRegisteredDocument = (child.Name == @"REGISTEREDDOCUMENT");
                // IndexOf == 0 is a prefix test. A name that matches is skipped along with its
                // whole subtree.
                shortIsRegisteredDocument = (child.Name.IndexOf(@"REGISTEREDDOCUMENT_") == 0);
                baseIsProject = (child.Name == @"PROJECT");
                shortIsProject = (child.Name.IndexOf(@"DOCUMENTPROJECT_") == 0);

                if (// if one of this entities hierarchy , skip it with all his children
                    !(baseIsRegisteredDocument
                    || shortIsRegisteredDocument
                    || baseIsProject
                    || shortIsProject
                    )
                    )
                {
                    // Children are visited before their parent is added, so deeper entities come
                    // first in the list.
                    if (child.DirectChildEntities.Count > 0)
                        FillNodeChildsDerived(child);
                    // A parent that is not designable can still have designable children, which
                    // are already added.
                    if (IsAvailableEntity(child))
                        _flatEntityList.Add(child);
                }
            }
        }

        /// <summary>
        /// load cards from DB based on entities in list with specified mode
        /// </summary>
        private void LoadCardsFromDB()
        {
            foreach (var entity in _flatEntityList)
            {
                // The ListItem read only supplies ids; each card is then read again in full.
                var cardList = CardLoader.Read(entity.Name, entity.Type, CardEntry.TypeOfView.ListItem, "ListItem");

                if (cardList != null && cardList.Length > 0)
                {
                    foreach (var card in cardList)
                    {
                        var loadedCard = // load card with all attributes
                            CardLoader.ReadByID(card.ID, card.EntityName, "AllAttributes");

                        var newCard = new PackageItem(loadedCard);
                        // Skips cards whose id is already present, so a card found under two
                        // entities is listed once. Each check scans the whole list.
                        bool isNewCard = !_cardCollection.Any(c => c.Card.ID == newCard.Card.ID);

                        if (isNewCard) _cardCollection.Add(newCard);
                    }


                }

            }
        }

        /// <summary>
        /// check entity in list of available entities
        /// </summary>
        /// <returns>searching result</returns>
            private static bool IsAvailableEntity(IEntity entity)
            {
                int type; string name;
                return CardLoader.TryGetCardTypeID(entity.Name, entity.Type, out type, out name);
            }

        // list of all loaded entities
        private List<IEntity> _flatEntityList;

        // list to store all item of gui list
        private List<PackageItem> _cardCollection;
    }
}
