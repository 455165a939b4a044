/*
 * Attribute for a property, field or parameter whose type the binary mapper treats as fixed, so
 * that no type index is written for it. Type names that type, and null means the member's declared
 * type. EnumType names the item type of a collection member, so its items are also written without
 * a type index.
 */
using System;
using UseFullFunctions.Misc;
using System.Runtime.Serialization.Formatters.Binary;

namespace UseFullFunctions.Engines.BinaryMapper
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter,
                       Inherited = false, AllowMultiple = true)]
    public sealed class FixedTypeAttribute : Attribute
    {
        private Type type;
        private Type enumtype;
        public FixedTypeAttribute()
        {
            Type = null;
        }
        public FixedTypeAttribute(Type type)
        {
            Type = type;
        }

        public FixedTypeAttribute(Type type, Type EnumType)
        {
            Type = type;
            this.EnumType = EnumType;
        }

        public Type Type { get => type; private set => type = value; }
        public Type EnumType { get => enumtype; private set => enumtype = value; }
    }
}
