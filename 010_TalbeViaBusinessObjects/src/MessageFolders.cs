/*
 * Exposes the current user's predefined message folders, such as inbox, sent items and drafts, as
 * properties. Each property passes a fixed folder type name to one helper. The helper looks up
 * that folder's UID on the current user, fetches the folder object by that key and makes sure its
 * data group is loaded. Nothing is cached, so every property read repeats the lookup.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects
{
    public class MessageFolders : IMessageFolders
    {
        private IObjectManager _objectManager;
        public MessageFolders(IObjectManager objectManager)
        {
            _objectManager = objectManager;
        }
        public TalbeVia.BusinessObjects.Interfaces.IMessageFolder Inbox { get { 
            return GetPredefinedFolder("INBOX"); 
        } }
        public TalbeVia.BusinessObjects.Interfaces.IMessageFolder Sent { get { return GetPredefinedFolder("SENTITEMS"); } }
        public TalbeVia.BusinessObjects.Interfaces.IMessageFolder Drafts { get { return GetPredefinedFolder("DRAFTS"); } }
        public TalbeVia.BusinessObjects.Interfaces.IMessageFolder UnderControl { get { return GetPredefinedFolder("UNDERCONTROL"); } }
        public TalbeVia.BusinessObjects.Interfaces.IMessageFolder ExecutionControl { get { return GetPredefinedFolder("EXECUTIONCONTROL"); } }

        /// <summary>
        /// The name must match a list key on the current user, and the user object must implement
        /// IObjectListContainer for the cast to succeed.
        /// </summary>
        private TalbeVia.BusinessObjects.Interfaces.IMessageFolder GetPredefinedFolder(string predefinedFolderTypeName)
        {
            // get the UID of the user's predefined folder
            Guid inboxUid = ((IObjectListContainer)_objectManager.CurrentUser)[predefinedFolderTypeName].UID;

            // get the folder
            InstructionFolder inboxFolder = ObjectManager.Instance.GetBusinessObject(new CompoundKey(inboxUid), "INSTRUCTIONFOLDER") as InstructionFolder;

            // ensure data for this folder is loaded from the DB
            inboxFolder.EnsureMode(CommonTypes.ServerTypes.GroupAttributes.Data);

            return inboxFolder;
        }
    }
}
