/*
 * Wraps a native security API (ISecurityApi) behind ISecurityLibrary: signing and verifying files
 * and buffers, encrypting and decrypting files for a list of recipients, reading signature
 * metadata and certificates, timestamping client signatures, and reading or setting library
 * options. Initialize obtains the session Handle that most calls then pass to the Api,
 * ReadSecurityOptions caches option values after Initialize or Configure, and Close releases the
 * handle and disposes the Api. Managed data reaches the library through SafeIntPtr, AllocHGlobal
 * or an UnmanagedBufferCollection; results the library allocates under an alloc flag come back as
 * a pointer plus size, are copied into managed arrays and are released through FreeMemory.
 * Failures become SecurityClientException, SecurityConfigurationException or
 * SignatureValidationException, usually carrying the text from GetLastErrorDescription.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Security.Client.Api;
using TalbeVia.Security.Client.Interfaces;
using System.Collections;

using log4net;

namespace TalbeVia.Security.Client
{
    /// <summary>
    /// Each instance holds its own session state: the native Handle, the cached container SID, the
    /// options dictionary and the password-reset and server-signing flags.
    /// </summary>
    internal sealed class SecurityLibrary : ISecurityLibrary
    {
        /// <summary>
        /// Static, so one logger is shared by all instances; it is also handed to every exception
        /// this class builds.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SecurityContext));

        /// <summary>
        /// Only stores the Api; no native session exists until Initialize assigns Handle.
        /// </summary>
        public SecurityLibrary(ISecurityApi api)
        {
            if (api == null)
                throw new ArgumentNullException(nameof(api));

            Api = api;
        }
        
        internal ISecurityApi Api { get; set; }

        /// <summary>
        /// Session handle returned by InitializeW. IntPtr.Zero means no open session; Initialize
        /// clears it before trying and Close resets it after closing.
        /// </summary>
        private IntPtr Handle { get; set; }

        #region IDisposable

        /// <summary>
        /// Delegates to Close, so disposing also disposes the Api given to the constructor.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion

        #region ISecurityContext

        #region Подпись

        /// <summary>
        /// Only the file name is marshalled; the native library reads the file itself. The struct
        /// pointer is valid only inside the using block, so SignObject must finish before it is
        /// disposed.
        /// </summary>
        public byte[] SignFile(string fileName, SignFormat format)
        {
            var sObj = new TSignatureObjectFile { pwszFileName = fileName };

            using (var sObjPtr = new SafeIntPtr(sObj, typeof(TSignatureObjectFile)))
            {
                var sigFormat = GetSignatureFormat(format);
                var signature = SignObject(sObjPtr.IntPtr, sigFormat, SignatureObject.SS_SIGNOBJECT_FILE);
                return signature;
            }
        }

        /// <summary>
        /// The buffer struct stores the address from bufferPtr, so that block must stay alive while
        /// the native call runs; the outer using around the inner one guarantees it.
        /// </summary>
        public byte[] SignBuffer(byte[] buffer, SignFormat format)
        {
            using (var bufferPtr = new SafeIntPtr(buffer))
            {
                var sObj = new TSignatureObjectBuffer
                {
                    cbData = buffer.Length,
                    pbData = bufferPtr.IntPtr
                };

                using (var sObjPtr = new SafeIntPtr(sObj, typeof(TSignatureObjectBuffer)))
                {
                    var sigFormat = GetSignatureFormat(format);
                    var signature = SignObject(sObjPtr.IntPtr, sigFormat, SignatureObject.SS_SIGNOBJECT_BUFFER);
                    return signature;
                }
            }
        }

        #endregion

        #region Проверка подписи

        /// <summary>Проверяет подпись для файла.</summary>
        public SignCheckResult VerifyFileSign(string fileName, byte[] signature)
        {
            // Passing false makes unexpected verification errors throw; the GetXxxSignStatus
            // variants pass true and get OtherError back instead.
            return VerifyFileSign(fileName, signature, false);
        }

        public SignCheckResult VerifyBufferSign(byte[] buffer, byte[] signature)
        {
            return VerifyBufferSign(buffer, signature, false);
        }

        /// <summary>
        /// Same check as VerifyFileSign, but a result mapped to OtherError is returned rather than
        /// thrown.
        /// </summary>
        public SignCheckResult GetFileSignStatus(string fileName, byte[] signature)
        {
            return VerifyFileSign(fileName, signature, true);
        }

        public SignCheckResult GetBufferSignStatus(byte[] buffer, byte[] signature)
        {
            return VerifyBufferSign(buffer, signature, true);
        }

        #endregion

        #region Шифрование

        /// <summary>
        /// Recipients are built from the users' SIDs; OpenEncoder opens the encoder and fetches key
        /// IDs and encoded session keys into buffers, EncodeFileW writes the target file, and
        /// ReadMarkands copies each recipient's encoded session key into the matching
        /// CryptUserInfo.Markand.
        /// </summary>
        public void EncodeFile(string sourceFileName, string targetFileName, CryptUserInfo[] cryptUsers)
        {
            if (cryptUsers == null)
                throw new ArgumentNullException(nameof(cryptUsers));

            log.InfoFormat("EncodeFile: source {0}, target {1}, users {2}", sourceFileName, targetFileName, cryptUsers.Length);

            // TRecipientExW is a struct, so assigning through recipients[i] changes the array
            // element in place; all other fields start at their defaults.
            TRecipientExW[] recipients = new TRecipientExW[cryptUsers.Length];
            for (int i = 0; i < cryptUsers.Length; i++)
                recipients[i].pszUserID = cryptUsers[i].SID;

            // Owns the unmanaged blocks whose addresses OpenEncoder writes into recipients; they
            // must stay allocated until ReadMarkands has copied the session keys out.
            UnmanagedBufferCollection buffers = new UnmanagedBufferCollection();
            IntPtr encHandle = IntPtr.Zero;
            try
            {
                encHandle = OpenEncoder(recipients, null, buffers);

                SecurityResult result = Api.EncodeFileW(encHandle, sourceFileName, targetFileName);
                if (result != SecurityResult.SS_RES_OK)
                    throw new SecurityClientException(result, GetLastErrorDescription(Handle), log);

                ReadMarkands(recipients, cryptUsers, buffers);
            }
            finally
            {
                // encHandle stays zero when OpenEncoder throws, because OpenEncoder closes its own
                // encoder on failure, so only an encoder opened successfully here is closed.
                if (encHandle != IntPtr.Zero)
                {
                    SecurityResult result = Api.CloseEncoder(encHandle);
                    if (result != SecurityResult.SS_RES_OK)
                        throw new SecurityClientException(result, GetLastErrorDescription(Handle), log);
                }

                // Frees every block handed out by buffers.Alloc in OpenEncoder, including the
                // key-ID and session-key blocks referenced by recipients; this happens after the
                // encoder is closed.
                buffers.Dispose();
            }

            log.Debug("EncodeFile: выход");
        }

        /// <summary>
        /// Uses the session Handle directly rather than an encoder; the whole key array is passed
        /// with its length, so an empty array sends length 0.
        /// </summary>
        public void DecodeFile(string sourceFileName, string targetFileName, byte[] key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            log.InfoFormat("DecodeFile: source {0}, target {1}, key.Length {2}",
                                sourceFileName, targetFileName, key.Length);


            SecurityResult rCode = Api.DecodeFileW(Handle, sourceFileName, targetFileName, key, key.Length);
            if (rCode != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(rCode, GetLastErrorDescription(Handle), log);

            log.Debug("DecodeFile: выход");
        }

        /// <summary>
        /// Two-pass read: the first call offers 256 characters; if the library answers
        /// BUFFER_TOO_SMALL it writes the needed size into bufferSize, capacity is raised and the
        /// call repeats once. For example, a 600-character message fails first with bufferSize 600,
        /// then succeeds after EnsureCapacity(600). Any other failure returns the result code's
        /// enum name instead of throwing, so callers building an exception always get some text.
        /// Initialize passes IntPtr.Zero because no session exists yet.
        /// </summary>
        private string GetLastErrorDescription(IntPtr handle)
        {
            log.DebugFormat("GetLastErrorDescription: handle {0}", handle);

            int bufferSize = 256;
            StringBuilder bBuffer = new StringBuilder(bufferSize);

            SecurityResult result = Api.GetLastErrorDescriptionW(handle, bBuffer, ref bufferSize);
            if (result == SecurityResult.SS_RES_BUFFER_TOO_SMALL)
            {
                log.InfoFormat("GetLastErrorDescription: SS_RES_BUFFER_TOO_SMALL; bufferSize {0}", bufferSize);

                bBuffer.EnsureCapacity(bufferSize);
                result = Api.GetLastErrorDescriptionW(handle, bBuffer, ref bufferSize);
            }

            if (result != SecurityResult.SS_RES_OK)
            {
                log.ErrorFormat("GetLastErrorDescription: ошибка при попытке получить сообщение об ошибке; handle {0}, errorCode {1}", handle, result);
                return result.ToString();
            }

            log.DebugFormat("GetLastErrorDescription: {0}", bBuffer);

            return bBuffer.ToString();
        }

        /// <summary>
        /// Opens an encoder with no markand (null, length 0) and runs CheckRecipients once. The
        /// outcome for each SID comes back in nResult and pchErrorMessage and is returned in
        /// CryptUserInfo objects, in the same order as userSIDs, rather than raised as an
        /// exception.
        /// </summary>
        public CryptUserInfo[] CryptCheckRecipients(string[] userSIDs)
        {
            if (userSIDs == null)
                throw new ArgumentNullException(nameof(userSIDs));

            log.DebugFormat("CryptCheckRecipients: users {0}", userSIDs.Length);

            TRecipientExW[] recipients = new TRecipientExW[userSIDs.Length];
            int i = 0;
            foreach (string userSID in userSIDs)
            {
                recipients[i].pszUserID = userSID;
                ++i;
            }

            IntPtr encHandle = IntPtr.Zero;
            // Failure here throws without a text description, unlike the encoder paths used for
            // encryption.
            SecurityResult result = Api.OpenEncoder(Handle, null, 0, out encHandle);
            if (result != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(result, log);

            try
            {
                CheckRecipients(encHandle, recipients);

                CryptUserInfo[] res = new CryptUserInfo[recipients.Length];
                i = 0;
                foreach (TRecipientExW r in recipients)
                {
                    res[i] = new CryptUserInfo(r.pszUserID, r.nResult, r.pchErrorMessage);
                    ++i;
                }

                return res;
            }
            finally
            {
                // Runs on both the return and the exception paths, because the encoder was opened
                // before the try.
                result = Api.CloseEncoder(encHandle);
                if (result != SecurityResult.SS_RES_OK)
                    throw new SecurityClientException(result, log);

                log.Debug("CryptCheckRecipients: выход");
            }
        }

        #endregion

        #region Информация о подписи

        /// <summary>
        /// Reads the user-signature part of the signature (userSign true). A certificate that fails
        /// to parse is logged and left null instead of failing the call, and an empty certificate
        /// array also yields null.
        /// </summary>
        public SignInfo GetSignInfo(byte[] signature, bool loadCertificate)
        {
            log.Debug("GetSignInfo: вход");

            SignatureData data = GetSignatureData(signature, true, loadCertificate);

            X509Certificate2 cert = null;
            try
            {
                if (data.Certificate != null)
                {
                    cert = data.Certificate.Length > 0 ? new X509Certificate2(data.Certificate) : null;
                }
            }
            catch (Exception ex)
            {
                log.Error("GetSignInfo: ошибка получения сертификата пользователя", ex);
            }

            // KeyID becomes upper-case hex through BytesToString, e.g. bytes 0A FF give "0AFF"; a
            // missing key ID gives null.
            SignInfo res = new SignInfo(data.UserSID, data.SignDate, BytesToString(data.KeyID), data.SignLength, cert);

            log.DebugFormat("GetSignInfo: SID {0}, time {1:o}, keyID {2}, UserSignLength {3}",
                                res.UserSID, res.SignDateUtc, res.KeyID, res.UserSignLength);

            return res;
        }

        /// <summary>
        /// Requests issuer and subject data for the user signature without the certificate; only
        /// the encoded subject is decoded below, into the variable named issuer.
        /// </summary>
        public ExtSignInfo GetExtSignInfo(byte[] signature)
        {
            log.Debug("GetSignInfo: вход");

            SignatureData data = GetExtSignatureData(signature);

            // A missing or empty subject leaves issuer null, and cn, org, ou and title then stay
            // null.
            var issuer = data.Subject?.Length > 0 ? new X500DistinguishedName(data.Subject) : null;

            string cn = null;
            string org = null;
            string ou = null;
            string title= null;

            if (issuer != null)
            {
                // Reversed plus UseNewLines yields one attribute per line. Each line is split at
                // its first '=', so a value containing '=' stays whole; lines without '=' are
                // skipped. Only CN, O, OU and T are kept, and for a repeated key the last line
                // wins. Example: "O=Example Org" sets org to "Example Org".
                var attributes = issuer.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseNewLines)
                    .Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                foreach (var attr in attributes)
                {
                    var index = attr.IndexOf('=');
                    if (index >= 0)
                    {
                        switch (attr.Substring(0, index))
                        {
                            case "CN":
                                cn = attr.Substring(index + 1);
                                break;
                            case "O":
                                org = attr.Substring(index + 1);
                                break;
                            case "OU":
                                ou = attr.Substring(index + 1);
                                break;
                            case "T":
                                title = attr.Substring(index + 1);
                                break;
                        }
                    }
                }
            }


            ExtSignInfo info = new ExtSignInfo(data.SignDate, BytesToString(data.KeyID),
                cn, org, ou, title);
            
            log.DebugFormat("GetExtSignInfo: time {0:o}, issuer {1}",
                                info.Timestamp, issuer == null ? string.Empty : issuer.Name);

            return info;
        }

        /// <summary>
        /// Parses the same signature twice, once for the user signature and once for the timestamp
        /// signature, each with its certificate. Certificate parse errors are logged and leave that
        /// certificate null; KeyID is passed here as raw bytes rather than hex.
        /// </summary>
        public FullSignatureInfoEx GetFullSignatureInfoEx(byte[] signature)
        {
            log.Debug("GetFullSignatureInfo: вход");

            SignatureData userData = GetFullSignatureData(signature, true);
            SignatureData serverData = GetFullSignatureData(signature, false);

            X509Certificate2 userCert = null;
            if (userData.Certificate != null)
            {
                try
                {
                    userCert = userData.Certificate.Length > 0 ? new X509Certificate2(userData.Certificate) : null;
                }
                catch (Exception ex)
                {
                    log.Error("GetFullSignatureInfo: ошибка получения сертификата пользователя", ex);
                }
            }

            X509Certificate2 serverCert = null;
            if (serverData.Certificate != null)
            {
                try
                {
                    serverCert = serverData.Certificate.Length > 0 ? new X509Certificate2(serverData.Certificate) : null;
                }
                catch (Exception ex)
                {
                    log.Error("GetFullSignatureInfo: ошибка получения сертификата сервера", ex);
                }
            }

            FullSignatureInfo userInfo = new FullSignatureInfo(userData.UserSID, userData.KeyID, 
                    userData.SignDate, userData.SignLength, userData.CertificateNumber, userCert);

            FullSignatureInfo serverInfo = new FullSignatureInfo(serverData.UserSID, serverData.KeyID, 
                    serverData.SignDate, serverData.SignLength, serverData.CertificateNumber, serverCert);

            return new FullSignatureInfoEx(userInfo, serverInfo);
        }

        #endregion

        /// <summary>
        /// Timestamp2 runs with the alloc flag: the library allocates the result, writes its
        /// address into signature and its length into sigSize, starting from IntPtr.Size. The bytes
        /// are copied out and the native block is freed in finally; if the call failed and
        /// signature stayed zero, FreeMemory does nothing.
        /// </summary>
        public byte[] CertifySignature(byte[] clientSignature)
        {
            if (clientSignature == null)
                throw new ArgumentNullException(nameof(clientSignature));

            log.DebugFormat("CertifySignature: clientSignature.Length {0}", clientSignature.Length);

            IntPtr signature = IntPtr.Zero;
            try
            {
                int sigSize = IntPtr.Size;
                SecurityResult erroCode = Api.Timestamp2(Handle, clientSignature, clientSignature.Length, TimestampFlag.SS_TIMESTAMP_ALLOC_FLAG, ref signature, ref sigSize);

                if (erroCode != SecurityResult.SS_RES_OK)
                {
                    string errorDescription = GetLastErrorDescription(Handle);
                    log.ErrorFormat("CertifySignature: errorCode {0}; {1}", erroCode, errorDescription);
                    throw new SecurityClientException(erroCode, errorDescription, log);
                }

                byte[] result = new byte[sigSize];
                Marshal.Copy(signature, result, 0, sigSize);

                log.DebugFormat("CertifySignature: signatureLength {0}", sigSize);

                return result;
            }
            finally
            {
                FreeMemory(signature);
            }
        }

        /// <summary>
        /// Same recipient and encoder flow as EncodeFile, but the given markand goes to OpenEncoder
        /// and no file is encoded; only the per-recipient encoded session keys are copied into
        /// cryptUsers.
        /// </summary>
        public void CalculateMarkands(byte[] markand, CryptUserInfo[] cryptUsers)
        {
            if (cryptUsers == null)
                throw new ArgumentNullException(nameof(cryptUsers));

            log.InfoFormat("CalculateMarkands: users {0}", cryptUsers.Length);

            TRecipientExW[] recipients = new TRecipientExW[cryptUsers.Length];
            for (int i = 0; i < cryptUsers.Length; i++)
                recipients[i].pszUserID = cryptUsers[i].SID;

            UnmanagedBufferCollection buffers = new UnmanagedBufferCollection();

            IntPtr encHandle = IntPtr.Zero;
            try
            {
                encHandle = OpenEncoder(recipients, markand, buffers);

                ReadMarkands(recipients, cryptUsers, buffers);
            }
            finally
            {
                if (encHandle != IntPtr.Zero)
                {
                    SecurityResult result = Api.CloseEncoder(encHandle);
                    if (result != SecurityResult.SS_RES_OK)
                        throw new SecurityClientException(result, GetLastErrorDescription(Handle), log);
                }

                buffers.Dispose();
            }

            log.Debug("CalculateMarkands: выход");
        }

        #endregion

        #region ISecurityClient

        /// <summary>
        /// Cache for UserSID; null means not yet read. Initialize clears it, so a new session reads
        /// it again.
        /// </summary>
        private string _containerUserSID = null;



        /// <summary>
        /// Loaded lazily from the key container on first read, which requires an open Handle. If
        /// the container yields a null SID, every read queries the library again.
        /// </summary>
        public string UserSID
        {
            get
            {
                if (_containerUserSID == null)
                    _containerUserSID = GetUserSIDFromContainer();

                return _containerUserSID;
            }
        }

        /// <summary>
        /// Stores the folder as the string option "ConfigDir" on the current Handle. A null or
        /// empty path throws ArgumentException, whose message is the parameter name.
        /// </summary>
        public void OverrideConfigurationFolder(string configFolderPath)
        {
            log.InfoFormat("OverrideConfigurationDirectory: '{0}'", configFolderPath);

            if (string.IsNullOrEmpty(configFolderPath))
                throw new ArgumentException(nameof(configFolderPath));
            
            SetOption("ConfigDir", configFolderPath);
        }

        /// <summary>
        /// Set after a successful Initialize to the passed value, or after Configure to the value
        /// returned by the library.
        /// </summary>
        public string Container { get; private set; }

        public string Prefix { get; private set; }

        /// <summary>
        /// Инициализация системы. В случае ошибки генерирует исключение.
        /// </summary>
        /// <param name="userSID">Идентификатор пользователя. Может быть null, если не важен.</param>
        /// <param name="container">Контейнер ключей для пользователя. Может быть null, если не важен.</param>
        /// <param name="prefix">Префикс пути к контейнеру ключей для пользователя. Может быть null, если не важен.</param>
        /// <param name="password">Пароль на доступ к контейнеру</param>
        public void Initialize(string userSID, string container, string prefix, string password)
        {
            // Only whether the password is null is logged, never its value.
            log.DebugFormat("Initialize: SID {0}, container {1}, prefix {2}, null password {3}",
                userSID, container, prefix, password == null);

            // Clearing these first means that after a failed InitializeW the object has no session
            // and UserSID will be read again later.
            Handle = IntPtr.Zero;
            _containerUserSID = null;

            IntPtr handle = IntPtr.Zero;

            // dwSizeOfStructure comes from Marshal.SizeOf, so it matches the marshalled layout
            // rather than the managed one.
            var initInfo = new InitInfoW 
            {
                dwSizeOfStructure = Marshal.SizeOf(typeof(InitInfoW)),
                dwFlags = InitInfoFlags.Zero,
                pszUserSID = userSID, 
                pszPrefix = prefix, 
                pszContainer = container, 
                pszPassword = password
            };
            
            SecurityResult error = Api.InitializeW(ref initInfo, out handle);
            if (error != SecurityResult.SS_RES_OK)
            {
                string errorDescription = GetLastErrorDescription(IntPtr.Zero);
                log.ErrorFormat("Initialize: errorCode {0}; {1}", error, errorDescription);

                if (error == SecurityResult.SS_RES_CONTAINER_NOT_FOUND)
                    log.ErrorFormat("Не найден контейнер ключей. Префикс: `{0}`, контейнер: `{1}`", prefix, container);

                // An invalid-parameter failure with no container given is reported as
                // SS_RES_CONTAINER_PATH_NOT_DEFINED, so callers see a missing container path
                // rather than a generic parameter error.
                if (error == SecurityResult.SS_RES_INVALID_PARAMETER && string.IsNullOrEmpty(container))
                  error = SecurityResult.SS_RES_CONTAINER_PATH_NOT_DEFINED;

                throw new SecurityConfigurationException(error, errorDescription, log);
            }

            // Handle is assigned only after success, and ReadSecurityOptions must follow because
            // it queries options through Handle.
            Handle = handle;
            ReadSecurityOptions();

            Prefix = prefix;
            Container = container;

            log.DebugFormat("Initialize: handle {0}", handle);
        }

        /// <summary>
        /// Конфигурирование системы. В случае ошибки генерирует исключение.
        /// </summary>
        /// <param name="userSID">Идентификатор пользователя</param>
        /// <param name="container">Контейнер ключей для пользователя</param>
        /// <param name="prefix">Префикс пути к контейнеру ключей для пользователя</param>
        /// <param name="userInfo">Информация о пользователе</param>
        public void Configure(string userSID, string container, string prefix, IUserInfo userInfo)
        {
            // The library may rewrite prefix and container: both go in as StringBuilders of
            // capacity 255, and the values read back after success become Prefix and Container.
            log.DebugFormat("Configure: SecurityID {0}, Name {1}, container {2}, prefix {3}",
                                userInfo.SecurityID, userInfo.Name, container, prefix);

            TUserInfoStruct info = new TUserInfoStruct();
            info.dwSize = Marshal.SizeOf(typeof(TUserInfoStruct));
            info.data3.pszUserID = userInfo.SecurityID;
            info.data3.pszCommonName = userInfo.Name;

            StringBuilder pref = new StringBuilder(prefix, 255);
            StringBuilder contain = new StringBuilder(container, 255);

            SecurityResult error = Api.ConfigExW(ref info, pref, pref.Capacity, contain, contain.Capacity);
            if (error != SecurityResult.SS_RES_OK)
            {
                log.Error("Ошибка при конфигурации: " + error);
                throw new SecurityConfigurationException(error, log);
            }

            // Configure opens no session of its own, so the options are read through whatever
            // Handle a previous Initialize left.
            ReadSecurityOptions();

            Prefix = pref.ToString();
            Container = contain.ToString();

            log.DebugFormat("Configure: prefix {0}, container {1}", pref, contain);
        }

        /// <summary>
        /// Конфигурирование системы. В случае ошибки генерирует исключение. Пользовательские параметры задаются в GUI
        /// </summary>
        public void Configure()
        {
            // The parameterless overload is not supported and always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the same file descriptor as SignFile and keeps it alive only for the verification
        /// call.
        /// </summary>
        private SignCheckResult VerifyFileSign(string fileName, byte[] signature, bool suppressException)
        {
            log.DebugFormat("VerifyFileSign: file {0}", fileName);

            var sObj = new TSignatureObjectFile { pwszFileName = fileName };

            using (var sObjPtr = new SafeIntPtr(sObj, typeof(TSignatureObjectFile)))
            {
                return VerifyObjectSign(sObjPtr.IntPtr, SignatureObject.SS_SIGNOBJECT_FILE, signature, suppressException);
            }
        }

        /// <summary>
        /// Same two nested unmanaged blocks as SignBuffer: the descriptor points into bufferPtr,
        /// which must outlive the inner using.
        /// </summary>
        private SignCheckResult VerifyBufferSign(byte[] buffer, byte[] signature, bool suppressException)
        {
            log.Debug("VerifyBufferSign: вход");

            using (var bufferPtr = new SafeIntPtr(buffer))
            {
                var sObj = new TSignatureObjectBuffer
                {
                    cbData = buffer.Length,
                    pbData = bufferPtr.IntPtr
                };

                using (var sObjPtr = new SafeIntPtr(sObj, typeof(TSignatureObjectBuffer)))
                {
                    return VerifyObjectSign(sObjPtr.IntPtr, SignatureObject.SS_SIGNOBJECT_BUFFER, signature, suppressException);
                }
            }
        }

        /// <summary>
        /// A null or empty signature returns NoSign without calling the library. Otherwise the
        /// native result is mapped by ConvertSecurityResultToSignCheckResult; only OtherError is
        /// logged as an error, and it throws SignatureValidationException unless suppressException
        /// is true. SignInvalid and NotSignedByServer are always returned, never thrown.
        /// </summary>
        private SignCheckResult VerifyObjectSign(IntPtr signObject, SignatureObject type, byte[] signature, bool suppressException)
        {
            log.DebugFormat("VerifyObjectSign.");


            if (signature == null || signature.Length == 0)
                return SignCheckResult.NoSign;
            
            using (var sigPtr = new SafeIntPtr(signature))
            {
                SecurityResult error = Api.VerifyObjectSign(Handle, type, signObject, signature, signature.Length, VerifyObjectSignFlag.SS_DEFAULT);
                SignCheckResult result = ConvertSecurityResultToSignCheckResult(error);

                if (result == SignCheckResult.OtherError)
                {
                    log.Error("VerifyObjectSign: " + error);
                    if (!suppressException)
                    {
                        string errorDescription = GetLastErrorDescription(Handle);
                        throw new SignatureValidationException(error, errorDescription, log);
                    }
                }

                log.DebugFormat("VerifyObjectSign: {0}", result);
                return result;
            }
        }

        /// <summary>
        /// With the alloc flag in SignatureFlag the library allocates the signature and returns its
        /// address and length through the ref arguments, sigSize starting at IntPtr.Size. The bytes
        /// are copied into a managed array, logged as Base64 only at debug level, and the native
        /// block is freed in finally on every path.
        /// </summary>
        private byte[] SignObject(IntPtr signObject, SignatureFormat format, SignatureObject type)
        {
            log.Debug("SignObject.");

            IntPtr signature = IntPtr.Zero;
            try
            {
                int sigSize = IntPtr.Size;
                SecurityResult error = Api.SignObject(Handle, format, type, signObject, SignatureFlag, ref signature, ref sigSize);

                if (error != SecurityResult.SS_RES_OK)
                {
                    string errorDescription = GetLastErrorDescription(Handle);
                    log.ErrorFormat("SignObject: errorCode {0}; {1}", error, errorDescription);
                    throw new SecurityClientException(error, errorDescription, log);
                }

                byte[] result = new byte[sigSize];
                Marshal.Copy(signature, result, 0, sigSize);
                if (log.IsDebugEnabled)
                    log.Debug(Convert.ToBase64String(result));

                return result;
            }
            finally
            {
                FreeMemory(signature);
            }
        }


        /// <summary>
        /// Returns memory the library allocated under an alloc flag. A zero pointer is ignored, so
        /// callers can call it unconditionally in finally; a failed release throws with the
        /// library's error text.
        /// </summary>
        private void FreeMemory(IntPtr handler)
        {
            if (handler != IntPtr.Zero)
            {
                SecurityResult result = Api.FreeMemory(handler);

                if (result != SecurityResult.SS_RES_OK)
                {
                    string errorDescription = GetLastErrorDescription(Handle);
                    log.ErrorFormat("FreeMemory: errorCode {0}; {1}", result, errorDescription);
                    throw new SecurityClientException(result, errorDescription, log);
                }
            }
        }

        /// <summary>
        /// BinaryFormat and any value not listed map to the default format; only Pkcs7Format
        /// selects PKCS#7.
        /// </summary>
        private SignatureFormat GetSignatureFormat(SignFormat format)
        {
            switch (format)
            {
                case SignFormat.BinaryFormat:
                    return SignatureFormat.SS_SIGNATURE_FORMAT_DEFAULT;

                case SignFormat.Pkcs7Format:
                    return SignatureFormat.SS_SIGNATURE_FORMAT_PKCS7;

                default:
                    return SignatureFormat.SS_SIGNATURE_FORMAT_DEFAULT;
            }
        }

        /// <summary>
        /// Always includes ALLOC_FLAG, which SignObject relies on to receive an allocated buffer;
        /// TIMESTAMP_FLAG is added while _useSecurityServerSigning is true, its initial value.
        /// </summary>
        private SignatureObjectFlag SignatureFlag
        {
            get
            {
                if (!_useSecurityServerSigning)
                    return SignatureObjectFlag.SS_SIGNOBJECT_ALLOC_FLAG;

                return SignatureObjectFlag.SS_SIGNOBJECT_TIMESTAMP_FLAG | SignatureObjectFlag.SS_SIGNOBJECT_ALLOC_FLAG;
            }
        }

        /// <summary>
        ///     Деинициализация системы. 
        /// </summary>
        public void Close()
        {
            // The native close runs only for an open handle, which is then zeroed so a second
            // Close skips it; the result of Api.Close is not checked, and Api.Dispose runs on
            // every call.
            log.InfoFormat("Close: Handle {0}", Handle);

            if (Handle != IntPtr.Zero)
            {
                Api.Close(Handle);
                Handle = IntPtr.Zero;
            }

            Api.Dispose();

            log.Debug("Close: выход");
        }

        #endregion

        #region Ошибки

        private bool _useSecurityServerSigning = true;

        /// <summary>
        /// Only OK, wrong signature and missing timestamp have their own outcomes; every other
        /// code, including unknown ones, becomes OtherError.
        /// </summary>
        private static SignCheckResult ConvertSecurityResultToSignCheckResult(SecurityResult errorCode)
        {
            log.DebugFormat("ConvertSecurityResultToSignCheckResult: errorCode {0}", errorCode);

            switch (errorCode)
            {
                case SecurityResult.SS_RES_OK:
                    return SignCheckResult.Success;

                case SecurityResult.SS_RES_WRONG_SIGNATURE:
                    return SignCheckResult.SignInvalid;

                case SecurityResult.SS_RES_NO_TIMESTAMP:
                    return SignCheckResult.NotSignedByServer;

                default:
                    return SignCheckResult.OtherError;
            }
        }

        /// <summary>
        /// Reads PasswordDontAskAuto from the library on each call rather than from Options. A
        /// value of 0 clears the library's password cache through ResetPassword; any nonzero value
        /// leaves it alone.
        /// </summary>
        public void BeginOperation()
        {
            log.Debug("BeginOperation: вход");

            int value;
            SecurityResult error = GetOption(SecurityOptions.PasswordDontAskAuto.ToString(), out value);
            if (error != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(error, log);

            if (value == 0)
                ResetPassword();

            log.Debug("BeginOperation: выход");
        }

        /// <summary>
        /// Same as BeginOperation but governed by the PasswordDontAskBusiness option.
        /// </summary>
        public void BeginDocOperation()
        {
            log.Debug("BeginDocOperation: вход");

            int value;
            SecurityResult error = GetOption(SecurityOptions.PasswordDontAskBusiness.ToString(), out value);
            if (error != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(error, log);

            if (value == 0)
                ResetPassword();

            log.Debug("BeginDocOperation: выход");
        }

        /// <summary>
        /// Cleared by DisablePasswordReset; while false, ResetPassword returns without calling the
        /// library.
        /// </summary>
        private bool _passwordResetEnabled = true;

        /// <summary>
        /// Throws if the library fails to reset its password cache.
        /// </summary>
        private void ResetPassword()
        {
            log.DebugFormat("ResetPassword: _passwordResetEnabled {0}", _passwordResetEnabled);

            if (!_passwordResetEnabled)
                return;

            SecurityResult error = Api.ResetPasswordCache(Handle);
            if (error != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(error, log);

            log.Debug("ResetPassword: выход");
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Allocates 1024 bytes, writes an empty TContainerInfoExW at the start and asks the
        /// library to fill it. On BUFFER_TOO_SMALL the library has set size to what it needs, the
        /// block is reallocated at that size and the call repeats once. The block is freed in
        /// finally on every path.
        /// </summary>
        private string GetUserSIDFromContainer()
        {
            log.Debug("GetUserSIDFromContainer: вход");

            IntPtr contInfo = IntPtr.Zero;
            try
            {
                TContainerInfoExW cInfo = new TContainerInfoExW();
                int size = 1024;
                contInfo = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(cInfo, contInfo, false);

                SecurityResult error = Api.GetContainerInfoW(Handle, contInfo, ref size);
                if (error == SecurityResult.SS_RES_BUFFER_TOO_SMALL)
                {
                    Marshal.FreeHGlobal(contInfo);

                    contInfo = Marshal.AllocHGlobal(size);
                    error = Api.GetContainerInfoW(Handle, contInfo, ref size);
                }

                if (error != SecurityResult.SS_RES_OK)
                    throw new SecurityClientException(error, log);

                // PtrToStructure copies pszUserID into a managed string, so the returned value
                // stays valid after the unmanaged block is freed in finally.
                TContainerInfoExW info = (TContainerInfoExW)Marshal.PtrToStructure(contInfo, typeof(TContainerInfoExW));

                log.DebugFormat("GetUserSIDFromContainer: SID `{0}`", info.pszUserID);

                return info.pszUserID;
            }
            finally
            {
                Marshal.FreeHGlobal(contInfo);
            }
        }

        /// <summary>
        /// Reserves the structure size plus 512 bytes for data the library appends after it,
        /// retrying once at the size the library reports if that is too small. A null signature
        /// throws SecurityClientException with SS_RES_CONTEXT_BAD_PARAM_DATA, and a parse failure
        /// logs the whole signature in Base64 before throwing.
        /// </summary>
        private TSignatureInfoExW ParseSignatureInfoEx(byte[] signature, bool timeStamp)
        {
            if (signature == null)
                throw new SecurityClientException(SecurityResult.SS_RES_CONTEXT_BAD_PARAM_DATA, "signature == null", log);

            log.DebugFormat("GetSignatureInfoEx: signature.Length {0}, timeStamp {1}", signature.Length, timeStamp);

            IntPtr infoPtr = IntPtr.Zero;
            try
            {
                TSignatureInfoExW info = new TSignatureInfoExW();
                int infoSize = Marshal.SizeOf(info) + 512;
                infoPtr = Marshal.AllocHGlobal(infoSize);
                Marshal.StructureToPtr(info, infoPtr, false);

                SecurityResult error = Api.ParseSignatureW(signature, signature.Length, infoPtr, ref infoSize, timeStamp);
                if (error == SecurityResult.SS_RES_BUFFER_TOO_SMALL)
                {
                    log.InfoFormat("GetSignatureInfoEx: errorCode {0}, infoSize {1}", error, infoSize);

                    Marshal.FreeHGlobal(infoPtr);

                    infoPtr = Marshal.AllocHGlobal(infoSize);
                    error = Api.ParseSignatureW(signature, signature.Length, infoPtr, ref infoSize, timeStamp);
                }

                if (error != SecurityResult.SS_RES_OK)
                {
                    string errorDescription = GetLastErrorDescription(Handle);
                    log.ErrorFormat("GetSignatureInfoEx: signature={0}, infoPtr={1}, infoSize={2}, timeStamp={3}, {4}", Convert.ToBase64String(signature), infoPtr, infoSize, timeStamp, errorDescription);
                    throw new SecurityClientException(error, errorDescription, log);
                }

                return (TSignatureInfoExW)Marshal.PtrToStructure(infoPtr, typeof(TSignatureInfoExW));
            }
            finally
            {
                Marshal.FreeHGlobal(infoPtr);
                log.Debug("GetSignatureInfoEx: выход");
            }
        }

        /// <summary>
        /// The library writes per-recipient results and sizes back into the array elements, which
        /// OpenEncoder reads afterwards; the call status is returned for CheckCorrectness.
        /// </summary>
        private SecurityResult CheckRecipients(IntPtr encHandle, TRecipientExW[] recipients)
        {
            SecurityResult error = Api.CheckRecipientsW(encHandle, recipients, recipients.Length);
            return error;
        }

        /// <summary>
        /// Like CheckRecipients, fills session-key sizes and data into the recipients and returns
        /// the call status unchecked.
        /// </summary>
        private SecurityResult RetrieveSessionKeys(IntPtr encHandle, TRecipientExW[] recipients)
        {
            SecurityResult error = Api.RetrieveSessionKeysW(encHandle, recipients, recipients.Length);
            return error;
        }

        /// <summary>
        /// A failed call throws at once with the library's description. Then each non-OK recipient
        /// is examined: missing-key codes (NO_ACTIVE_KEY, CONTEXT_NO_KEY, CONTEXT_NO_PRIVATE_KEY)
        /// are collected, while any other code throws immediately as "SID: message", even if
        /// missing-key users were already collected. Collected users are reported together in one
        /// exception with code NO_ACTIVE_KEY, messages joined by newlines and the SID-to-message
        /// map attached.
        /// </summary>
        private void CheckCorrectness(SecurityResult errorCode, TRecipientExW[] recipients)
        {
            if (errorCode != SecurityResult.SS_RES_OK)
            {
                string errorDescription = GetLastErrorDescription(Handle);
                throw new SecurityClientException(errorCode, errorDescription, log);
            }

            Dictionary<string, string> unsortedUsers = new Dictionary<string, string>();

            foreach (TRecipientExW recipient in recipients)
            {
                if (recipient.nResult != SecurityResult.SS_RES_OK)
                {
                    if (recipient.nResult == SecurityResult.SS_RES_NO_ACTIVE_KEY || recipient.nResult == SecurityResult.SS_RES_CONTEXT_NO_KEY || recipient.nResult == SecurityResult.SS_RES_CONTEXT_NO_PRIVATE_KEY)
                    {
                        // Two missing-key recipients with the same SID make Dictionary.Add throw
                        // ArgumentException.
                        unsortedUsers.Add(recipient.pszUserID, recipient.pchErrorMessage);
                    }
                    else
                    {
                        string errorDescription = string.Format("{0}: {1}", recipient.pszUserID, recipient.pchErrorMessage);
                        throw new SecurityClientException(recipient.nResult, errorDescription, log);
                    }
                }
            }

            if (unsortedUsers.Count > 0)
                throw new SecurityClientException(SecurityResult.SS_RES_NO_ACTIVE_KEY, string.Join(Environment.NewLine, unsortedUsers.Values), unsortedUsers, log);
        }

        /// <summary>
        /// Opens an encoder, passing length 0 when markand is null, then negotiates sizes in two
        /// passes. The first CheckRecipients reports cbKeyIDSize while pbKeyID is unset; a block of
        /// that size is allocated for each recipient and the second call fills it. Session keys
        /// follow the same pattern through RetrieveSessionKeys. Any failure after opening closes
        /// the encoder and rethrows, so callers never receive a handle that needs closing after an
        /// exception. The caller's buffers own every allocated block.
        /// </summary>
        private IntPtr OpenEncoder(TRecipientExW[] recipients, byte[] markand, UnmanagedBufferCollection buffers)
        {
            log.DebugFormat("OpenEncoder: recipients.Length {0}", recipients.Length);

            IntPtr encHandle = IntPtr.Zero;
            SecurityResult errorCode = Api.OpenEncoder(Handle, markand, markand == null ? 0 : markand.Length, out encHandle);
            if (errorCode != SecurityResult.SS_RES_OK)
                throw new SecurityClientException(errorCode, GetLastErrorDescription(Handle), log);

            log.DebugFormat("OpenEncoder: encHandle {0}", encHandle);

            try
            {

            errorCode = CheckRecipients(encHandle, recipients);
            CheckCorrectness(errorCode, recipients);

            // Each allocation size comes from the previous pass; buffers keeps track of the block
            // so ReadMarkands can later find it by address.
            for (int i = 0; i < recipients.Length; i++)
            {
                recipients[i].pbKeyID = buffers.Alloc(recipients[i].cbKeyIDSize);
            }

            errorCode = CheckRecipients(encHandle, recipients);
            CheckCorrectness(errorCode, recipients);

            errorCode = RetrieveSessionKeys(encHandle, recipients);
            CheckCorrectness(errorCode, recipients);

            for (int i = 0; i < recipients.Length; i++)
            {
                recipients[i].pbEncodedSessionKey = buffers.Alloc(recipients[i].cbEncodedSessionKeySize);
            }

            errorCode = RetrieveSessionKeys(encHandle, recipients);
            CheckCorrectness(errorCode, recipients);

            return encHandle;
            }
            catch
            {
                Api.CloseEncoder(encHandle);
                throw;
            }
        }

        /// <summary>
        /// For each recipient, the first CryptUserInfo with an equal SID (ordinal string
        /// comparison) gets a copy of that recipient's encoded session key, looked up in buffers by
        /// its pointer. If a SID appears twice among the users, every matching recipient writes to
        /// the first of them only. A copy shorter than cbEncodedSessionKeySize throws with
        /// SS_RES_COMMON_ERROR.
        /// </summary>
        private void ReadMarkands(TRecipientExW[] recipients, CryptUserInfo[] cryptUsers, UnmanagedBufferCollection buffers)
        {
            foreach (TRecipientExW recipient in recipients)
            {
                foreach (CryptUserInfo cryptUser in cryptUsers)
                {
                    if (cryptUser.SID == recipient.pszUserID)
                    {
                        int len = recipient.cbEncodedSessionKeySize;
                        byte[] markand = buffers[recipient.pbEncodedSessionKey].ToArray(len);

                        if (markand.Length != len)
                        {
                            log.ErrorFormat("EncodeFile: markand.Length != len ({0}, {1})", markand.Length, len);
                            throw new SecurityClientException(SecurityResult.SS_RES_COMMON_ERROR, "Ошибка при получении маркандов", log);
                        }

                        cryptUser.Markand = markand;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Настройки SS

        /// <summary>
        /// Member names are sent to the library as option names through ToString, so renaming a
        /// member changes which option is queried.
        /// </summary>
        internal enum SecurityOptions
        {
            PasswordDontAskAuto,
            PasswordDontAskBusiness,
            PasswordTryCount,
            UsePassword,
            ForceStringKeyID,
            ApiVersion,
        }

        /// <summary>
        /// Rebuilt by ReadSecurityOptions and holding only the options read with an OK result.
        /// </summary>
        IDictionary<SecurityOptions, int> Options { get; set; }

        /// <summary>
        /// Starts with a 4-byte buffer; on any non-OK result it retries once with twice the size
        /// the library reported. Only UnsignedLong is decoded, little-endian over the first size
        /// bytes: bytes 03 01 00 00 give 3 + (1 &lt;&lt; 8) = 259. Any other type throws, and every
        /// exception inside, including that one, is rewrapped as SecurityConfigurationException
        /// with the last result code. A non-OK code with an UnsignedLong type is returned rather
        /// than thrown.
        /// </summary>
        SecurityResult GetOption(string name, out int value)
        {
            log.DebugFormat("GetOption: name `{0}`", name);

            SecurityResult errorCode = SecurityResult.SS_RES_COMMON_ERROR;
            try
            {
                int size = 4;
                byte[] buffer = new byte[size];
                SecurityOptionType type;

                errorCode = Api.GetOptionW(Handle, name, buffer, ref size, out type);
                if (errorCode != SecurityResult.SS_RES_OK)
                {
                    buffer = new byte[2 * size];
                    errorCode = Api.GetOptionW(Handle, name, buffer, ref size, out type);
                }

                switch (type)
                {
                    case SecurityOptionType.UnsignedLong:

                        value = 0;

                        for (int i = 0; i < size; i++)
                        {
                            value += buffer[i] << (8 * i);
                        }

                        log.DebugFormat("GetOption: value {0}, errorCode {1}", value, errorCode);
                        return errorCode;

                    default:
                        throw new SecurityConfigurationException(errorCode, "Тип параметра библиотеки безопасности не поддерживается: " + type, log);
                }
            }
            catch (Exception ex)
            {
                throw new SecurityConfigurationException(errorCode, ex, log);
            }
        }

        /// <summary>
        /// Always sends a String-typed option. Appending a space and then zeroing its two UTF-16
        /// bytes leaves a null-terminated wide string whose terminator is counted in the length:
        /// "ab" becomes 61 00 62 00 00 00, 6 bytes.
        /// </summary>
        private SecurityResult SetOption(string name, string stringValue)
        {
            log.DebugFormat("SetOption: name '{0}', stringValue '{1}'", name, stringValue);

            SecurityOptionType type = SecurityOptionType.String;
            byte[] buffer = Encoding.Unicode.GetBytes(stringValue + " ");
            buffer[buffer.Length - 1] = 0;
            buffer[buffer.Length - 2] = 0;

            SecurityResult errorCode = Api.SetOptionW(Handle, name, buffer, buffer.Length, type);
            if (errorCode != SecurityResult.SS_RES_OK)
            {
                string errorDescription = GetLastErrorDescription(Handle);
                log.ErrorFormat("SetOption: name '{0}', stringValue '{1}', error {2} {3}", name, stringValue, errorCode, errorDescription);
                throw new SecurityClientException(errorCode, errorDescription, log);
            }

            return errorCode;
        }

        /// <summary>
        /// Queries every SecurityOptions member by name and records only the OK results; the
        /// dictionary is replaced, not merged, on each call.
        /// </summary>
        private void ReadSecurityOptions()
        {
            log.Debug("ReadSecurityOptions: вход");

            Options = new Dictionary<SecurityOptions, int>();

            int value;
            foreach (SecurityOptions option in Enum.GetValues(typeof(SecurityOptions)))
            {
                SecurityResult error = GetOption(option.ToString(), out value);
                if (error == SecurityResult.SS_RES_OK)
                {
                    Options.Add(option, value);
                }
            }

            log.Debug("ReadSecurityOptions: выход");
        }

        /// <summary>
        /// Stops ResetPassword from ever reaching the library for the rest of this instance's life.
        /// </summary>
        internal void DisablePasswordReset() { _passwordResetEnabled = false; }

        #endregion


        #region Информация о подписи

        /// <summary>
        /// Always asks the library to allocate the info block; the flag set selects the user or the
        /// timestamp signature, and the certificate is requested only when loadCertificate is true.
        /// </summary>
        private SignatureData GetSignatureData(byte[] signature, bool userSign, bool loadCertificate)
        {
            SecurityCertificate flags = SecurityCertificate.SS_GETSIGNINFO_ALLOC_FLAG | (userSign ? SecurityCertificate.UserSign : SecurityCertificate.TimestampSign);
            if (loadCertificate)
                flags |= SecurityCertificate.SS_GETSIGNINFO_CERTIFICATE;

            return GetSignatureData(signature, flags);
        }

        /// <summary>
        /// User signature only, with issuer and subject but without the certificate.
        /// </summary>
        private SignatureData GetExtSignatureData(byte[] signature)
        {
            SecurityCertificate flags = SecurityCertificate.UserSign
                | SecurityCertificate.SS_GETSIGNINFO_ISSUER
                | SecurityCertificate.SS_GETSIGNINFO_SUBJECT
                | SecurityCertificate.SS_GETSIGNINFO_ALLOC_FLAG;

            return GetSignatureData(signature, flags);
        }

        /// <summary>
        /// Always includes the certificate; userSign selects the user or the timestamp signature.
        /// </summary>
        private SignatureData GetFullSignatureData(byte[] signature, bool userSign)
        {
            SecurityCertificate flags = SecurityCertificate.SS_GETSIGNINFO_ALLOC_FLAG | 
                (userSign ? SecurityCertificate.UserSign : SecurityCertificate.TimestampSign) | 
                SecurityCertificate.SS_GETSIGNINFO_CERTIFICATE;

            return GetSignatureData(signature, flags);
        }

        /// <summary>
        /// Requests a Version4 info block the library allocates and returns through infoPtr. Every
        /// field is copied into managed values by ReadBytes before finally returns the block
        /// through FreeMemory, so nothing in SignatureData points into native memory. On failure
        /// the whole signature is logged in Base64 and SecurityClientException is thrown.
        /// </summary>
        private SignatureData GetSignatureData(byte[] signature, SecurityCertificate flags)
        {
            IntPtr infoPtr = IntPtr.Zero;
            try
            {
                SignInfoVersion ver = SignInfoVersion.Version4;

                int infoSize = IntPtr.Size;

                SecurityResult error = Api.GetSignInfoW(Handle, ver, flags, signature, signature.Length, ref infoPtr, ref infoSize);

                if (error != SecurityResult.SS_RES_OK)
                {
                    string errorDescription = GetLastErrorDescription(Handle);
                    log.ErrorFormat("GetCertificateNumber: signature={0}, infoPtr={1}, infoSize={2}, {3}", Convert.ToBase64String(signature), infoPtr, infoSize, errorDescription);
                    throw new SecurityClientException(error, errorDescription, log);
                }

                TSignatureInfoEx2W info = (TSignatureInfoEx2W)Marshal.PtrToStructure(infoPtr, typeof(TSignatureInfoEx2W));

                SignatureData signInfo = new SignatureData();
                signInfo.UserSID = info.pwszUserId == null ? null : info.pwszUserId.Substring(0, info.pwszUserId.Length);
                signInfo.SignDate = GetSignTimestamp(info.ftSignTime);
                signInfo.KeyID = ReadBytes(info.pbKeyId, info.cbKeyId);
                // Falls back to the additional-info length when no user signature length is given:
                // cbUserSignLength 0 and cbAddInfo 128 give 128. The checked-less cast assumes the
                // value fits in int.
                signInfo.SignLength = (int)(info.cbUserSignLength != 0 ? info.cbUserSignLength : info.cbAddInfo);
                signInfo.AddInfo = ReadBytes(info.pbAddInfo, info.cbAddInfo);
                signInfo.CertificateNumber = ReadBytes(info.pbSerial, info.cbSerial);
                signInfo.Certificate = ReadBytes(info.pbCertificate, info.cbCertificate);
                signInfo.Issuer = ReadBytes(info.pbEncodedIssuer, info.cbEncodedIssuer);
                signInfo.Subject = ReadBytes(info.pbEncodedSubject, info.cbEncodedSubject);

                return signInfo;
            }
            finally
            {
                FreeMemory(infoPtr);
                log.Debug("GetCertificateNumber: выход");
            }
        }

        /// <summary>
        /// A zero pointer gives null, meaning the field is absent, while a pointer with length 0
        /// gives an empty array; callers such as GetSignInfo and GetExtSignInfo treat both as no
        /// data. The checked cast throws OverflowException for a length above int.MaxValue.
        /// </summary>
        private byte[] ReadBytes(IntPtr ptr, uint length)
        {
            if (ptr == IntPtr.Zero)
                return null;

            int len = checked((int)length);
            byte[] result = new byte[len];
            if (length > 0)
                Marshal.Copy(ptr, result, 0, len);

            return result;
        }

        /// <summary>
        /// Two upper-case hex digits per byte, zero-padded: 0x0A gives "0A" and 0xFF gives "FF".
        /// Null input gives null and an empty array gives "".
        /// </summary>
        private string BytesToString(byte[] bytes)
        {
            if (bytes == null)
                return null;

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                String ch = bytes[i].ToString("X");

                if (ch.Length < 2)
                    builder.Append("0");

                builder.Append(ch);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Managed copy of one signature's fields; each byte array is null when the library
        /// supplied no pointer for it.
        /// </summary>
        private class SignatureData
        {            
            public string UserSID { get; set; }
            public DateTime SignDate { get; set; }
            public byte[] KeyID { get; set; }
            public int SignLength { get; set; }
            public byte[] AddInfo { get; set; }
            public byte[] CertificateNumber { get; set; }
            public byte[] Certificate { get; set; }
            public byte[] Issuer { get; set; }
            public byte[] Subject { get; set; }
        }

        /// <summary>
        /// FILETIME halves are signed ints, so the low half is masked to stop sign extension: high
        /// 1 and low -1 give (1 &lt;&lt; 32) + 0xFFFFFFFF = 0x1FFFFFFFF. The result has
        /// DateTimeKind.Utc; a negative combined value makes FromFileTimeUtc throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private DateTime GetSignTimestamp(System.Runtime.InteropServices.ComTypes.FILETIME ftSignTime)
        {
            long high = ftSignTime.dwHighDateTime;
            long low = ftSignTime.dwLowDateTime;
            long timestamp = (high << 32) + (low & 0xFFFFFFFFL);

            DateTime signDateUtc = DateTime.FromFileTimeUtc(timestamp);

            return signDateUtc;
        }
    #endregion
    }
}
