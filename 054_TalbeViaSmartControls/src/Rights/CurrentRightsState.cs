/*
 * Read-only snapshot of two rights flags for one member id, built and cached by RightsService so
 * repeated queries for that id reuse it.
 */
namespace TalbeVia.SmartControls.Rights
{
    using System;

    public class CurrentRightsState
    {
        public bool IsFileCreator { get; private set; }

        public bool IsOnlyMemberWithRightToSetDocFolderRights { get; private set; }

        /// <summary>
        /// RightsService compares this id with the requested one to decide whether the snapshot can
        /// be reused.
        /// </summary>
        public Guid ObjectId { get; private set; }

        public CurrentRightsState(bool isFileCreator, bool isOnlyMemberWithRightToSetDocFolderRights, Guid objectId)
        {
            IsFileCreator = isFileCreator;

            IsOnlyMemberWithRightToSetDocFolderRights = isOnlyMemberWithRightToSetDocFolderRights;

            ObjectId = objectId;
        }
    }
}
