/*
 * Holds request action names as string constants; many values are the member name in upper case,
 * but some differ. Each const value is copied into callers when they compile, so a change needs
 * them rebuilt.
 */
namespace TalbeVia.CommonTypes
{
  public static class RequestActions
  {
    public const string Create = "CREATE";
    public const string Delete = "DELETE";
    public const string Read = "READ";
    public const string Count = "COUNT";
    public const string Update = "UPDATE";
    public const string Lock = "LOCK";
    public const string Unlock = "UNLOCK";
    public const string Link = "LINK";
    public const string UnLink = "UNLINK";
    public const string Sign = "SIGN";
    public const string Copy = "COPY";
    public const string Cut = "CUT";
    public const string Reregistration = "REREGISTRATION";
    /// <summary>
    /// The value differs from the name: ARCHIVE here, paired with DEARCHIVE for RestoreFromArchive.
    /// </summary>
    public const string MoveToArchive = "ARCHIVE";
    public const string RestoreFromArchive = "DEARCHIVE";
    public const string DisplayAllDocumentInstructions = "DISPLAY_ALL_DOCUMENT_INSTRUCTIONS";
    public const string DisplayProjectDocumentInstructions = "DISPLAY_PROJECT_DOCUMENT_INSTRUCTIONS";
    /// <summary>
    /// These three use partner-vocabulary values that do not spell out their member names.
    /// </summary>
    public const string FixVocabularyObjects = "FIXPARTNERVOC";
    public const string CloseVocabularyObjects = "CLOSEPARTNER";
    public const string CreatePartnerVocabulary = "NEWPARTNERVOC";
    public const string Call = "CALL";
    public const string CallList = "CALLLIST";
    public const string NewVersion = "NEWVERSION";
  }
}
