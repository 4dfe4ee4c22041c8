/* Stand-in for the native LDImport library with which 069_GarroTor (Transmitter) sends documents to the document server. */

/*
 * No document server is reachable through this stand-in: the library opens no connection
 * (TLIInit reports a nonzero result), sends nothing (TLIExportDocument reports no success code,
 * which would be 10000 or more) and has no journal. The mode set by TLSetMode is kept.
 * VARIANT arguments are left as the caller passed them; out VARIANTs are set empty.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* An OLE VARIANT: type tag, three reserved words and 16 bytes of value (24 bytes on 64-bit). */
typedef struct {
	uint16_t vt;
	uint16_t reserved[3];
	void *value[2];
} VARIANT;

static int mode;

int TLIInit(int *result, VARIANT *paramsString, const char *fullFilePath)
{
	memset(paramsString, 0, sizeof *paramsString);
	*result = 1;
	return *result;
}

int64_t TLIDone(void) { return 0; }

/* There is no connection whose import parameters could be shown. */
int64_t TLIOpenImportParamDlg(const char *comments) { return 0; }

int64_t TLIExportDocument(const char *comments, int64_t *documentId, int64_t *params, int64_t *journalId, int64_t *pageCount, int64_t *result)
{
	*documentId = *params = *journalId = *pageCount = 0;
	*result = 0;
	return 0;
}

int64_t TLIGetComments(int64_t folderId, int64_t journalId, VARIANT res) { return 0; }

int TLSetMode(int dossierMode)
{
	mode = dossierMode;
	return 0;
}

int TLGetTalbeviaParametrs(int *defJournalId, int *maxFileSize, VARIANT *defJournalName) { return 1; }

/* The caller frees the returned text, so it is allocated. */
char *TLIGetJournalName(void)
{
	return calloc(1, 1);
}
