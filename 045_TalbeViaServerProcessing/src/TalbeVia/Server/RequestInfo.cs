/*
 * Carries the data of one server request: its ID, request XML, user, data receiver and root
 * context. Constructors given a parent copy all of these from it, so nested requests share the
 * same ID, user, receiver and root context. Only the XML reader can be swapped in for a child.
 */
using System.Xml;
using System.Reflection;
using log4net;

using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server
{
    public class RequestInfo
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public long ID { get; private set; }
        public XmlReader RequestXml { get; private set; }
        public TalbeVia.Server.DataLayer.IUserData User { get; private set; }
        public IServerDataReceiver DataReceiver { get; private set; }
        private readonly IRequestContext _rootContext;
        public IRequestContext RootContext { get { return _rootContext; } }

        /// <summary>
        /// Reuses the parent's XML reader as well, so both objects read from one reader.
        /// </summary>
        public RequestInfo(RequestInfo parent)
            : this(parent, parent.RequestXml)
        {
        }

        public RequestInfo(RequestInfo parent, XmlReader requestXml) :
            this(parent.DataReceiver, parent.ID, requestXml, parent.User, parent._rootContext)
        {
        }

        /// <summary>
        /// Values are stored as given, with no null checks.
        /// </summary>
        public RequestInfo(IServerDataReceiver dataReceiver, long requestID, XmlReader requestXml, TalbeVia.Server.DataLayer.IUserData user, IRequestContext rootContext)
        {
            log.Debug("Конструктор, вход");

            DataReceiver = dataReceiver;
            ID = requestID;
            RequestXml = requestXml;
            User = user;
            _rootContext = rootContext;

            log.Debug("Конструктор, выход");
        }

        public override string ToString()
        {
            // Gives text such as Rq#42 for requests in logs.
            return string.Format("Rq#{0}", ID);
        }
    }
}
