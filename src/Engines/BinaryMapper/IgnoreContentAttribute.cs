/*
 * Marker on a property or field that makes the binary mapper skip that member when it walks an
 * object. It carries no data.
 */
using System;

namespace UseFullFunctions.Engines.BinaryMapper
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field,
                       Inherited = true, AllowMultiple = false)]
    public sealed class IgnoreContentAttribute : System.Attribute
    {
        public IgnoreContentAttribute()
        {

        }
    }
}
