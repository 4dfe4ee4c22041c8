/*
 * Holds document-operation states as pairs of an image resource name (Key) and display text
 * (Value), and maps a state's display text to its bitmap from the "FormsGroup" image resources.
 * Three of the texts come from the "BusinessObjectsGroup" string resources, so the resource
 * manager is called when the class's static fields initialize.
 */
using System.Collections.Generic;
using System.Drawing;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Состояния операций документа и их изображения.
    /// </summary>
    public static class DocOperationStates
    {
        public static KeyValuePair<string, string> OnExecute = new KeyValuePair<string, string>("DocOperationOnExecuting", "На выполнении");

        public static KeyValuePair<string, string> Sign = new KeyValuePair<string, string>("GoldenKey", TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocOperationStateSigned"));
        public static KeyValuePair<string, string> SignOld = new KeyValuePair<string, string>("GreyKey", "Подпись устарела");
        public static KeyValuePair<string, string> Mark = new KeyValuePair<string, string>("GreenTick", TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocOperationStateMarked")); 
        public static KeyValuePair<string, string> MarkOld = new KeyValuePair<string, string>("GreyTick", "Отметка устарела");
        public static KeyValuePair<string, string> Denied = new KeyValuePair<string, string>("DocOperationDenied", TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocOperationStateDenied"));

        /// <summary>
        /// Matching is an exact, case-sensitive comparison against fixed literal texts, and only
        /// the Key of each pair is used. Any other string, including null, falls to the default and
        /// yields null. No case refers to Denied, so its image is never returned from here.
        /// </summary>
        public static Image GetImageState(string nameState)
        {
            switch (nameState)
            {
                case "На исполнении":
                    return TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", OnExecute.Key);
                case "Подписано":
                    return TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", Sign.Key);
                case "Подпись устарела":
                    return TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", SignOld.Key);
                case "Поставлена отметка":
                    return TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", Mark.Key);
                case "Отметка устарела":
                    return TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", MarkOld.Key);
                default:
                    return null; 
            }
        }
    }
}
