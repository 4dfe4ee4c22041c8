/*
 * Wraps a WCF ChannelFactory<T> that creates a proxy for a service contract. The proxy is either a
 * plain channel, with optional message compression in both directions, or a channel secured with
 * an issued token passed to the constructor. The public GetProxy builds the factory from an
 * endpoint configuration name and an address, and it may be called once per instance. The private
 * GetProxy configures that factory, creates the channel and records it. Dispose closes the
 * recorded channels first and then the factory, both through WcfConnectionFactory.CloseChannel.
 */
using System;
using System.Collections;
using System.ServiceModel;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.ServiceModel.Description;
using System.Reflection;
using log4net;

namespace TalbeVia.Connection
{
    public class ServiceClient<T> : IDisposable where T : class
    {
        /// <summary>
        /// This reads the factory's state, and the factory exists only after GetProxy has been
        /// called.
        /// </summary>
        public CommunicationState State
        {
            get
            {
                return _chanelFactory.State;
            }
        }

        private IList<ICommunicationObject> _channels = new List<ICommunicationObject>();
        private SecurityToken _token = null;
        private ChannelFactory<T> _chanelFactory;

        /// <summary>
        /// When a token is supplied, GetProxy creates the channel with that issued token instead of
        /// a plain channel.
        /// </summary>
        public ServiceClient(SecurityToken token)
        {
            if (token == null)
                throw new ArgumentNullException("token");

            _token = token;
        }

        /// <summary>
        /// With no token, GetProxy creates a plain channel and may add compression.
        /// </summary>
        public ServiceClient()
        {	
        }


        public T GetProxy(string endpointConfigurationName, EndpointAddress remoteAddress, bool compress)
        {
            // A non-null factory means GetProxy has already run, which is how a second call is
            // detected and refused.
            if (_chanelFactory != null)
                throw new InvalidOperationException("Метод 'GetProxy' уже вызывался для данного объекта 'ServiceClient'. Этот метод можно вызвать только один раз");

            _chanelFactory = new ChannelFactory<T>(endpointConfigurationName, remoteAddress);

            return GetProxy(compress);
        }

        /// <summary>
        /// Configures and return a proxy object.
        /// </summary>
        /// <returns></returns>
        private T GetProxy(bool compress)
        {
            T proxy = null;

            bool success = false;
            try
            {
                _log.Debug("GetProxy() Создаётся прокси-объект.");

                if (_token == null)
                {
                    // The compression behaviour is added before CreateChannel, because endpoint
                    // behaviours can no longer change once the factory has opened.
                    if (compress)
                        _chanelFactory.Endpoint.Behaviors.Add(new MessageCompressor.MessageCompressionAttribute(MessageCompressor.CompressDirection.Both));

                    proxy = _chanelFactory.CreateChannel();
                }
                else
                {
                    // Configure credentials
                    ChannelFactoryOperations.ConfigureChannelFactory(_chanelFactory);

                    ChannelFactoryOperations.ConfigureChannelFactory(_chanelFactory);

                    // Interactive credential selection is turned off, and the service certificate
                    // is validated by its certificate chain.
                    _chanelFactory.Credentials.SupportInteractive = false;
                    _chanelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;

                    // The logged ID is that of the proof token of the GenericXmlSecurityToken
                    // given to the constructor.
                    _log.InfoFormat("GetProxy() Создаётся прокси-объект с токеном ID={0}", (_token as GenericXmlSecurityToken).ProofToken.Id);
                    proxy = ChannelFactoryOperations.CreateChannelWithIssuedToken(_chanelFactory, _token);
                }

                _log.Debug("GetProxy() Прокси-объект успешно создан.");
                success = true;
            }
            catch (CommunicationException e)
            {
                _log.Error("GetProxy() Ошибка подключения во время создания прокси-объекта.", e);
                _chanelFactory.Abort();
                throw;
            }
            catch (TimeoutException e)
            {
                _log.Error("GetProxy() Ошибка времени ожидания во время создания прокси-объекта.", e);
                _chanelFactory.Abort();
                throw;
            }
            finally
            {
                // success becomes true only after the channel is created, so any exception,
                // including ones not caught above, aborts the factory before it propagates.
                if (success == false)
                {
                    _chanelFactory.Abort();
                }
            }

            // Only proxies that implement ICommunicationObject are tracked for closing in Dispose.
            var closeableProxy = proxy as ICommunicationObject;
            if (closeableProxy != null)
            {
                _channels.Add(closeableProxy);
            }
            return proxy;
        }


        #region IDisposable Members

        public void Dispose()
        {
            _log.Debug("Dispose() Освобождение используемых объектом ресурсов.");

            // If GetProxy was never called, there is nothing to release.
            if (_chanelFactory == null)
            {
                return;
            }
            // A state other than Opened is only logged, and closing still goes ahead.
            if (_chanelFactory.State != CommunicationState.Opened)
            {
                _log.InfoFormat("Dispose() Состояние соединения {0}.", _chanelFactory.State);
            }
            // Every proxy channel is closed before the factory that created it.
            foreach (var communicationObject in _channels)
            {
                WcfConnectionFactory.CloseChannel(communicationObject);
            }

            WcfConnectionFactory.CloseChannel(_chanelFactory);
        }

        #endregion

        protected static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
