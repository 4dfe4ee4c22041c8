/* Stand-in for the native SecurityServices library (SSEx_* entry points) that 040_TalbeViaSecurityClient loads. */

/*
 * There is no crypto provider and no key container behind this stand-in: the library itself
 * initialises, but no user context can be opened (SS_RES_CONTAINER_NOT_FOUND), so no handle is
 * ever handed out and every call on a handle answers SS_RES_INVALID_HANDLE. The description of
 * the last error can be read back as the client expects. All entry points are cdecl and return
 * a SecurityResult code.
 */
#include <stdint.h>
#include <string.h>

enum {
	SS_RES_OK = 0,
	SS_RES_NOT_INITIALIZED = 1,
	SS_RES_CONFIG_NOT_FOUND = 2,
	SS_RES_CONTAINER_NOT_FOUND = 7,
	SS_RES_BUFFER_TOO_SMALL = 11,
	SS_RES_INVALID_HANDLE = 52
};

static int last_error = SS_RES_OK;

static int fail(int code)
{
	last_error = code;
	return code;
}

static const char *describe(int code)
{
	switch (code) {
	case SS_RES_OK: return "No error.";
	case SS_RES_CONFIG_NOT_FOUND: return "Security services are not configured on this computer.";
	case SS_RES_CONTAINER_NOT_FOUND: return "No key container is available on this computer.";
	case SS_RES_INVALID_HANDLE: return "No security context is open.";
	default: return "Security services are not available on this computer.";
	}
}

int SSEx_InitLibrary(void) { return SS_RES_OK; }
int SSEx_FreeLibrary(void) { return SS_RES_OK; }

int SSEx_InitializeW(void *initInfo, void **handle)
{
	*handle = 0;
	return fail(SS_RES_CONTAINER_NOT_FOUND);
}

int SSEx_ConfigExW(void *userInfo) { return fail(SS_RES_CONFIG_NOT_FOUND); }
int SSEx_ParseSignatureW(void *signature) { return fail(SS_RES_NOT_INITIALIZED); }

/* Nothing is ever allocated for the caller, so there is nothing to free. */
int SSEx_FreeMemory(void *memory) { return SS_RES_OK; }

/* The text is UTF-16; size is in characters and includes the terminating zero. */
int SSEx_GetLastErrorDescriptionW(void *handle, uint16_t *buffer, int *size)
{
	const char *text = describe(last_error);
	int length = (int)strlen(text) + 1;
	if (*size < length) {
		*size = length;
		return SS_RES_BUFFER_TOO_SMALL;
	}
	for (int i = 0; i < length; i++)
		buffer[i] = (unsigned char)text[i];
	*size = length;
	return SS_RES_OK;
}

int SSEx_OpenEncoder(void *handle, const uint8_t *markant, int markantSize, void **encoder)
{
	*encoder = 0;
	return fail(SS_RES_INVALID_HANDLE);
}

int SSEx_Close(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_ResetPasswordCache(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_CloseEncoder(void *encoder) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_GetOptionW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_SetOptionW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_GetContainerInfoW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_GetSignInfoW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_EncodeFileW(void *encoder) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_DecodeFileW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_CheckRecipientsW(void *encoder) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_RetrieveSessionKeysW(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_Timestamp2(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_SignObject(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
int SSEx_VerifyObjectSign(void *handle) { return fail(SS_RES_INVALID_HANDLE); }
