/*
 * Module storage backed by a repository server session. Module names are the keys of the server's
 * version map, and each module's text is fetched by name and handed back as an in-memory stream.
 * The server and session id are fixed at construction and reused on every call, and writing is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.Client.Core.Repository.Interfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Client.Core.Repository
{
	public sealed class ServerStorage : IModuleStorage
	{
		public ServerStorage(IRepositoryServer server, Guid sessionId)
		{
			log.DebugFormat("ctor. sessionId = {0}", sessionId);
			if (server == null)
			{
				throw new LoggedArgumentNullException("Server is null", log);
			}
			_server = server;
			_sessionId = sessionId;
		}

		public IList<string> GetModules()
		{
			log.Debug("GetModules");

			// A null version map gives an empty list instead of null.
			IDictionary<string, Guid> moduleVersions = _server.GetRepositoryVersion(_sessionId);
			return moduleVersions == null ? (IList<string>)new string[0] : moduleVersions.Keys.ToList();
		}

		public Stream OpenForRead(string moduleName)
		{
			log.DebugFormat("OpenForRead. module=[{0}]", moduleName);
			string moduleContent = _server.GetRepositoryModule(moduleName, _sessionId);
			// The text is encoded as UTF-16 (Encoding.Unicode), so readers must decode the stream
			// with the same encoding.
			return new MemoryStream(Encoding.Unicode.GetBytes(moduleContent));
		}

		public Stream OpenForWrite(string moduleName)
		{
			// This method always throws, so this storage can only be read.
			throw new OperationDeniedException("OpenForWrite. Запись на сервер не поддерживается", log);
		}

		private IRepositoryServer _server;
		private Guid _sessionId;
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	}
}
