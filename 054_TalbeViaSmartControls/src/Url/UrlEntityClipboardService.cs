/*
 * Copies one or more entity URLs to the clipboard in both plain-text and HTML formats and then
 * shows a confirmation. TryCreateClipboardFragments builds the fragments, skipping entities that
 * cannot give a URL. TryCopyUrlToClipboard writes them to the clipboard, or on failure may report
 * that the object was deleted. The IBusinessObject overload first converts each object with
 * UrlEntity.TryGet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Url
{
	public sealed class UrlEntityClipboardService : IUrlEntityClipboardService
	{
		public static bool TryCreateClipboardFragments(IEnumerable<IUrlEntity> urlEntities,
			out string txtClipboardFragment, out string htmlClipboardFragment, out string msgClipboardFragment)
		{
			txtClipboardFragment = string.Empty;
			htmlClipboardFragment = string.Empty;
			msgClipboardFragment = string.Empty;

			if (urlEntities == null)
			{
				return false;
			}

			var txtBuilder = new StringBuilder();
			var htmlBuilder = new StringBuilder();

			// Despite its name, this becomes true after the first entity is appended, and from
			// then on each entry is preceded by ", ".
			bool isFirst = false;
			foreach (IUrlEntity urlEntity in urlEntities)
			{
				if ((urlEntity == null) || (urlEntity.CanGetUrl() == false))
				{
					continue;
				}

				string url = urlEntity.GetUrl();
				string description = urlEntity.GetDescription();

				// The text output and the href always use the URL; the anchor text falls back to
				// the URL when the description is blank. Entities u1 with "D1" and u2 with "" give
				// text "u1, u2" and HTML <a href="u1">D1</a>, <a href="u2">u2</a>.
				string descriptionOrUrl = url;
				string anchorText = !string.IsNullOrWhiteSpace(description)
					? description : descriptionOrUrl;

				if (isFirst)
				{
					txtBuilder.Append(", ");
					htmlBuilder.Append(", ");
				}
				else
				{
					// Only the first usable entity supplies the confirmation message.
					msgClipboardFragment = urlEntity.GetClipboardMessage();
				}

				txtBuilder.Append(descriptionOrUrl);
				htmlBuilder.AppendFormat("<a href=\"{0}\">{1}</a>", descriptionOrUrl, anchorText);
				isFirst = true;
			}

			txtClipboardFragment = txtBuilder.ToString();
			htmlClipboardFragment = htmlBuilder.ToString();

			// True only when at least one URL was appended.
			return string.IsNullOrWhiteSpace(txtClipboardFragment) == false;
		}

		public bool TryCopyUrlToClipboard(IEnumerable<IUrlEntity> urlEntities, IUrlEntityClipboardWindowService windowService)
		{
			string txtClipboardFragment;
			string htmlClipboardFragment;
			string msgClipboardFragment;
			if (TryCreateClipboardFragments(urlEntities, out txtClipboardFragment,
				out htmlClipboardFragment, out msgClipboardFragment) == false)
			{
				if ((windowService != null) && (urlEntities != null))
				{
					// This looks at the first non-null entity, which may differ from the first
					// usable one, and shows the deleted-object error only when that entity is
					// deleted.
					IUrlEntity firstUrlEntity = urlEntities
						.FirstOrDefault(x => x != null);
					if (firstUrlEntity != null)
					{
						IBusinessObject businessObject = firstUrlEntity.GetBusinessObject();
						if (businessObject.State == ObjectState.Deleted)
						{
							windowService.ShowCopyingDeletedObjectUrlError();
						}
					}
				}

				return false;
			}

			IDataObject dataObject = DataObjectBuilder.Create()
				.SetText(txtClipboardFragment)
				.SetHtml(htmlClipboardFragment)
				.Build();
			// Replaces the whole clipboard content; the Windows Forms clipboard needs an STA
			// thread.
			Clipboard.SetDataObject(dataObject);

			if (windowService != null)
			{
				windowService.ShowInfo(msgClipboardFragment);
			}

			return true;
		}

		public bool TryCopyUrlToClipboard(IEnumerable<IBusinessObject> businessObjects, IWin32Window win32Window)
		{
			IUrlEntityClipboardWindowService windowService = GetDefaultWindowService(win32Window);
			// Select is lazy: TryGet runs during fragment building and runs again if the failure
			// branch enumerates the sequence.
			IEnumerable<UrlEntity> urlEntities =
				businessObjects.Select(bo =>
				{
					UrlEntity urlEntity;
					if (UrlEntity.TryGet(bo, out urlEntity) == false)
					{
						return null;
					}
					return urlEntity;
				});
			return TryCopyUrlToClipboard(urlEntities, windowService);
		}

		/// <summary>
		/// A null window gives a null service, so no messages are shown at all.
		/// </summary>
		private static IUrlEntityClipboardWindowService GetDefaultWindowService(IWin32Window win32Window)
		{
			if (win32Window == null)
			{
				return null;
			}

			return new UrlEntityClipboardWindowService(win32Window);
		}
	}
}
