using System;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Marks a member the cell loader fills from the key Prefix, or DefaultValue when the key is
    /// missing; Complex members are filled through their <see cref="NormalCellSetter"/> under "Prefix."
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class NormalCellPrefixAttribute : Attribute
    {
        public string Prefix { get; private set; }
        public object DefaultValue { get; private set; }
        public bool Complex { get; private set; }

        public NormalCellPrefixAttribute(string prefix, object defaultValue, bool complex = false)
        {
            Prefix = prefix;
            DefaultValue = defaultValue;
            Complex = complex;
        }
    }

    /// <summary>
    /// Names the <see cref="NormalCellSetter"/> that fills a type or a member
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class NormalCellSetterAttribute : Attribute
    {
        public Type SetterType { get; private set; }

        public NormalCellSetterAttribute(Type setterType)
        {
            SetterType = setterType;
        }
    }

    /// <summary>
    /// Marks a sub element that holds children; the loader adds them through the method MethodName
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NormalCellContainerAttribute : Attribute
    {
        public string MethodName { get; private set; }

        public NormalCellContainerAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    /// <summary>
    /// Marks the property the loader sets to the cell that owns the sub element
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NormalCellOwnerFieldAttribute : Attribute
    {
    }

    /// <summary>
    /// Fills an object from the keys of a group that begin with prefix (which ends with ".")
    /// </summary>
    public class NormalCellSetter
    {
        /// <summary>
        /// Fills data and returns the value to assign
        /// </summary>
        public virtual object SetData(string prefix, OptionsSearchCollection group, object data)
        {
            return data;
        }
    }
}
