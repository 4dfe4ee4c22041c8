using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using log4net;
using TalbeVia.CommonTypes.Utils;
using System;
using System.IO;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using System.Reflection;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.CustomFilter
{
	public static class CustomFilterManager
	{
		static private ILog log { set; get; }

		static CustomFilterManager()
		{
			log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}

		#region  member variables

		public static readonly XmlSerializer Serializer = new XmlSerializer(typeof(CustomFilterScheme));

		#endregion  member variables 

		public static CustomFilterScheme GetFilterScheme(string filterXml)
		{
			if (string.IsNullOrEmpty(filterXml))
				return null;
			using (StringReader textReader = new StringReader(filterXml))
			using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				return CommonUtils.Cast<CustomFilterScheme>(Serializer.Deserialize(xmlReader));
		
		}

		public static string GetFilterXml(CustomFilterScheme scheme)
		{
			if (scheme == null)
				return null;
			using (StringWriter textWriter = new StringWriter())
			{
				Serializer.Serialize(textWriter, scheme);
				return textWriter.ToString();
			}
		}

		#region  member functions

		/// <summary>
		/// Метод зажигает фильтр по собственным атрибутам сущностей. Для поиска по атрибутам 
		/// связанных сущностей следует использовать обыкновенный фильтр TalbeVia.
		/// </summary>
		public static IQueryBuilder StringToFilter(IObjectList list, string filterXml)
		{
			if (string.IsNullOrEmpty(filterXml))
				return null;
			CustomFilterScheme filter = GetFilterScheme(filterXml);
			if (filter.Items == null)
				return null;

			list.EnsureMode(GroupAttributes.UserAttributesOnly);
			IQueryBuilder result = list.Where();
			foreach (Condition condition in filter.Items)
			{
				if (!string.IsNullOrEmpty(condition.ListName) && list.ItemEntity.Name != condition.ListName)
				{
					log.DebugFormat("StringToFilter() Был передан фильтр для типа '{0}', не совпадающего с типом '{1}' сущности фильтруемого списка.\r\t{2}",
						condition.ListName, list.ItemEntity.Name, filterXml);
					continue;
				}
				switch (condition.Operation)
				{
					case Operations.Equal: result = result.Eq(condition.AttributeName, condition.Value);
						break;
					case Operations.NotEqual: result = result.Not().Eq(condition.AttributeName, condition.Value);
						break;
					case Operations.Less: result = result.Op(condition.AttributeName, "<", condition.Value);
						break;
					case Operations.NotLess: result = result.Op(condition.AttributeName, ">=", condition.Value);
						break;
					case Operations.Great: result = result.Op(condition.AttributeName, ">", condition.Value);
						break;
					case Operations.NotGreat: result = result.Op(condition.AttributeName, "<=", condition.Value);
						break;
					case Operations.IsNull: result = result.Op(new AttributeConstraint(ConstraintOperations.IsNull, condition.AttributeName, null));
						break;
					case Operations.NotIsNull: result = result.Op(new AttributeConstraint(ConstraintOperations.IsNotNull, condition.AttributeName, null));
						break;
				}
				switch (condition.Group)
				{
					case Groups.AND: result = result.And();
						break;
					case Groups.OR: result = result.Or();
						break;
				}
			}
			return result;
		}

		#endregion 
	}

	#region class CustomFilterScheme

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlRootAttribute("filter", Namespace = "http://schemas.docflow.example/ContentServer/Client/Filter/CustomFilterScheme.xsd/2013-02", IsNullable = false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.docflow.example/ContentServer/Client/Filter/CustomFilterScheme.xsd/2013-02")]
	public class CustomFilterScheme
	{
		private Condition[] itemsField;

		[System.Xml.Serialization.XmlElementAttribute("condition")]
		public Condition[] Items
		{
			get { return this.itemsField; }
			set { this.itemsField = value; }
		}
	}

	#endregion
}
