/*
 * Attribute that holds one Type in its read-only Filler property. It may be placed on any target,
 * several times over, and it is inherited.
 */
using System;

namespace UseFullFunctions.Engines.BinaryMapper
{
    [System.AttributeUsage(System.AttributeTargets.All, Inherited = true, AllowMultiple = true)]
    public sealed class EnumerableFillerAttribute : System.Attribute
    {
        private readonly System.Type filler;
        public EnumerableFillerAttribute(System.Type filler)
        {
            this.filler = filler;
        }
        public System.Type Filler
        {
            get { return filler; }
        }
    }
}
