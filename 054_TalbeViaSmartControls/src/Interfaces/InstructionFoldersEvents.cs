/*
 * Event argument classes that only store what they are given: an array of compound object keys, or
 * a map from ids to arrays of ids.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
namespace TalbeVia.SmartControls.Interfaces
{
	public partial class NotifiedNewObjectsEventArgs : EventArgs
	{
		public NotifiedNewObjectsEventArgs(CompoundKey[] objects)
		{
		    ObjectIDs = objects;
		}

		public  CompoundKey[] ObjectIDs { get; private set; }
	}

	public class NewInstrEventArgs : EventArgs
	{
   /// <summary>
   /// InstructionFolderNotificator reads each key as a new object id and its array as the folder
   /// ids holding it.
   /// </summary>
   public Dictionary<long, long[]> FoldersToInstr { get; private set; }
		public  NewInstrEventArgs(Dictionary<long,long[]> instrMaps)
		{
        FoldersToInstr = instrMaps;
		}

		
	}
}
