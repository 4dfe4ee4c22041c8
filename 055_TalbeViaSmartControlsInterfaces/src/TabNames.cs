/*
 * String constants naming tab pages: general card tabs first, then card tabs for files, sheafs,
 * instructions, agreement lists and tasks. Every value starts with tabPage.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public static class TabNames
    {
        public const string EDS = "tabPageEDS";
        public const string Rights = "tabPageRights";
        public const string History = "tabPageHistory";
        /// <summary>
        /// The value is singular, tabPageVersion, although the member name is plural.
        /// </summary>
        public const string Versions = "tabPageVersion";
        public const string General = "tabPageGeneral";

        public const string CardPageFiles = "tabPageFiles";
        public const string CardPageSheafs = "tabPageSheafs";
        public const string CardPageInstructions = "tabPageInstructions";
        public const string CardPageAgreementLists = "tabPageAgreementLists";
        public const string AccessLevel = "tabPageAccessLevel";
        public const string Copies = "tabPageCopies";
        public const string CardPageTasks = "tabPageTasks";
        public const string CardPageTaskDocuments = "tabPageTaskDocuments";
        public const string CardPageTaskInstructions = "tabPageTaskInstructions";
    }
}
