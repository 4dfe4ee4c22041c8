/*
 * Exposes each native security-library entry point as a typed delegate, so callers invoke native
 * functions through properties instead of direct imports. Disposal releases whatever the
 * implementation holds for these pointers.
 */
using System;
using TalbeVia.Security.Client.Api;

namespace TalbeVia.Security.Client.Interfaces
{
	interface ISecurityApi : IDisposable
	{
		CloseDelegate Close { get; }
		ResetPasswordCacheDelegate ResetPasswordCache { get; }
		OpenEncoderDelegate OpenEncoder { get; }
		CloseEncoderDelegate CloseEncoder { get; }
		ConfigExWDelegate ConfigExW { get; }
		InitializeWDelegate InitializeW { get; }
		GetOptionWDelegate GetOptionW { get; }
		SetOptionWDelegate SetOptionW { get; }
		GetContainerInfoWDelegate GetContainerInfoW { get; }
		GetSignInfoWDelegate GetSignInfoW { get; }
		ParseSignatureWDelegate ParseSignatureW { get; }
		EncodeFileWDelegate EncodeFileW { get; }
		DecodeFileWDelegate DecodeFileW { get; }
		CheckRecipientsWDelegate CheckRecipientsW { get; }
		RetrieveSessionKeysWDelegate RetrieveSessionKeysW { get; }
		GetLastErrorDescriptionWDelegate GetLastErrorDescriptionW { get; }
		FreeMemoryDelegate FreeMemory { get; }
		Timestamp2Delegate Timestamp2 { get; }
		SignObjectDelegate SignObject { get; }
		VerifyObjectSignDelegate VerifyObjectSign { get; }
	}

}
