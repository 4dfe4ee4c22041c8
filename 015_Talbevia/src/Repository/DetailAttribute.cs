/*
 * Describes a column of a many-to-many child list that shows an attribute of the linked entity
 * instead of holding its own data. The constructor stores only the source attribute's name, and
 * UpdateData later resolves the linked entity and that attribute from the repository. Until
 * UpdateData has run, sourceAttribute is null, so the members that read through it would fail;
 * Length returns 0 instead. Locally configured width and format take part in the result, while
 * key, calculation and dependency members report fixed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
	public sealed class DetailAttribute : DataMember, IDetailAttribute
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The child relation this column belongs to; its LinkEntityName is the entity searched in
		/// UpdateData.
		/// </summary>
		private IMany2ManyChild sourceChild;
		private IAttribute sourceAttribute;
		/// <summary>
		/// Name looked up on the linked entity in UpdateData; sourceAttribute stays null until
		/// then.
		/// </summary>
		private string sourceAttributeName;
		private string formatString = "";
		/// <summary>
		/// Set from the constructor's role strings, but UpdateData replaces it with an "Unused"
		/// role.
		/// </summary>
		private AttributeRole _role;
		private int defaultWidth;
		/// <summary>
		/// Kept as text and parsed on each read of VisibleIndex.
		/// </summary>
		private string visibleIndex = "";
		private string _autoSearchIndex;
		private bool _isLinkKey;

		public DetailAttribute(Many2ManyChild child, string name, string group, string sourceAttributeName, string caption,
			string formatString, int defaultWidth, string attrcreateRole, string attrupdateRole, string visibleIndex, bool linkKey, string autoSearchIndex)
			: base(child.Owner, name)
		{
			log.Debug(@"Конструктор, name='" + name + @"'");

			sourceChild = child;
			this.sourceAttributeName = sourceAttributeName;
		    this.formatString = formatString;
			this.defaultWidth = defaultWidth;
			_role = new AttributeRole(attrcreateRole, attrupdateRole);
			this.visibleIndex = visibleIndex;
            _isLinkKey = linkKey;
			_autoSearchIndex = autoSearchIndex;

			log.Debug(@"Конструктор, выход");
		}

		public IMany2ManyChild SourceChild { get { return sourceChild; } }

		public IAttribute SourceAttribute { get { return sourceAttribute; } }

		/// <summary>
		/// True when the source attribute is a database primary key, or a model primary key whose
		/// child entity has CanUseDBID set.
		/// </summary>
		public bool IsSourceAttributeModelOrDataBasePK
		{
			get
			{
				return
					(SourceAttribute.ModelPrimaryKey && SourceChild.Entity.CanUseDBID) ||
					SourceAttribute.DatabasePrimaryKey;
			}
		}

		public bool IsLinkKey { get { return _isLinkKey; } }

		public void SetLength(int value)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Parses the stored text on every read; null, empty or non-numeric text gives -1, so "3"
		/// yields 3 and "" yields -1.
		/// </summary>
		public int AutoSearchIndex
		{
			get
			{
				int res;

				if (!int.TryParse(_autoSearchIndex, out res))
				{
					res = -1;
				}

				return res;
			}
		}

		/// <summary>
		/// Same parsing rule as AutoSearchIndex: an unparsable value gives -1.
		/// </summary>
		public int VisibleIndex
		{
			get
			{
				int res;

				if (int.TryParse(visibleIndex, out res))
				{
					return res;
				}
				else
				{
					return -1;
				}
			}
		}

		public EnumValue AddEnumValue(string number, string stringValue, string resName)
		{
			throw new NotImplementedException("У прилинкованных атрибутов эта функция не имеет смысла");
		}

		/// <summary>
		/// The only source-backed member that checks for null, so it returns 0 before UpdateData
		/// has resolved the source.
		/// </summary>
		public int Length { get { return sourceAttribute != null ? sourceAttribute.Length : 0; } }

		public IDictionary<int, EnumValue> EnumValues { get { return sourceAttribute.EnumValues; } }

		public AttributeRole RoleForAttribute
		{
			get { return _role; }
			set { _role = value; }
		}

		public string Column { get { return sourceAttribute.Column; } }

		public DataTypes Type { get { return sourceAttribute.Type; } }

		public bool ModelPrimaryKey { get { return false; } }

		public bool DatabasePrimaryKey { get { return false; } }

		public bool Calculated { get { return false; } }

		public string CalculatedExpression { get { return string.Empty; } }

		public ICollection DependOnAttributes { get { return null; } }

		/// <summary>
		/// A configured width of 0 means "not set", so for example 0 falls back to the source
		/// attribute's width while 120 is returned as is.
		/// </summary>
		public int DefaultWidth
		{
			get
			{
				return defaultWidth != 0 ? defaultWidth : sourceAttribute.DefaultWidth;
			}
		}

		public string FormatString
		{
			get
			{
				// Combines the locally configured format with the source attribute's format
				// through InternalStringUtils.GetValue.
				return InternalStringUtils.GetValue(formatString, sourceAttribute.FormatString);																	
			}			
		}

		internal override void UpdateData(IRepository repository, bool forServer)
		{
			log.Debug(@"Метод UpdateData, вход");

			// Base data is updated first, before the linked entity is looked up.
			base.UpdateData(repository, forServer);

			// The linked entity is found by the child's LinkEntityName, not by this column's
			// owner.
			IEntity linkedEntity = repository.GetEntity((sourceChild as Many2ManyChild).LinkEntityName);

			if (linkedEntity == null)
			{
				throw new RepositoryException("Не удалось найти сущность '" + (sourceChild as Many2ManyChild).LinkEntityName + "' для дочернего отношения '" + Name + "' сущности '" + Owner + @"'", log);
			}

			// A missing attribute raises RepositoryException below, so a successful return always
			// leaves sourceAttribute set.
			sourceAttribute = linkedEntity.GetAttribute(sourceAttributeName);

			if (sourceAttribute == null)
			{
				throw new RepositoryException("Не удалось найти атрибут '" + sourceAttributeName + "' в сущности '" + linkedEntity + "' для прилинкованного атрибута '" + Name + "' списка '" + sourceChild + "' сущности '" + Owner + "'", log);
			}

			// Overwrites whatever roles were passed to the constructor.
			_role = new AttributeRole("Unused", "Unused");

			log.Debug(@"Метод UpdateData, выход");
		}

		public void UpdateLength(string name)
		{
			if (sourceAttribute != null)
			{
				// Passes the source attribute's own length back to it.
				AttributeBuilder.SetLength(sourceAttribute, sourceAttribute.Length);
			}
		}

		public void FindVisibleIndexes(string name)
		{
		}

		public int KeyNumber
		{
			get { return 0; }
		}

		public string ParentFieldName
		{
			get { return string.Empty; }
		}

		public bool TryParseEnumValue(string text, out int key)
		{
			return sourceAttribute.TryParseEnumValue(text, out key);
		}
	}
}
