/*
 * Declares an object manager contract: opening a connection and authenticating, both reporting
 * progress through an IAuthenticationLogger and returning a bool, resolving an object type name to
 * an integer ID, and exposing repository and data managers.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.MetaData;
using TalbeVia.Client.Core;
using TalbeVia.Designer.Interfaces;

namespace TalbeVia.Designer.DataLayer
{
    public interface IObjectManager
    {
        bool OpenConnection(IAuthenticationLogger authenticationLogger);
        int GetObjectTypeID(string objectTypeName);
        bool Authenticate(AuthenticationData authentication, IAuthenticationLogger authenticationLogger);
        IClientRepositoryManager RepositoryManager { get; }
        IDataManager DataManager { get; }
    }
}
