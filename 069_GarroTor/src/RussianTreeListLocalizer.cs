/*
 * Supplies Russian texts for the DevExpress TreeList column header menu by overriding the
 * localizer lookup, and reports Russian as its language, so the menu items it handles show these
 * strings.
 */
namespace GarroTor
{
    using DevExpress.XtraTreeList.Localization;

    public class RussianTreeListLocalizer : TreeListLocalizer
    {
        public override string GetLocalizedString(TreeListStringId id)
        {
            string treeListStringId;
            switch (id)
            {
                case TreeListStringId.MenuColumnSortAscending:
                    return "Сортировка по возрастанию";

                case TreeListStringId.MenuColumnSortDescending:
                    return "Сортировка по убыванию";

                case TreeListStringId.MenuColumnColumnCustomization:
                    return "Поля";

                case TreeListStringId.MenuColumnBestFit:
                    return "Авторазмещение";

                case TreeListStringId.MenuColumnBestFitAllColumns:
                    return "Авторазмещение по всем полям";

                // Matched by its raw numeric value, since this case has no named enum member here.
                case (TreeListStringId)24:
                    return "Нет доступных полей";

                case TreeListStringId.MenuColumnFilterEditor:
                    return "Поля";

                // Any id not listed above yields an empty string rather than the base localizer's
                // text.
                default:
                    treeListStringId = string.Empty;
                    break;
            }
            return treeListStringId;
        }

        public override string Language
        {
            get
            {
                // Language name this localizer reports to DevExpress.
                return "Russian";
            }
        }
    }
}
