using System;
using System.Collections.Generic;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    /// <summary>
    /// Object type description; Parent forms a type hierarchy.
    /// </summary>
    public interface IObjectType
    {
        long ID { get; }
        string Name { get; }
        string DisplayName { get; }
        string ResourceName { get; }
        IObjectType Parent { get; }
        /// <summary>
        /// AllowVersions tells whether objects of this type keep versions.
        /// </summary>
        bool AllowVersions { get; }
        int ESignVersion { get; }
        int CategoryID { get; }
    }

    /// <summary>
    /// Object type collection is a flat structure.
    /// </summary>
    public interface IObjectTypeCollection : ICollection<IObjectType>
    {
        /// <summary>
        /// Find object type by ID.
        /// </summary>
        /// <param name="objectTypeID">Object type ID.</param>
        /// <returns>The required object type or null if not found.</returns>
        IObjectType FindByID(long objectTypeID);

        /// <summary>
        /// Find object type by name.
        /// </summary>
        /// <param name="objectTypeName">Object type name.</param>
        /// <returns>The required object type or null if not found.</returns>
        IObjectType FindByName(string objectTypeName);
    }
}
