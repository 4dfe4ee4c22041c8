/*
 * Sets up the vocabulary auto-search filter for the "USERS" list. The constructor hands the base
 * class a constraint that GetConstraint builds from four attribute conditions.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.Repository;


namespace TalbeVia.BusinessObjects.AutoSearch
{
    public class BasicUserAutoSearchFilter : VocabularyAutoSearchFilter
    {
        /// <summary>
        /// GetConstraint runs inside the base-constructor call, so each new filter instance gets
        /// its own freshly built constraint group.
        /// </summary>
        public BasicUserAutoSearchFilter(IVocabularyList vocabularyList)
            : base(vocabularyList, "USERS", GetConstraint())
        {
        }

        /// <summary>
        /// Constraint to only show actual user elements, excluding elements in states 5, 6 and 2
        /// </summary>
        /// <returns>A constraint on the data</returns>
        private static IConstraint GetConstraint()
        {
            AttributeConstraint actualElements = AttributeConstraint.Equal(new AttrName("Actual"), "+");

            // The three StateID checks differ only in the compared value and share the same
            // trailing flags, so excluding another state means repeating this pattern.
            AttributeConstraint shareElementConstraint = new AttributeConstraint(ConstraintOperations.NotEqual,
                                                                                 new AttrName("StateID"), 5, false, true);
            
            AttributeConstraint authorElementConstraint = new AttributeConstraint(ConstraintOperations.NotEqual,
                                                                                  new AttrName("StateID"), 6, false, true);
            
            AttributeConstraint negativeUserElementConstraint = new AttributeConstraint(ConstraintOperations.NotEqual,
                                                                                        new AttrName("StateID"), 2, false, true);
            // All four constraints go into one array for GroupConstraint.Combine, which decides
            // how they are joined.
            return
                GroupConstraint.Combine(new IConstraint[] { actualElements, shareElementConstraint, authorElementConstraint, negativeUserElementConstraint});
        }
    }
}
