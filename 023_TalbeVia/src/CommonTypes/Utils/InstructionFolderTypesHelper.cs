/*
 * Converts between comma-separated text and lists of type codes, and maps InstructionType values
 * to view-operation strings and back. GetTypeList parses text into longs, and the FormatTypeList
 * overloads join ints or strings with the same delimiter. InstructionType2Operation and
 * ViewOperationType2InstructionType are exact inverses over the thirteen listed members.
 * InstructionType2OperationString wraps the first mapping so that an unmapped value yields a
 * readable message rather than an empty string.
 */
using System.Linq;

using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.CommonTypes.Utils
{
    public static class InstructionFolderTypesHelper
    {
        /// <summary>
        /// Parsing and formatting share this delimiter, so a list formatted here splits back into
        /// the same elements.
        /// </summary>
        const char Delimiter = ',';
        
        public static List<long> GetTypeList( string delimitedList )
        {
            // A null argument fails here on Trim. A string of only whitespace is treated as empty
            // and gives an empty list.
            string trimmed = delimitedList.Trim();
            if( trimmed.Length == 0 )
            {
                return new List<long>();
            }
            else
            {
                // Each piece goes to Int64.Parse, which accepts spaces around a number, so " 3, 17
                // " gives [3, 17]. An empty piece, as in "1,,2", or a non-numeric piece throws
                // FormatException.
                string[] valueStringList = trimmed.Split( Delimiter );
                return valueStringList.Select( x => Int64.Parse( x ) ).ToList();
            }
        }
        
        public static string FormatTypeList( IEnumerable<int> types )
        {
            // Aggregate without a seed throws on an empty sequence, so the empty case must return
            // "" before it is reached.
            if( !types.Any() )
            {
                return "";
            }
            else if( types.Count() == 1 )
            {
                return types.First().ToString();
            }
            // Joins pairwise from the left: [1, 2, 3] becomes "1,2" and then "1,2,3". The sequence
            // is enumerated again by Any, Count and First, so a lazy source is evaluated more than
            // once.
            return types.Select( x => x.ToString() )
                .Aggregate( ( y, z ) => y + Delimiter + z );
        }
        
        /// <summary>
        /// Works the same way as the int overload. A string that already contains a comma will
        /// split into extra elements when read back by GetTypeList.
        /// </summary>
        public static string FormatTypeList( IEnumerable<string> types )
        {
            if( !types.Any() )
            {
                return "";
            }
            else if( types.Count() == 1 )
            {
                return types.First().ToString();
            }
            return types.Select( x => x.ToString() )
                .Aggregate( ( y, z ) => y + Delimiter + z );
        }
        
        /// <summary>
        /// Formats a single code by wrapping it in a one-element array, which takes the
        /// single-element branch above.
        /// </summary>
        public static string FormatTypeList( int type )
        {
            return FormatTypeList( new int[] { type } );
        }
        
        public static string InstructionType2OperationString( InstructionType type )
        {
            string result = InstructionType2Operation( type );
            // An empty string is the marker for an unmapped value, returned by the default branch
            // of InstructionType2Operation.
            if ( result != "" )
            {
                return result;
            }
            return String.Format( "Неизвестное значение перечисления InstructionType - {0}", type );
        }
        
        /// <summary>
        /// Any value outside the thirteen cases, including a numeric value with no named member,
        /// maps to "".
        /// </summary>
        public static string InstructionType2Operation( InstructionType type )
        {
            switch ( type )
            {
                case InstructionType.Inbox:
                {
                    return "INBOXVIEW";
                }
                case InstructionType.Outbox:
                {
                    return "OUTBOXVIEW";
                }
                case InstructionType.Project:
                {
                    return "PROJECTBOXVIEW";
                }
                case InstructionType.OnControl:
                {
                    return "ONCONTROLBOXVIEW";
                }
                case InstructionType.MyControl:
                {
                    return "MYCONTROLBOXVIEW";
                }
                case InstructionType.Initiator:
                {
                    return "INITIATORBOXVIEW";
                }
                case InstructionType.Access:
                {
                    return "ACCESSBOXVIEW";
                }
                case InstructionType.InboxArchive:
                {
                    return "VIEWINBOXARCHIVE";
                }
                case InstructionType.OutboxArchive:
                {
                    return "VIEWOUTBOXARCHIVE";
                }
                case InstructionType.ControlArchive:
                {
                    return "CONTROLBOXARCVIEW";
                }
                case InstructionType.MyControlArchive:
                {
                    return "MYCONTROLBOXARCVIEW";
                }
                case InstructionType.InitiatorArchive:
                {
                    return "INITIATORBOXVIEWARCHIVE";
                }
                case InstructionType.AccessArchive:
                {
                    return "ACCESSBOXARCHIVEVIEW";
                }
                default:
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Matching is exact and case-sensitive, so "inboxview" is not recognised. Each string here
        /// is produced by InstructionType2Operation for the same member.
        /// </summary>
        public static InstructionType ViewOperationType2InstructionType( string operation )
        {
            switch( operation )
            {
                case "INBOXVIEW":
                {
                    return InstructionType.Inbox;
                }
                case "VIEWINBOXARCHIVE":
                {
                    return InstructionType.InboxArchive;
                }
                case "OUTBOXVIEW":
                {
                    return InstructionType.Outbox;
                }
                case "VIEWOUTBOXARCHIVE":
                {
                    return InstructionType.OutboxArchive;
                }
                case "PROJECTBOXVIEW":
                {
                    return InstructionType.Project;
                }
                case "MYCONTROLBOXVIEW":
                {
                    return InstructionType.MyControl;
                }
                case "MYCONTROLBOXARCVIEW":
                {
                    return InstructionType.MyControlArchive;
                }
                case "ONCONTROLBOXVIEW":
                {
                    return InstructionType.OnControl;
                }
                case "CONTROLBOXARCVIEW":
                {
                    return InstructionType.ControlArchive;
                }
                case "INITIATORBOXVIEW":
                {
                    return InstructionType.Initiator;
                }
                case "INITIATORBOXVIEWARCHIVE":
                {
                    return InstructionType.InitiatorArchive;
                }
                case "ACCESSBOXVIEW":
                {
                    return InstructionType.Access;
                }
                case "ACCESSBOXARCHIVEVIEW":
                {
                    return InstructionType.AccessArchive;
                }
                default:
                {
                    // Unlike the forward mapping, which returns "" for an unknown value, an
                    // unknown string here throws ArgumentException.
                    throw new ArgumentException( "Неизвестный тип операции: " + operation );
                }
            }
        }
    }
}
