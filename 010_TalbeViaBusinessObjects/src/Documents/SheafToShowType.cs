/*
 * Names the tree-row kinds after ViewSheafTypes values, copied at compile time, so an integer from
 * ViewSheafTypes casts straight to the matching member here. If a ViewSheafTypes number changes,
 * this enum follows it after a rebuild.
 */
namespace TalbeVia.BusinessObjects.Documents
{
    using Instructions;

    /// <summary>
    /// Вид строки дерева поручений для картинки и подсказки: значение столбца SheafTypeID, которое
    /// пишет построитель дерева (TreeListDataSourceCreatorBase.ViewSheafTypes); 0 - вид не задан.
    /// </summary>
    public enum SheafToShowType
    {
        /// <summary>
        /// Zero is the only value not taken from ViewSheafTypes, and a row without a kind casts to
        /// it.
        /// </summary>
        None = 0,
        Brunch = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.GroupFan,
        Sequence = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.GroupChain,
        Single = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.GroupSingle,
        Main = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.InstrToResp,
        Assistant = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.InstrToCoExec,
        Project = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.Project,
        Report = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.Report,
        Notification = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.Notice,
        /// <summary>
        /// Redirected kinds are members of their own, so code that maps a kind to a picture or hint
        /// must handle each of the four apart from its plain counterpart.
        /// </summary>
        MainRedirected = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.InstrToRespRedirected,
        AssistantRedirected = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.InstrToCoExecRedirected,
        ReportRedirected = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.ReportRedirected,
        NotificationRedirected = (int)TreeListDataSourceCreatorBase.ViewSheafTypes.NoticeRedirected
    }
}
