/*
 * Builds or extends one repository module from a metadata model. Each object type bound to a live
 * table becomes an entity, whose parent is its parent type or the root entity. Each ordinary
 * column becomes a reference when it points to another object type, and a typed attribute
 * otherwise. Entities already in the module are left untouched, so generation can be rerun. The
 * module is then added as new or replaces the existing one. The XML phase only logs, and version
 * calculation is not supported here.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Generator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml;

    using log4net;

    using TalbeVia.CommonConstants.System;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using TalbeVia.Repository;
    using TalbeVia.Server.Repository;

    using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
    using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;

    /// <summary>
    /// Генератор сущностей репозитория по метаданным: каждый тип объекта с таблицей становится
    /// сущностью модуля гибких карточек, каждый столбец его таблицы - атрибутом или ссылкой.
    /// </summary>
    public sealed class RepositoryGenerator : IRepositoryGenerator
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string ModuleName = "FlexCards";
        /// <summary>
        /// This parent is given to entities whose object type has no parent, or whose parent ID
        /// finds no object type.
        /// </summary>
        private const string RootEntity = "DOCUMENT";
        /// <summary>
        /// Every generated attribute and reference is put in this group and gets this role in both
        /// role arguments.
        /// </summary>
        private const string Group = "ListItem";
        private const string Role = "Optional";

        public void Generate(RepositoryClass repository, MetadataModel metadata)
        {
            var module = repository.GetModule(ModuleName) as RepositoryModule;
            // isNew decides, at the end, between adding the module and replacing it.
            bool isNew = module == null;
            if (isNew)
            {
                module = new RepositoryModule(ModuleName);
            }

            foreach (var objectType in metadata.LDOBJECTTYPE)
            {
                // Object types without a table have no storage and produce no entity.
                if (objectType.IsTableIDNull())
                    continue;
                var table = metadata.LDTABLE.FindByID(objectType.TableID);
                // Only live tables (type T) give entities.
                if (table == null || table.IsDeleted || table.Type != "T")
                    continue;
                // Names are upper-cased, so types "Invoice" and "INVOICE" map to one entity, and
                // the second is skipped as existing.
                string entityName = objectType.Name.ToUpper();
                if (module.GetEntity(entityName) != null)
                {
                    log.InfoFormat("Generate: сущность `{0}` уже есть", entityName);
                    continue;
                }

                // A parent ID that finds no object type falls back to the root entity, the same as
                // having no parent.
                var parentType = objectType.IsParentIDNull() ? null : metadata.LDOBJECTTYPE.FindByID(objectType.ParentID);
                string parent = parentType == null ? RootEntity : parentType.Name.ToUpper();
                // For example, a type "Invoice" with no parent gives entity INVOICE under
                // DOCUMENT, with the string "DOCUMENT,INVOICE". Its child type "Act" gives
                // "INVOICE,ACT", since only the direct parent enters that string.
                var entity = module.AddEntity(entityName, false, table.Name, String.Empty, null, parent,
                                              parent + "," + entityName, objectType.Name, String.Empty, false);

                // Deleted and primary-key columns are left out. The whole LDCOLUMN table is
                // scanned again for each entity.
                foreach (var column in metadata.LDCOLUMN.Where(c => c.TableID == table.ID && !c.IsDeleted && !c.IsPrimaryKey))
                {
                    var refType = column.IsRefObjectTypeIDNull() ? null : metadata.LDOBJECTTYPE.FindByID(column.RefObjectTypeID);
                    // A reference ID that names no existing object type produces an ordinary
                    // attribute rather than a reference.
                    if (refType != null)
                    {
                        entity.AddReference(column.Name, Group, column.Name, table.Name, false, false, false, false, null, null, null,
                                            Role, Role, refType.Name.ToUpper(), "-1", "0", 0, String.Empty, DataTypes.Unknown, "-1");
                    }
                    else
                    {
                        // The attribute's data type comes from TypeByID applied to the column's
                        // type code.
                        entity.AddAttribute(column.Name, TypeByID(column.DataTypeID), Group, column.Name, table.Name, false, false, false,
                                            null, null, null, Role, Role, SortModes.None, column.Name, String.Empty, 0, String.Empty,
                                            "-1", "0", 0, DataTypes.Unknown, "-1");
                    }
                }
                log.InfoFormat("Generate: сущность `{0}`, таблица `{1}`", entityName, table.Name);
            }

            // A new module is registered only after all its entities have been added to it.
            if (isNew)
            {
                repository.AddModule(module, GenerationRepositoryEnum.ForLujkov);
            }
            else
            {
                repository.ReplaceModule(module);
            }
        }

        /// <summary>
        /// Сущности модуля гибких карточек уже построены в Generate; в XML-модулях остаётся только
        /// то, что туда записал сохранитель репозитория.
        /// </summary>
        public void GenerateXmlPhase(IDictionary<string, XmlDocument> xmlModules, MetadataModel metadata)
        {
            // Only the module count is logged; xmlModules and metadata are not changed.
            log.InfoFormat("GenerateXmlPhase: {0} модулей", xmlModules.Count);
        }

        public void CalculateVersion(RepositoryClass repository, string modulesPath)
        {
            // Every call fails, so the version must be computed by a different component.
            throw new NotSupportedException("Версия считается RGenRepositoryManager.CalculateVersion");
        }

        /// <summary>
        /// Тип атрибута по коду типа столбца метаданных (1 - целое, 2 и 5 - строка, 3, 4 и 8 - дата, 7 - длинное целое).
        /// </summary>
        private static DataTypes TypeByID(int ldTypeID)
        {
            switch (ldTypeID)
            {
                case 1:
                    return DataTypes.Integer;
                case 2:
                case 5:
                    return DataTypes.String;
                case 3:
                case 4:
                case 8:
                    return DataTypes.Date;
                case 7:
                    return DataTypes.Long;
                // Unlisted codes, for example 6, give DataTypes.Unknown rather than an error.
                default:
                    return DataTypes.Unknown;
            }
        }
    }
}
