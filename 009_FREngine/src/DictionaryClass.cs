/*
 * Binds a COM coclass for a dictionary whose words can be added and deleted one at a time or as a
 * collection, cleared, enumerated, and opened with Edit. The Guid is the class ID, so constructing
 * the class creates the COM object. Each extern method is forwarded through COM by its DispId.
 */
namespace FREngine {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("90002030-0000-1056-976E-008048D53AE3")]
    [ComImport()]
    public class DictionaryClass : IDictionary, Dictionary {
        
        // Methods:
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void Edit();
        
        /// <summary>
        /// Weight is optional, and callers that omit it send 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void AddWord([In()] [MarshalAs(UnmanagedType.BStr)] string Word, [In()] [Optional()] [DefaultParameterValue(100)] int Weight);
        
        /// <summary>
        /// Words and Weights are collection interfaces; omitting Weights passes null to the COM
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void AddWords([In()] [MarshalAs(UnmanagedType.Interface)] StringsCollection Words, [In()] [Optional()] [MarshalAs(UnmanagedType.Interface)] [DefaultParameterValue(null)] LongsCollection Weights);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void DeleteWord([In()] [MarshalAs(UnmanagedType.BStr)] string Word);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void DeleteWords([In()] [MarshalAs(UnmanagedType.Interface)] StringsCollection Words);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void DeleteAllWords();
        
        /// <summary>
        /// Returns an enumerator interface over the words rather than a managed collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern EnumDictionaryWords EnumWords();
    }
}
