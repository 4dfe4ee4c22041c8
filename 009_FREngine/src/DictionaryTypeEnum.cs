/*
 * Names four dictionary kinds, with values 0 to 3 in declaration order.
 */
namespace FREngine {
    
    
    public enum DictionaryTypeEnum {
        
        DT_SystemDictionary,
        
        DT_UserDictionary,
        
        DT_RegularExpression,
        
        DT_ExternalDictionary,
    }
}
