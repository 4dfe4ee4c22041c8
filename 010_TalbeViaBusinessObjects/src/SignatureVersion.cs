/*
 * Reads OBJECTSTRUCT rows for one object type, each with a column name, an ordering number
 * ESignOrd and a version number VersionESign, and returns them as SignatureVersion arrays sorted
 * by ESignOrd. The three static queries differ only in which version they pick: the highest one
 * present, the one currently set on the type's OBJECTTYPES record, or one given by the caller.
 * Each builds equality constraints, fetches the rows through DataSource.GetObjectsList, sorts them
 * in memory with DataTable.Select and turns each row into an instance through GetInstance.
 * WriteUID writes an upper-cased UID to a stream, reordering its characters when an application
 * setting, read once per process, asks for it.
 */
using TalbeVia.BusinessObjects.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using log4net;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
    [EntityName("OBJECTSTRUCT")]
    public class SignatureVersion : BusinessObject
    {

        private static readonly ILog log =
           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SignatureVersion(DataRow objectData)
            : base(objectData)
        {
        }

        public Guid ObjectTypeID
        {
            get
            {
                return Attributes.GetGuid("ObjectTypeID");
            }
        }
        public string ObjectTypeName
        {
            get
            {
                return Attributes.GetString("ObjectTypeName");
            }
        }

        public string ColumnName
        {
            get
            {
                return Attributes.GetString("ColumnName");
            }
        }


        public int ESignOrd
        {
            get
            {
                return Attributes.GetInt("ESignOrd");
            }
        }

        public int VersionESign
        {
            get
            {
                return Attributes.GetInt("VersionESign");
            }
        }

        // 1  –  Досавлять UID
        public bool UseUID
        {
            get
            {
                // True only when the stored value is exactly 1; any other number, including 0,
                // gives false.
                return Attributes.GetInt("UseUID") == 1;
            }
        }

        // 1  –  UTF-16
        public bool UseUtf16
        {
            get
            {
                // The flag is read from the "Flags" attribute, and only a value of exactly 1
                // counts as true, so a value with more than one flag set gives false.
                return Attributes.GetInt("Flags") == 1;
            }
        }


        /// <summary>
        /// Returns the rows of the highest VersionESign stored for the type, ordered by ESignOrd;
        /// an empty array if the type has no rows.
        /// </summary>
        public static SignatureVersion[] GetLatestVersion(Guid objectTypeID)
        {
            IAttribute objectTypeIDAttr = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTSTRUCT", "ObjectTypeID");
            AttributeConstraint objectTypeIDConstr = new AttributeConstraint(ConstraintOperations.Equal, objectTypeIDAttr, objectTypeID, false);

            var res = DataSource.GetObjectsList("OBJECTSTRUCT", -1, -1, GroupAttributes.Copy, null,
                ConstraintSaver.ConstraintSave(objectTypeIDConstr),null);
            DataTable t = res.Tables["OBJECTSTRUCT"];

            int vEsign = -1;

            List<SignatureVersion> s = new List<SignatureVersion>();

            // Rows come sorted by version descending, so the loop keeps rows while the version
            // stays equal to the first one and stops at the first lower one. Example: versions
            // 3,3,2 give the two rows of version 3.
            foreach (DataRow row in t.Select(String.Empty, "VersionESign DESC,ESignOrd ASC"))
            {
                SignatureVersion sv = SignatureVersion.GetInstance(row);
                int v = sv.VersionESign;
                if (v < vEsign)
                    break;
                vEsign = v;

                s.Add(sv);
            }

            log.DebugFormat("GetLatestVersion: получили {0}, возвращаем {1}",
                t.Rows.Count, s.Count);
            return s.ToArray();
        }


        /// <summary>
        /// Unlike GetLatestVersion, the version comes from the type's own OBJECTTYPES record, so a
        /// newer stored version is ignored until the type points to it.
        /// </summary>
        public static SignatureVersion[] GetCurrentVersion(Guid objectTypeID)
        {
            // сначала надо узнать, какая версия схемы выставлена в данный момент для этого типа
            var typeObj = VocabulariesLists.Instance["OBJECTTYPES"][objectTypeID];
            // The cached vocabulary object may have been loaded without VersionESign; it is loaded
            // with the full attribute group before being read, otherwise GetInt would have no
            // value to return.
            if (!typeObj.Attributes.Contains("VersionESign"))
            {
                var loadSchemaOntmObjectTypes = new LoadSchema(GroupAttributes.Copy, null, null);
                typeObj.Load(loadSchemaOntmObjectTypes, null, true, null, null);
            }
            int version = typeObj.Attributes.GetInt("VersionESign");


            IAttribute objectTypeIDAttr = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTSTRUCT", "ObjectTypeID");
            AttributeConstraint objectTypeIDConstr = new AttributeConstraint(ConstraintOperations.Equal, objectTypeIDAttr, objectTypeID, false);


            IAttribute versionESignAttr = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTSTRUCT", "VersionESign");
            AttributeConstraint versionESignConstr = new AttributeConstraint( ConstraintOperations.Equal, versionESignAttr, version, false);

            // Both conditions must hold, so only rows of this type and exactly this version are
            // fetched; sorting by ESignOrd then happens in memory.
            GroupConstraint andGr = new GroupConstraint(ConstraintGroups.And, objectTypeIDConstr, versionESignConstr);
            
            var res = DataSource.GetObjectsList("OBJECTSTRUCT", -1, -1, GroupAttributes.Copy, null, 
                ConstraintSaver.ConstraintSave(andGr), null);
            DataTable t = res.Tables["OBJECTSTRUCT"];

            List<SignatureVersion> s = new List<SignatureVersion>();
            foreach (DataRow row in t.Select(String.Empty,"ESignOrd ASC"))
            {
                SignatureVersion sv = SignatureVersion.GetInstance(row);
                s.Add(sv);
            }

            log.DebugFormat("GetCurrentVersion: получили {0}, возвращаем {1}",
                t.Rows.Count, s.Count);
            return s.ToArray();
        }

        /// <summary>
        /// Shared by all three queries to turn a fetched row into a SignatureVersion.
        /// </summary>
        private static SignatureVersion GetInstance(DataRow row)
        {
            if (row.Table.Columns.Contains("EntityName"))
            {
                // The entity name is written into the row before the lookup so that the row is
                // resolved as OBJECTSTRUCT.
                row["EntityName"] = "OBJECTSTRUCT";
            }

            // сначала получим экземпляр из кэша
            return (SignatureVersion)ObjectManager.Instance.GetBusinessObject(row, "OBJECTSTRUCT");
        }

        /// <summary>
        /// Same query as GetCurrentVersion, but the version is passed in by the caller, and the
        /// group is filled through AddSubConstraint instead of the constructor.
        /// </summary>
        public static SignatureVersion[] GetVersion(Guid objectTypeID, int version)
        {
            IAttribute objectTypeIDAttr = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTSTRUCT", "ObjectTypeID");
            AttributeConstraint objectTypeIDConstr = new AttributeConstraint(ConstraintOperations.Equal, objectTypeIDAttr, objectTypeID, false);

            IAttribute versionESignAttr = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTSTRUCT", "VersionESign");
            AttributeConstraint versionESignConstr = new AttributeConstraint(ConstraintOperations.Equal, versionESignAttr, version, false);
            
            GroupConstraint andGr = new GroupConstraint(ConstraintGroups.And);
            andGr.AddSubConstraint(objectTypeIDConstr);
            andGr.AddSubConstraint(versionESignConstr);

            var res = DataSource.GetObjectsList("OBJECTSTRUCT", -1, -1, GroupAttributes.Copy, null,
                ConstraintSaver.ConstraintSave(andGr), null);
            DataTable t = res.Tables["OBJECTSTRUCT"];

            List<SignatureVersion> s = new List<SignatureVersion>();
            foreach (DataRow row in t.Select(String.Empty, "ESignOrd ASC"))
            {
                SignatureVersion sv = SignatureVersion.GetInstance(row);
                s.Add(sv);
            }

            log.DebugFormat("GetLatestVersion: получили {0}, возвращаем {1}",
                t.Rows.Count, s.Count);
            return s.ToArray();
        }

        /// <summary>
        /// Null until first read; afterwards holds the setting for the life of the process, so
        /// changing the setting needs a restart.
        /// </summary>
        private static bool? _changeUIDEndianness;
        private static bool ChangeUIDEndianness
        {
            get
            {
                if (!_changeUIDEndianness.HasValue)
                {
                    // Missing setting defaults to false, in which case the UID is written
                    // unchanged.
                    _changeUIDEndianness = AppSettingsHelper.GetAppSettingsBool("ChangeUIDEndianness", false);
                    log.DebugFormat("ChangeUIDEndianness={0}", _changeUIDEndianness);
                }
                return _changeUIDEndianness.Value;
            }
        }

        public static void WriteUID(System.IO.Stream dest, string uid)
        {
            // коды UID в ЭЦП выводятся заглавными буквами.
            uid = uid.ToUpper();
            log.DebugFormat("UID был {0}", uid);
            // для совместимости со старыми ЭЦП надо поменять порядок
            // младшинства у UID

            byte[] buf;
            // Expects a 36-character UID with hyphens at positions 8, 13, 18 and 23. The first
            // three groups have their character pairs reversed, the last two are copied as they
            // are, and the hyphens are dropped, giving 32 characters. Example:
            // "00112233-4455-6677-8899-AABBCCDDEEFF" becomes "33221100554477668899AABBCCDDEEFF".
            if (ChangeUIDEndianness)
            {
                char[] buf32 = new char[32];
                buf32[0] = uid[6];
                buf32[1] = uid[7];
                buf32[2] = uid[4];
                buf32[3] = uid[5];
                buf32[4] = uid[2];
                buf32[5] = uid[3];
                buf32[6] = uid[0];
                buf32[7] = uid[1];
                buf32[8] = uid[11];
                buf32[9] = uid[12];
                buf32[10] = uid[9];
                buf32[11] = uid[10];
                buf32[12] = uid[16];
                buf32[13] = uid[17];
                buf32[14] = uid[14];
                buf32[15] = uid[15];
                uid.CopyTo(19, buf32, 16, 4);
                uid.CopyTo(24, buf32, 20, 12);
                buf = Encoding.Default.GetBytes(buf32);
            }
            else
            {
                // Without the setting the string is written as is, hyphens included.
                buf = Encoding.Default.GetBytes(uid);
            }

            log.DebugFormat("UID стал {0}", Encoding.Default.GetString(buf));

            dest.Write(buf, 0, buf.Length);
        }
    }
}
