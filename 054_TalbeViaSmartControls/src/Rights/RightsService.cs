/*
 * Decides whether a member can be removed from the rights list of the displayed document file or
 * project folder. CanDeleteObject checks, in order, that some member is selected, that more than
 * one member exists, that the provider is enabled, that the user may set rights on
 * DisplayedObject, and finally that the member is neither the file's creator nor the folder's sole
 * rights holder. The last two flags are computed together by UpdateLastRigths and stored in
 * _lastRights, which GetCurrentRights hands back for a matching id.
 */
namespace TalbeVia.SmartControls.Rights
{
    using System;
    using BusinessObjects.Interfaces;

    /// <summary>
    /// Сервис, проверяющий права пользователя.
    /// </summary>
    public class RightsService
    {
        /// <summary>
        /// Source of member count, selection, disabled state and the sole-rights-holder check.
        /// </summary>
        private IRightsTabProvider _rightsProvider;

        /// <summary>
        /// Overwritten by every UpdateLastRigths call, including those made by CanDeleteObject, so
        /// GetCurrentRights may return a snapshot built during a delete check.
        /// </summary>
        private CurrentRightsState _lastRights;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RightsService"/>.
        /// </summary>
        public RightsService(IRightsTabProvider rightsProvider)
        {
            _rightsProvider = rightsProvider;
        }

        /// <summary>
        /// Its runtime type selects the checks: a file enables the creator check, a folder the
        /// sole-rights check, and anything else, including null, disables both.
        /// </summary>
        public IDocumentViewDocument DisplayedObject { get; set; }

        /// <summary>
        /// With a single member left, e.g. MembersCount of 1, deletion is blocked outright.
        /// </summary>
        private bool EnoughObjectsCount
        {
            get
            {
                return _rightsProvider.MembersCount > 1;
            }
        }

        private bool SelectedObjectsExists
        {
            get
            {
                // Guid.Empty from the provider means no member is selected.
                return _rightsProvider.GetSelectedMemberId() != Guid.Empty;
            }
        }

        public bool UserHasRightToSetRights
        {
            get
            {
                // Starts as true, so a null or unrecognised DisplayedObject leaves the user
                // allowed to set rights.
                bool value = true;
                IDocumentFile documentFile = DisplayedObject as IDocumentFile;

                if (documentFile != null)
                {
                    value = documentFile.CheckChangeFileRights();
                }
                else
                {
                    IRuntimeDocumentProjectFolder folder = DisplayedObject as IRuntimeDocumentProjectFolder;
                    if (folder != null)
                    {
                        value = folder.CheckSetRightsDocFolderRights();
                    }
                }

                return value;
            }
        }

        public bool GeneralDeleteAvailable
        {
            get
            {
                // Cheap provider checks come first; the document rights check only runs if they
                // pass.
                if (!EnoughObjectsCount || _rightsProvider.IsDisabled)
                {
                    return false;
                }

                if (!UserHasRightToSetRights)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Определяет, является ли указанный объект создателем открытого документа.
        /// </summary>
        /// <param name="objectId">Ид объекта.</param>
        /// <returns>true, если является, иначе - false.</returns>
        public bool IsObjectFileCreator(Guid objectId)
        {
            // An empty id never counts as creator, and the document is not consulted.
            if (objectId == Guid.Empty)
            {
                return false;
            }

            // The id is converted to a long because IsUserCreator takes that form.
            return DisplayedObject is IDocumentFile
                && ((IDocumentFile)DisplayedObject).IsUserCreator(CommonTypes.Utils.GuidHelper.ConvertToLong(objectId));
        }

        /// <summary>
        /// Определяет, установлены ли в системе права на папку, и является ли указанный объект единственным, имеющим такие права.
        /// </summary>
        /// <param name="objectId">Ид объекта.</param>
        /// <returns>true, если является, иначе - false.</returns>
        public bool IsOnlyMemberWithRightToSetDocFolderRights(Guid objectId)
        {
            // For files this is always false; the provider is asked only when a folder is
            // displayed.
            return DisplayedObject is IRuntimeDocumentProjectFolder
                && _rightsProvider.IsOnlyMemberWithRightToSetRights(objectId);
        }

        public bool CanDeleteObject(Guid objectId)
        {
            // This checks that the provider has any selection, not that objectId is the selected
            // member.
            if (!SelectedObjectsExists)
            {
                return false;
            }

            if (!GeneralDeleteAvailable)
            {
                return false;
            }

            // The cached snapshot is refreshed only when the general checks above have passed.
            var rights = UpdateLastRigths(objectId);

            // A file's creator or a folder's only rights holder must stay in the list.
            if (rights.IsOnlyMemberWithRightToSetDocFolderRights || rights.IsFileCreator)
            {
                return false;
            }

            return true;
        }

        public bool CanDeleteSelectedObject()
        {
            return CanDeleteObject(_rightsProvider.GetSelectedMemberId());
        }

        public CurrentRightsState GetCurrentRights(Guid objectId)
        {
            // Reuse the snapshot only when it was built for this same id; otherwise it is rebuilt
            // for the id passed in.
            if (_lastRights != null && _lastRights.ObjectId == objectId)
            {
                return _lastRights;
            }
            else
            {
                return UpdateLastRigths(objectId);
            }
        }

        /// <summary>
        /// Both flags are evaluated against the current DisplayedObject, then stored as the new
        /// cached snapshot and returned.
        /// </summary>
        private CurrentRightsState UpdateLastRigths(Guid objectId)
        {
            bool isOnlyMemberWithRightToSetDocFolderRights = IsOnlyMemberWithRightToSetDocFolderRights(objectId);
            bool isFileCreator = IsObjectFileCreator(objectId);

            return _lastRights = new CurrentRightsState(isFileCreator, isOnlyMemberWithRightToSetDocFolderRights, objectId);
        }
    }
}
