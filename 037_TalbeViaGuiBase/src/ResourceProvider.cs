/*
 * Turns a SecurityResult into a message by using its enum name as the key in the MessagesGroup
 * resources.
 */
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.GuiBase
{
    public class ResourceProvider : IResourceProvider
    {
        public string GetMessage(SecurityResult errorCode)
        {
            return TalbeViaResourceManager.Instance.GetString("MessagesGroup", errorCode.ToString());
        }
    }
}
