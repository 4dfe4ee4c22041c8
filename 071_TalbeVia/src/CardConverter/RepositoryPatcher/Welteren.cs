/*
 * Applies a fixed set of schema edits to the repository. Each step looks an entity up by name and
 * casts it with `as`, so an entity that is absent or not an Entity is skipped without error.
 * DOCUMENT_108 gains two integer attributes and loses its ERC reference. The FundName SQL format
 * string of DOCUMENT_116 is rewritten, Period in DOCUMENT_1005 becomes Long, and Name is dropped
 * from RAO_OBJECTS. A single UpdateData(true) call closes the method.
 */
using System;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
using Entity = TalbeVia.Server.Repository.Entity;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic;

namespace TalbeVia.CardConverter.RepositoryPatcher
{
   public sealed class Welteren : IRepositoryPatcher
    {
       /// <summary>
       /// Shared by both AddAttribute calls below as their visible index, value length, key number
       /// and autosearch index arguments.
       /// </summary>
       private const string VisibleIndex = "-1";
       private const string ValueLength = "0";
       private const int KeyNumber = 0;
       private const string AutoSearchIndex = "-1";
       public void Patch(RepositoryClass repository)
        {
            var item = repository.GetEntity("DOCUMENT_108") as Entity;

            if (item != null)
            {
                // DatabaseID and ID both pass "ERCID" in the fourth position. They are added
                // before ERC is removed below.
                item.AddAttribute("DatabaseID",
                        DataTypes.Integer,
                        "Minimal",
                    "ERCID",
                        string.Empty, // Chars28 
                        false, // IsSortedAs
                        true, // IsWholeWord
                        false, // IsUnique
                        null, // Category
                        null, // WordTemplate
                        null, // NameTemplate
                        "Unused",// ClientEditable
                        "Unused", // AddToSchema
                        SortModes.None, // SortMode
                        string.Empty, // DefaultValue
                        string.Empty, // RelationParams
                        KeyNumber, // KeyNumber
                        string.Empty, // CheckFunction
                        VisibleIndex,
                        ValueLength,
                        Convert.ToInt32(0), // TDC
                        DataTypes.String, // CryptType
                        AutoSearchIndex);

                // Differs from DatabaseID in the flags (true, false, false), in using "%ParentID%"
                // as both word and name template, and in being "ServerOnly" rather than "Unused".
                item.AddAttribute("ID",
                       DataTypes.Integer,
                       "Minimal",
                       "ERCID",
                       string.Empty, // Chars28 
                       true,
                        false,
                        false,
                        null, // Category
                        "%ParentID%", // WordTemplate
                        "%ParentID%", // NameTemplate
                        "ServerOnly",// ClientEditable
                        "ServerOnly", // AddToSchema
                        SortModes.None, // SortMode
                        string.Empty, // DefaultValue
                       string.Empty, // RelationParams
                       KeyNumber, // KeyNumber
                       string.Empty, // CheckFunction
                       VisibleIndex,
                       ValueLength,
                       Convert.ToInt32(0), // TDC
                       DataTypes.String, // CryptType
                       AutoSearchIndex);

                // Runs only after both attributes exist on the entity.
                item.RemoveReference("ERC");
            }



            item = repository.GetEntity("DOCUMENT_116") as Entity;

            if (item != null)
            {
                var attr = item.GetAttribute("FundName");
                if (attr != null)
                {
                    // string.Replace rewrites every quoted "AddIndex", not only the first. For
                    // example, `"AddIndex"` becomes `"FUND.voc"."AddIndex"`.
                    attr.SetSQLFormatString(attr.SQLFormatString.Replace("\"AddIndex\"",
                        "\"FUND.voc\".\"AddIndex\""));

                }
            }


            item = repository.GetEntity("DOCUMENT_1005") as Entity;
            if (item != null)
            {
                var attr = item.GetAttribute("Period");
                if (attr != null)
                {
                    // Sets the type without checking the current one.
                    attr.SetAttributeType(DataTypes.Long);
                }

            }

            item = repository.GetEntity("RAO_OBJECTS") as Entity;

            if (item != null)
            {
                // Called whenever the entity exists; no check that Name is present.
                item.RemoveAttribute("Name");
            }

            // Reached even when none of the four entities was found.
            repository.UpdateData(true);

        }
    }
}
