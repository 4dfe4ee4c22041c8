/*
 * Holds the state of one file during a write as public mutable fields with preset defaults and no
 * methods, so callers read and set the fields directly.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing.Writing {



	public sealed class FileInfo
    {
        /// <summary>
        /// Starts as Guid.Empty, which relies on CompoundKey accepting a Guid by implicit
        /// conversion.
        /// </summary>
        public CompoundKey ServerID = Guid.Empty; 
        public WriteQuery wrQuery; 
        /// <summary>
        /// This flag, IsLock and ISEverLock start true, while result and FileIsLockedbyUs start
        /// false, so callers must clear the true ones explicitly.
        /// </summary>
        public bool IsAddNewFile=true;
        public bool result;
        public int NumberCurrentFile = 0; // колличество существующих файлов
        public int NumberNewFile = 0;// колличество новых файлов
        public int NumberCurrentVersion = 0; // колличество существующих версий
        public int NumberNewVersion = 0;// колличество новых версий
        public int NumberCurrentVersionOnCD = 0; // колличество существующих версий
        public int NumberNewVersionOnCD = 0;// колличество новых версий
        public bool IsLock=true;
        public bool ISEverLock=true;
        public bool FileIsLockedbyUs;
        public bool IsOldBD = false;
        public decimal LockSession = 0;

        public int statusFile = 1600;
        public string nameFile = "";
        public int ordNum = 0;
        public DateTime CreateTime;
        public decimal creatorID = 0;
        public long typeOfFile;
        public long DocumentID = -1;
        public string RestoreIDObject = "";
	    public string OldIDObject = "";
	}
}
