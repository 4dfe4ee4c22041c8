/*
 * Attribute carrying an entity name, allowed on classes and assemblies, several per target, and
 * not inherited by subclasses.
 */
using System;

namespace TalbeVia.BusinessObjects.Utils
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public class EntityNameAttribute : Attribute
    {
        public EntityNameAttribute(string name)
        {
            // Both the constructor and the Name setter reject null or empty text with
            // ArgumentNullException, so Name is never empty once built.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            entityName = name;
        }

        private string entityName;
        public string Name
        {
            get { return entityName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                entityName = value;
            }
        }
    }
}
