/*
 * Groups eight string constants for report control names; each value is the constant name in upper
 * case, for example EditDate is "EDITDATE".
 */
namespace TalbeVia.CommonConstants
{
    public static class ReportControlNameConstants
    {
       public const string Edit = "EDIT";
       public const string EditDate = "EDITDATE";
       public const string ComboBox = "COMBOBOX";
       public const string EditNumber = "EDITNUMBER";
       public const string CheckBox = "CHECKBOX";
       public const string ComboTree = "COMBOTREE";
       public const string EditButton = "EDITBUTTON";
       public const string RadioGroup = "RADIOGROUP";

    }
}
