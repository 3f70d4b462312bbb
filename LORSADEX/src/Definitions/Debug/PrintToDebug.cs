/*
 * Marker attribute, allowed only on properties, that tags values for debug printing.
 */
using System;

namespace LORSADEX.Definitions.Debug
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrintToDebugAttribute : Attribute
    {
        public PrintToDebugAttribute() {}
    }
}
