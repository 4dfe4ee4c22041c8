using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarroTor
{
    internal class ComServer
    {
        /// <summary>
        /// Pairs each registered type with the cookie returned at registration; unregistration
        /// needs that cookie to revoke the factory.
        /// </summary>
        public struct FactoryInfo
        {
            public int Cookie;
            public System.Type Creatable;
        }
        /// <summary>
        /// Callback that Unlock runs once the server process reference count reaches zero.
        /// </summary>
        private static ComReleased _onRelease;
        private static List<FactoryInfo> _factoryList;
        #region Releases

        [DllImport("ole32.dll")]
        private static extern uint CoAddRefServerProcess();
        [DllImport("ole32.dll")]
        private static extern uint CoReleaseServerProcess();

        public static ComReleased OnComReleased
        {
            get { return _onRelease; }
            set { _onRelease = value; }
        }

        /// <summary>
        /// Increments the COM server process reference count; each call should be balanced by one
        /// Unlock.
        /// </summary>
        public static void Lock()
        {
            uint refs = CoAddRefServerProcess();
        }
        public static void Unlock()
        {
            uint refs = CoReleaseServerProcess();
            // A count of zero means nothing keeps the server alive any longer, so the release
            // callback is raised.
            if (refs == 0)
            {
                if (_onRelease != null)
                {
                    _onRelease();
                }
            }
        }

        #endregion

        #region Class Factory Registration

        public static void RegisterCreatables(params Type[] types)
        {
            RegistrationServices regSvc = new RegistrationServices();
            // The list is created on first registration and kept afterward, so later calls append
            // to it.
            if (_factoryList == null)
                _factoryList = new List<FactoryInfo>();
            foreach (System.Type t in types)
            {
                // Each type is registered as a local-server, multiple-use class factory, so one
                // factory serves all client activations.
                FactoryInfo info = new FactoryInfo()
                {
                    Creatable = t
                    ,
                    Cookie = regSvc.RegisterTypeForComClients(t,
                        RegistrationClassContext.LocalServer,
                        RegistrationConnectionType.MultipleUse)
                };
                _factoryList.Add(info);
            }
        }
        public static void UnregisterCreatables()
        {
            RegistrationServices regSvc = new RegistrationServices();
            // Needs RegisterCreatables to have created the list; clearing it afterward stops a
            // second call from revoking the same cookies again.
            foreach (FactoryInfo info in _factoryList)
            {
                regSvc.UnregisterTypeForComClients(info.Cookie);
            }
            _factoryList.Clear();
        }
        private static void ResetInfo(FactoryInfo info)
        {
            info.Creatable = null;
        }

        #endregion

    }
}
