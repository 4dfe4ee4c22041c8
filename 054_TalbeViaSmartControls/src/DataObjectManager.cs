/*
 * Turns URL entities or business objects into a clipboard data object that holds the business
 * objects as a serializable array plus, when fragments can be made, text and HTML. The
 * business-object overload resolves each item to a URL entity and hands the array to the
 * URL-entity overload.
 */
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Url;

namespace TalbeVia.SmartControls
{
    public static class DataObjectManager
    {
        public static IDataObject CreateDataObject(params IUrlEntity[] urlEntities)
        {
            // A null array gives null rather than an empty data object.
            if (urlEntities == null)
            {
                return null;
            }
            
            var builder = DataObjectBuilder.Create();
            // Null entries are dropped here, so the serialized array can be shorter than the
            // input.
            builder.SetSerializable(urlEntities.Where(ue => ue != null).Select(ue => ue.GetBusinessObject()).ToArray());

            string text, html, encoded;
            // The encoded fragment is discarded; text and HTML are added only when this returns
            // true.
            if (UrlEntityClipboardService.TryCreateClipboardFragments(urlEntities, out text, out html, out encoded))
            {
                builder.SetText(text);
                builder.SetHtml(html);
            }

            return builder.Build();
        }

        public static IDataObject CreateDataObject(params IBusinessObject[] businessObjects)
        {
            if (businessObjects == null)
            {
                return null;
            }

            IUrlEntity[] urlEntities = new IUrlEntity[businessObjects.Length];
            for (var index = 0; index < businessObjects.Length; ++index)
            {
                var businessObject = businessObjects[index];
                UrlEntity urlEntity = null;
                if (businessObject != null)
                {
                    // An edited file becomes its FILE reference first, and that result is checked
                    // next, so a reference that is itself a shortcut is resolved again through
                    // DocID.
                    if (businessObject.ObjectType == "CURRENTLYEDITEDFILE")
                    {
                        businessObject = businessObject.GetReference("FILE");
                    }
                    if (businessObject.ObjectType == "DOCUMENTSHORTCUT")
                    {
                        businessObject = businessObject.GetReference("DocID");
                    }
                    UrlEntity.TryGet(businessObject, out urlEntity);
                }
                // Each slot keeps its input index; items that are null or fail TryGet stay null.
                urlEntities[index] = urlEntity;
            }

            return CreateDataObject(urlEntities);
        }
    }
}
