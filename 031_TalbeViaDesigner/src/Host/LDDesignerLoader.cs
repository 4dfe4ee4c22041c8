/*
 * Moves a card between its stored XML and a designer host. BeginLoad reads the card (from a file
 * when built with a file name), creates the root component and, through recursive LoadObject
 * calls, its nested components, then ends the load and starts watching component changes to mark
 * the card unsaved. Flush walks the component tree with WriteObject, stores the resulting XML as
 * the card's XmlCode and refreshes CodeParts. Build, BuildAndSaveToServer, SaveToCard and
 * SaveToFile each reach Flush first, so they act on the current designer state. _host is set only
 * in BeginLoad, so Flush writes nothing before a load.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Designer.DataLayer;
using log4net;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Загрузчик карточки в дизайнер: XML-код карточки (DOCUMENT_ELEMENT/Object - корневой элемент с атрибутами
	/// карточки, вложенные Object - элементы формы, Property - их свойства, Event - обработчики, UserCode -
	/// пользовательский код) превращается в элементы дизайнера и обратно; сборка и сохранение карточки
	/// </summary>
	public class LDDesignerLoader : DesignerLoader
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string DocumentElementName = "DOCUMENT_ELEMENT";
		private const string ObjectElementName = "Object";
		private const string PropertyElementName = "Property";
		private const string EventElementName = "Event";
		private const string UserCodeElementName = "UserCode";
		private const string EntityNameAttrName = "EntityName";

		/// <summary>
		/// Карточка, открытая в дизайнере
		/// </summary>
		public CardEntry _cardEntry;

		/// <summary>
		/// Set only by the file constructor. When it is non-null, BeginLoad replaces _cardEntry
		/// with the card read from this file.
		/// </summary>
		private readonly string _fileName;
		private DesignerHost _host;
		/// <summary>
		/// Set by Invalidate on every component change, add or remove. Cleared at the end of
		/// BeginLoad, after a successful server save and after a successful file write.
		/// </summary>
		private bool _unsaved;

		public LDDesignerLoader(CardEntry cardEntry)
		{
			_cardEntry = cardEntry;
		}

		/// <param name="fileName">Файл карточки, сохраненный SaveToFile</param>
		public LDDesignerLoader(string fileName)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// Есть ли несохраненные изменения
		/// </summary>
		public bool IsUnsaved
		{
			get { return _unsaved; }
		}

		/// <summary>
		/// Settable view of the same flag that IsUnsaved reads.
		/// </summary>
		public bool HasChanges
		{
			get { return _unsaved; }
			set { _unsaved = value; }
		}

		/// <summary>
		/// XML-код карточки
		/// </summary>
		public string CardXmlCode
		{
			// Decodes the stored bytes on each read, so it shows the XML as of the last Flush, not
			// designer edits made since.
			get { return XMLCodeManager.Read(_cardEntry.XmlCode); }
		}

		/// <summary>
		/// Отмечает карточку измененной
		/// </summary>
		public void Invalidate()
		{
			_unsaved = true;
		}

		#region Load

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			// The designer host is kept for Flush, WriteObject and RefreshCodeParts.
			_host = (DesignerHost)host.GetService(typeof(DesignerHost));
			ArrayList errors = new ArrayList();
			string rootName = null;
			try
			{
				if (_fileName != null)
				{
					// A file name passed to the constructor takes precedence over any card.
					_cardEntry = ReadCardFile(_fileName);
				}
				string xml = XMLCodeManager.Read(_cardEntry.XmlCode);
				// Whitespace-only XML counts as a new card.
				if (xml.Trim().Length == 0)
				{
					// A new card starts with an empty form.
					rootName = host.CreateComponent(typeof(UserControl), "Card").Site.Name;
					CodeParts.UserCode = string.Empty;
				}
				else
				{
					XmlDocument document = new XmlDocument();
					document.LoadXml(xml);
					// Only the first Object child of the document element is the root. Its nested
					// Object elements become its child components.
					XmlElement root = (XmlElement)document.DocumentElement.SelectSingleNode(ObjectElementName);
					rootName = LoadObject(host, root, null).Site.Name;
					XmlNode userCode = document.DocumentElement.SelectSingleNode(UserCodeElementName);
					// A missing UserCode element leaves the user code empty.
					CodeParts.UserCode = userCode == null ? string.Empty : userCode.InnerText;
				}
			}
			catch (Exception ex)
			{
				// A failure in reading, parsing, resolving a type or converting a property is
				// recorded instead of thrown, and EndLoad below reports the load as failed with
				// these errors.
				log.Error("Ошибка загрузки карточки", ex);
				errors.Add(ex);
			}
			// EndLoad runs on both paths. After a failure, rootName may still be null.
			host.EndLoad(rootName, errors.Count == 0, errors);
			if (errors.Count == 0)
			{
				// Change subscriptions are added only after a successful load, so creating
				// components during the load never calls Invalidate.
				RefreshCodeParts(CardXmlCode);
				IComponentChangeService changes = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
				changes.ComponentChanged += (sender, e) => Invalidate();
				changes.ComponentAdded += (sender, e) => Invalidate();
				changes.ComponentRemoved += (sender, e) => Invalidate();
			}
			// Reset whatever the outcome, so a freshly loaded card starts as saved.
			_unsaved = false;
		}

		/// <summary>
		/// Creates a component from the type and name attributes, then applies the child elements
		/// in document order. Type lookup passes throwOnError true, so an unknown type aborts the
		/// whole load.
		/// </summary>
		private IComponent LoadObject(IDesignerLoaderHost host, XmlElement element, IComponent parent)
		{
			ITypeResolutionService types = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
			Type type = types.GetType(element.GetAttribute("type"), true);
			IComponent component = host.CreateComponent(type, element.GetAttribute("name"));
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
			IEventBindingService eventBinding = (IEventBindingService)host.GetService(typeof(IEventBindingService));
			EventDescriptorCollection events = TypeDescriptor.GetEvents(component);
			foreach (XmlElement child in element.ChildNodes)
			{
				switch (child.Name)
				{
					case PropertyElementName:
						// The text is converted with the invariant culture, matching
						// ConvertToInvariantString in WriteObject, so numbers and sizes read back
						// the same whatever the UI culture.
						PropertyDescriptor property = properties[child.GetAttribute("name")];
						property.SetValue(component, property.Converter.ConvertFromInvariantString(child.InnerText));
						break;
					case EventElementName:
						// The handler method name is bound through the event property first, and
						// only then is the handler's body stored on that same descriptor.
						PropertyDescriptor eventProperty = eventBinding.GetEventProperty(events[child.GetAttribute("name")]);
						eventProperty.SetValue(component, child.GetAttribute("method"));
						((EventBindingService.IEventMethodCode)eventProperty).SetMethodCode(component, child.InnerText);
						break;
					case ObjectElementName:
						LoadObject(host, child, component);
						break;
				}
			}
			// A child is attached after its own children are loaded, and only when both it and its
			// parent are Controls. Other components stay only in the designer container.
			if (parent is Control && component is Control)
			{
				((Control)parent).Controls.Add((Control)component);
			}
			return component;
		}

		/// <summary>
		/// Карточка из файла: атрибуты карточки - на корневом Object, XML-код - весь файл
		/// </summary>
		private static CardEntry ReadCardFile(string fileName)
		{
			// The whole file becomes the card's XmlCode. The card attributes are read from the
			// root Object, and a missing or malformed one makes int.Parse, Guid or Version throw,
			// which BeginLoad reports as a load error.
			byte[] xmlCode = File.ReadAllBytes(fileName);
			XmlDocument document = new XmlDocument();
			document.LoadXml(XMLCodeManager.Read(xmlCode));
			XmlElement root = (XmlElement)document.DocumentElement.SelectSingleNode(ObjectElementName);
			CardEntry card = new CardEntry(int.Parse(root.GetAttribute(CardEntry.ObjTypeAttrName), CultureInfo.InvariantCulture));
			card.ID = new Guid(root.GetAttribute(CardEntry.IDColumnName));
			card.ViewType = CardLoader.TypeOfViewFromUseCase(root.GetAttribute(CardEntry.UseCaseAttrName));
			// The card is active only when the attribute equals ActiveAttrValue exactly.
			card.IsActive = root.GetAttribute(CardEntry.IsActiveAttrName) == CardEntry.ActiveAttrValue;
			card.DisplayLabel = root.GetAttribute(CardEntry.DisplayLabelAttrName);
			card.AssemblyVersion = new Version(root.GetAttribute(CardEntry.AssemblyVersionAttrName));
			card.ClientVersion = new Version(root.GetAttribute(CardEntry.AssemblyClientVersionAttrName));
			card.EntityName = root.GetAttribute(EntityNameAttrName);
			card.XmlCode = xmlCode;
			return card;
		}

		#endregion

		#region Save

		/// <summary>
		/// Переносит состояние дизайнера в XML-код карточки и в части кода
		/// </summary>
		public override void Flush()
		{
			// Before a successful load or after Dispose there is nothing to write, and the card's
			// XmlCode is left unchanged.
			if (_host == null || _host.RootComponent == null)
			{
				return;
			}
			StringBuilder xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
			{
				writer.WriteStartElement(DocumentElementName);
				WriteObject(writer, _host.RootComponent, true);
				// UserCode is written as a sibling after the root Object, where BeginLoad looks
				// for it.
				writer.WriteElementString(UserCodeElementName, CodeParts.UserCode);
				writer.WriteEndElement();
			}
			// Stored as UTF-8 without a byte order mark, which XMLCodeManager.Read decodes through
			// its UTF-8 default.
			_cardEntry.XmlCode = Encoding.UTF8.GetBytes(xml.ToString());
			RefreshCodeParts(xml.ToString());
		}

		private void WriteObject(XmlWriter writer, IComponent component, bool isRoot)
		{
			writer.WriteStartElement(ObjectElementName);
			writer.WriteAttributeString("type", component.GetType().FullName);
			writer.WriteAttributeString("name", component.Site.Name);
			if (isRoot)
			{
				// Card attributes go only on the root element, which is where ReadCardFile reads
				// them back.
				writer.WriteAttributeString(CardEntry.IDColumnName, _cardEntry.ID.ToString());
				writer.WriteAttributeString(CardEntry.ObjTypeAttrName, _cardEntry.ObjectTypeID.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString(EntityNameAttrName, _cardEntry.EntityName);
				writer.WriteAttributeString(CardEntry.UseCaseAttrName, CardLoader.UseCaseFromTypeOfView(_cardEntry.ViewType));
				writer.WriteAttributeString(CardEntry.IsActiveAttrName, _cardEntry.IsActive ? CardEntry.ActiveAttrValue : CardEntry.NotActiveAttrValue);
				writer.WriteAttributeString(CardEntry.DisplayLabelAttrName, _cardEntry.DisplayLabel);
				writer.WriteAttributeString(CardEntry.AssemblyVersionAttrName, _cardEntry.AssemblyVersion.ToString());
				writer.WriteAttributeString(CardEntry.AssemblyClientVersionAttrName, _cardEntry.ClientVersion.ToString());
			}
			// Only visible, writable, non-default properties whose converter works both to and
			// from string are written, so LoadObject can convert every written value back.
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(component, new Attribute[] { DesignerSerializationVisibilityAttribute.Visible }))
			{
				if (!property.IsReadOnly && property.ShouldSerializeValue(component)
					&& property.Converter.CanConvertTo(typeof(string)) && property.Converter.CanConvertFrom(typeof(string)))
				{
					writer.WriteStartElement(PropertyElementName);
					writer.WriteAttributeString("name", property.Name);
					writer.WriteString(property.Converter.ConvertToInvariantString(property.GetValue(component)));
					writer.WriteEndElement();
				}
			}
			IEventBindingService eventBinding = (IEventBindingService)_host.GetService(typeof(IEventBindingService));
			foreach (PropertyDescriptor eventProperty in eventBinding.GetEventProperties(TypeDescriptor.GetEvents(component)))
			{
				// Events with no bound method are skipped, and a null handler body is written as
				// empty text.
				string method = (string)eventProperty.GetValue(component);
				if (method != null)
				{
					writer.WriteStartElement(EventElementName);
					writer.WriteAttributeString("name", eventProperty.Name);
					writer.WriteAttributeString("method", method);
					writer.WriteString(((EventBindingService.IEventMethodCode)eventProperty).GetMethodCode(component) ?? string.Empty);
					writer.WriteEndElement();
				}
			}
			if (component is Control)
			{
				foreach (Control child in ((Control)component).Controls)
				{
					// Only controls sited in this designer's container are written. Other child
					// controls are left out, so loading does not create them as separate
					// components.
					if (child.Site != null && child.Site.Container == _host.Container)
					{
						WriteObject(writer, child, false);
					}
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Обновляет части кода: XML и сгенерированный C#
		/// </summary>
		public void RefreshCodeParts(string xmlCode)
		{
			// The XML part is taken as given, while the C# part is regenerated from the card and
			// the host.
			CodeParts.XML = xmlCode;
			CodeParts.CS = new CodeManager(_cardEntry, _host).GetHostCode();
		}

		/// <summary>
		/// Собирает сборку карточки в файл
		/// </summary>
		public bool Build(string filePath, out string errors)
		{
			// Flushes first so that the compiled code matches the current designer state.
			Flush();
			CodeManager codeManager = new CodeManager(_cardEntry, _host);
			// The host code is combined with the user code. A null result means the build failed
			// and errors holds the compiler messages.
			byte[] assembly = codeManager.Compile(filePath, codeManager.Combine(codeManager.GetHostCode(), CodeParts.UserCode), out errors);
			if (assembly == null)
			{
				return false;
			}
			// AssemblyCode changes only after a successful build.
			_cardEntry.AssemblyCode = assembly;
			return true;
		}

		/// <summary>
		/// Собирает сборку карточки во временный файл
		/// </summary>
		public bool Build(out string errors)
		{
			// The assembly goes to a temporary file with a "dll" extension.
			return Build(FileUtils.GetTempFileName("dll"), out errors);
		}

		/// <summary>
		/// Собирает карточку и, если нужно, сохраняет ее на сервере
		/// </summary>
		public bool BuildAndSaveToServer(bool needSaveToServer, out string errors)
		{
			if (!Build(out errors))
			{
				return false;
			}
			if (needSaveToServer)
			{
				// Stamps the running application's version on the card before sending it.
				_cardEntry.ClientVersion = new Version(Application.ProductVersion);
				if (!CardLoader.Update(_cardEntry))
				{
					errors = "Не удалось сохранить карточку '" + _cardEntry.DisplayLabel + "' на сервере";
					return false;
				}
				// A build alone leaves the unsaved flag as it is. Only a successful server update
				// clears it.
				_unsaved = false;
			}
			return true;
		}

		/// <summary>
		/// Переносит код открытой карточки в другую карточку (другой тип или вид) и сохраняет ее на сервере
		/// </summary>
		public bool SaveToCard(CardEntry card, bool needSaveToServer)
		{
			Flush();
			// Only the XML code is copied to the target card. Its own ID, type and other
			// attributes stay, and this loader's unsaved flag is not touched.
			card.XmlCode = _cardEntry.XmlCode;
			// Returns true without contacting the server when needSaveToServer is false.
			return !needSaveToServer || CardLoader.Update(card);
		}

		/// <summary>
		/// Сохраняет карточку в файл; с askFileName имя файла спрашивается у пользователя
		/// </summary>
		public void SaveToFile(bool askFileName, string fileName, out string error)
		{
			// A null error means either the file was written or the user cancelled the dialog.
			error = null;
			Flush();
			if (askFileName)
			{
				using (SaveFileDialog dialog = new SaveFileDialog { FileName = fileName, DefaultExt = "xml", Filter = "XML|*.xml" })
				{
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						// On cancel nothing is written and the unsaved flag stays as it was.
						return;
					}
					fileName = dialog.FileName;
				}
			}
			try
			{
				// Writes the bytes produced by Flush. This file can be reopened through the
				// file-name constructor.
				File.WriteAllBytes(fileName, _cardEntry.XmlCode);
				_unsaved = false;
			}
			catch (Exception ex)
			{
				log.Error("Ошибка сохранения карточки в файл", ex);
				error = ex.Message;
			}
		}

		#endregion

		public override void Dispose()
		{
			// Only the host reference is dropped, which makes any later Flush return early.
			_host = null;
		}
	}
}
