/*
 * User interaction and security checks for validation: errors, including lists of inaccessible
 * users with their containers, yes/no questions, inaccessible receiver types, a security-enabled
 * flag and a confidentiality check over integer user ids.
 */
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Instructions
{
    public interface IValidatorHelper
    {
        void ShowError(string message);
        void ShowError(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers);
        void ShowError(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers, string text);
        bool AskQuestionToAdd(IEnumerable<SubjectInfo> inaccessibleUsers, Dictionary<SubjectInfo, SubjectInfo> usersContainers);

        bool AskQuestion(string question);

        void ShowInaccessibleRecieverTypes(IEnumerable<string> recieverTypes);

        bool SecurityEnabled();
        ICollection<int> CheckUsersForConfidential(ICollection<int> users);
    }
}
