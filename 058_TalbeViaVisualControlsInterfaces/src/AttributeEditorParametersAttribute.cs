/*
 * Holds the arrays that an attribute editor is matched by, and the constructor copies them into
 * properties with private setters, so they are fixed once the attribute is built.
 */
using System;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Contains parameters that allows find suitable attribute editor for editing attribute cell
	/// </summary>
	public class AttributeEditorParametersAttribute : System.Attribute
	{
		/// <summary>
		/// Only typeAttribute is required. Omitted data-type and entity arrays stay null, and
		/// passing no disabled categories gives an empty array.
		/// </summary>
		public AttributeEditorParametersAttribute(Type[] typeAttribute,
		                                          DataTypes[] dataTypeAttribute = null,
		                                          String[] availableEntities = null,
												  params ObjectCategory[] disabledCategories)
		{
		    TypeAttribute = typeAttribute;
		    DataTypeAttribute = dataTypeAttribute;
		    AvailableEntities = availableEntities;
		    DisabledCategories = disabledCategories;
		}

        public Type[] TypeAttribute { get; private set; }

        public DataTypes[] DataTypeAttribute { get; private set; }

        public String[] AvailableEntities { get; private set; }

        public ObjectCategory[] DisabledCategories { get; private set; }
	}
}
