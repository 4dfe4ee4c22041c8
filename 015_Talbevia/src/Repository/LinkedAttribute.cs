/*
 * Models an attribute whose value comes from another entity through a reference attribute. It is
 * built from the reference and the source attribute's name, and most data properties forward to
 * the source once it is resolved. UpdateData does that resolution during repository setup and sets
 * the roles. It then fills in the visible index and the length by searching the source's entity
 * and, failing that, that entity's parents. Until UpdateData has run the source attribute is null,
 * so only Length copes; properties that read the source directly need UpdateData to have run
 * first.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Repository.DataTypes;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository {

	/// <summary>
	/// Атрибут репозитория, прилинкованный к другому атрибуту (источнику данных) по ссылке
	/// </summary>
	public class LinkedAttribute : DataMember, ILinkedAttribute 
{
  private IReferenceAttribute sourceReference;
  private IAttribute sourceAttribute;
  /// <summary>
  /// Only this name is known at construction; UpdateData turns it into sourceAttribute.
  /// </summary>
  private string sourceAttributeName;

  /// <summary>
  /// переименована AttributeRole из-за конфликта с DataMember
  /// </summary>
  protected AttributeRole AttrRole;

  /// <summary>
  /// Zero means no width of its own, and DefaultWidth then falls back to the source attribute's
  /// width.
  /// </summary>
  private int defaultWidth;
  /// <summary>
  /// Kept as text and parsed on every read of AutoSearchIndex.
  /// </summary>
  private string _autoSearchIndex;
  private string formatString = "";
  protected string visibleIndex = "";

  private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
     .DeclaringType);

  /// <summary>
  /// The base member is owned by the reference's owner, so the linked attribute belongs to the same
  /// entity as the reference.
  /// </summary>
  public LinkedAttribute(ReferenceAttribute reference,
        string name,
        string group,
        string sourceAttributeName,
        string caption,
        string formatString,
        int defaultWidth,
        string attrcreateRole,
        string attrupdateRole,
        string visibleIndex, string autoSearchIndex)
      : base(reference.Owner, name, group, caption, defaultWidth) {
      log.Debug("Конструктор, вход owner='" + Owner.Name + "' name='" + name + "'");
      sourceReference = reference;
      this.sourceAttributeName = sourceAttributeName;
      this.formatString = formatString;
      this.defaultWidth = defaultWidth;
		// These constructor roles last only until UpdateData, which replaces them in both of its
		// branches.
		AttrRole = new AttributeRole(attrcreateRole, attrupdateRole);
		this.visibleIndex = visibleIndex;
      _autoSearchIndex = autoSearchIndex;
      log.Debug("Конструктор, выход");
    }
		#region ILinkedAttribute Members
		/// <summary>
		/// Получить ассоциированную ссылку
		/// </summary>
		public IReferenceAttribute SourceReference { get { return sourceReference; } }

		/// <summary>
		/// Получить ассоциированный атрибут
		/// </summary>
		public IAttribute SourceAttribute { get { return sourceAttribute; } }

		#endregion

        #region IAttribute Members

        public void SetLength(int value) {
            throw new NotImplementedException();
        }

		public int AutoSearchIndex {
			get {
				int result;
				// Example: "3" gives 3, while null, "" or "abc" give -1.
				if (!Int32.TryParse(_autoSearchIndex, out result)) {
					result = -1;
				}
				return result;
			}
		}

		public int VisibleIndex {
			get {
				int result;
				// The same parsing rule applies here. -1 means no index, and FindVisibleIndexes
				// relies on that value.
				if (Int32.TryParse(visibleIndex, out result)) {
					return result;
				} else {
					return -1;
				}
			}
		}

		public EnumValue AddEnumValue(string number, string stringValue, string resName) {
			throw new NotImplementedException("У прилинкованных атрибутов эта функция не имеет смысла");
		}

		public int Length { 
			get {
				// Before UpdateData resolves the source, the length is 0.
				if (sourceAttribute != null) {
					return sourceAttribute.Length;
				} else {
					return 0;
				}
			} 
		}

		public System.Collections.Generic.IDictionary<int, EnumValue> EnumValues { 
			get { 
				return sourceAttribute.EnumValues; 
			} 
		}

        public AttributeRole RoleForAttribute {
			get {
				return AttrRole;
			}
			set { 
				AttrRole = value; 
			}
		}

        public string Column 
    { 
            get { 
                return sourceAttribute.Column; 
            } 
        }
        
        public DataTypes Type
		{
			get { 
                return sourceAttribute.Type; 
            }
		}

		/// <summary>
		/// A linked attribute is never a key, so GetRole always checks overlays for it.
		/// </summary>
		public bool ModelPrimaryKey 
    { 
            get { 
                return false; 
            } 
        }
        
        public bool DatabasePrimaryKey
		{
			get {
				return false;
			}
		}

		public bool Calculated { 
			get { 
				return false; 
			}
		}

        public string CalculatedExpression
      {
			get { 
				return string.Empty; 
			}
        }


        public ICollection DependOnAttributes
        {
            get { return null;  }
        }

        public int DefaultWidth
        {
            get { 
                // Example: a width of 120 from the constructor gives 120; 0 gives the source
                // attribute's width.
                if(defaultWidth!=0){return defaultWidth;}
                return sourceAttribute.DefaultWidth; 
            }
        }

        public string FormatString {
            get {
                return InternalStringUtils.GetValue(formatString, sourceAttribute.FormatString);
            }
        }

        #endregion


        #region Реализация интерфейса класса DataMember

        internal override void UpdateData(Interfaces.IRepository repository, bool forServer) {
            log.Debug("Метод UpdateData, вход");
            // Base data is updated before the source attribute is resolved.
            base.UpdateData(repository, forServer);
            // The source is looked up in the entity the reference points to. A missing name stops
            // loading, and the message names both entities.
            sourceAttribute = sourceReference.Entity.GetAttribute(sourceAttributeName);
            if (sourceAttribute == null )
            {
throw new RepositoryException("Не удалось найти атрибут или ссылку '" + sourceAttributeName + "' в сущности '" + sourceReference.Entity.Name + "' для прилинкованного атрибута '" + Name + "' сущности '" + Owner.Name + "'", log);
            }
            // When the source is the referenced entity's model primary key, the linked attribute
            // takes the reference attribute's roles. Any other source gets "Unused" for both
            // create and update.
            if (sourceAttribute.ModelPrimaryKey )
            {
                // обновим роли
              AttrRole = (sourceReference as IAttribute).RoleForAttribute;
            }
            else
            {
              AttrRole = new AttributeRole("Unused", "Unused");
            }
// Both searches start at the entity that owns the source attribute, which must be a DataMember for
// these casts to give an owner.
FindVisibleIndexes((sourceAttribute as DataMember).Owner.Name);
UpdateLength((sourceAttribute as DataMember).Owner.Name);
            log.Debug("Метод UpdateData, выход");
        }

        /// <summary>
        /// Looks up the attribute with the source's name in the given entity. A non-zero length on
        /// an attribute that is not itself linked is copied onto the source through
        /// AttributeBuilder.SetLength; otherwise the search moves to the parent entities. Example:
        /// entity C has length 0 and its parent B has 50, so the source gets 50.
        /// </summary>
        public void UpdateLength(string name) {
            if (sourceAttribute != null)
            {
                var EN = Owner.Repository.GetEntity(name);
                if (EN != null)
                {
                    var atr = EN.GetAttribute(sourceAttribute.Name);
                    if (atr != null)
                    {
                        var len = atr.Length;
                        if (len != 0 && !(atr is LinkedAttribute))
                        {
                            AttributeBuilder.SetLength(sourceAttribute, len);
                        }
                        else
                        {
                            UpdateLength2(name);
                        }
                    }
                }
                UpdateLength2(name);
            }
        }

        /// <summary>
        /// Walks the entity's parents and recurses upward through UpdateLength until a usable
        /// length turns up. An entity with no parents ends the walk. Since SetLength runs for every
        /// parent match, the last match wins.
        /// </summary>
        private void UpdateLength2(string name)
        {
            var EN = Owner.Repository.GetEntity(name);
            if (EN.ParentNames != null && EN.ParentNames.Count > 0)
            {
                foreach (var pa in EN.ParentNames)
                {
                    var p = Owner.Repository.GetEntity(pa);
                    if (p != null)
                    {
                        var atr = p.GetAttribute(sourceAttribute.Name);
                        if (atr != null)
                        {
                            var i = atr.Length;
                            if (i != 0 && !(atr is LinkedAttribute))
                            {
                                AttributeBuilder.SetLength(sourceAttribute, i);
                            }
                            else
                            {
                                UpdateLength(pa);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An index set in the constructor is never replaced. Otherwise the index comes from the
        /// same-named attribute in the given entity or, failing that, its parents.
        /// </summary>
        public void FindVisibleIndexes(string name) {
            if (sourceAttribute != null)
            {
                var EN = Owner.Repository.GetEntity(name);
                if (string.IsNullOrEmpty(visibleIndex) && EN != null)
                {
                    var atr = EN.GetAttribute(sourceAttribute.Name);
                    if (atr != null)
                    {
                        var index = atr.VisibleIndex;
                        if (index != -1)
                        {
                            visibleIndex = index.ToString();
                        }
                        else
                        {
                            FindVisibleIndexes2(name);
                        }
                    }
                }
                FindVisibleIndexes2(name);
            }
        }

        public int KeyNumber {
            get { return 0; }
        }

        public string ParentFieldName {
            get { return ""; }
        }

        public bool TryParseEnumValue(string text, out int key) {
			// Parsing is left to the source attribute, so UpdateData must have run first.
			return sourceAttribute.TryParseEnumValue(text, out key);
        }

        /// <summary>
        /// Searches parent entities for the first usable index. The empty-index check here also
        /// stops the mutual recursion with FindVisibleIndexes once a value is found. A later parent
        /// with an index can still replace one found earlier in the same loop.
        /// </summary>
        private void FindVisibleIndexes2(string name)
        {
            var EN = Owner.Repository.GetEntity(name);
            if (string.IsNullOrEmpty(visibleIndex) && EN.ParentNames != null && EN.ParentNames.Count > 0)
            {
                foreach (var pa in EN.ParentNames)
                {
                    var p = Owner.Repository.GetEntity(pa);
                    if (p != null)
                    {
                        var atr = p.GetAttribute(sourceAttribute.Name);
                        if (atr != null)
                        {
                            var i = atr.VisibleIndex;
                            if (i != -1)
                            {
                                visibleIndex =i.ToString();
                            }
                            else
                            {
                                FindVisibleIndexes(pa);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
