/*
 * Holds brightness and contrast values, and whether they apply to every page.
 */
using System;

namespace GarroTor.Logic
{
    public class BrightnessContrastData
    {
        public Int32 Brightness { get; set; }
        
        public Int32 Contrast { get; set; }
        
        public Boolean Commit2AllPages { get; set; }
    }
}
