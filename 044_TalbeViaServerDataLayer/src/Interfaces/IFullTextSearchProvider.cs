/*
 * Translates file-content constraints for a query and user, and finds document IDs for a search
 * string.
 */
using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer.Interfaces {
    public interface IFullTextSearchProvider {
        IConstraint TranslateConstraint(IFileContentConstraint constraint, IQuery query, IUserData userData);

        long[] FindDocuments(string searchString, long userId);
    }
}
