/*
 * Binds a COM coclass holding a list of dictionary descriptions, with access by integer index,
 * appending, removal by index, and clearing. Each extern method is forwarded through COM by its
 * DispId.
 */
namespace FREngine {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("9000205F-0000-1056-976E-008048D53AE3")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DictionaryDescriptionsClass : IDictionaryDescriptions, DictionaryDescriptions {
        
        // Methods:
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDictionaryDescription Item([In()] int index);
        
        /// <summary>
        /// Takes the IDictionaryDescription interface rather than a concrete class, so any object
        /// implementing it can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] IDictionaryDescription description);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void Remove([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void RemoveAll();
    }
}
