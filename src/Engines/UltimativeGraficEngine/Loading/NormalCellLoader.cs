using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UseFullFunctions.Engines.UltimativeGraficEngine.Ressources;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Loads cells from files
    /// </summary>
    public class NormalCellLoader
    {
        /// <summary>
        /// The sub elements of the last loaded cell, by the Name attribute of their group
        /// </summary>
        public Dictionary<string, SubElement> Elements { get; private set; }

        /// <summary>
        /// Loads a cell: the main group holds its VisualOptions and its own keys, every other group
        /// one sub element, named by its class, with the attributes Name and Parent (a container
        /// loaded before it)
        /// </summary>
        public Cell Load(string filePath)
        {
            OptionsLoader file = new OptionsLoader(filePath, false);
            OptionsSearchCollection main = file[0].Options.GetSearch().FilterKeys(true);
            SizeF size = (SizeF)Read(main, "Size", typeof(SizeF), new SizeF());
            Cell cell = new Cell(new VisualOptions((PointF)Read(main, "Location", typeof(PointF), new PointF()), size,
                main.GetBool("IsRelative", false), (PointF)Read(main, "PortOffset", typeof(PointF), new PointF()),
                (SizeF)Read(main, "PortSize", typeof(SizeF), size)));
            Fill(cell, main);

            Elements = new Dictionary<string, SubElement>();
            for (int i = 1; i < file.Groups.Count; i++)
            {
                OptionsGroup group = file.Groups[i];
                Type type = typeof(SubElement).Assembly.GetType(typeof(SubElement).Namespace + "." + group.Name, true);
                // Sub elements have private or internal parameterless constructors for this
                SubElement element = (SubElement)Activator.CreateInstance(type, true);
                Fill(element, group.Options.GetSearch().FilterKeys(true));
                foreach (MemberInfo member in Members(type).Where(m => m.IsDefined(typeof(NormalCellOwnerFieldAttribute), false)))
                    SetValue(member, element, cell);

                string parent = group.Attributes.GetString("Parent", null);
                if (parent == null)
                    cell.SubElements.Add(element);
                else
                {
                    SubElement container = Elements[parent];
                    container.GetType().GetMethod(container.GetType().GetCustomAttribute<NormalCellContainerAttribute>().MethodName)
                        .Invoke(container, new object[] { element });
                }
                string name = group.Attributes.GetString("Name", null);
                if (name != null)
                    Elements.Add(name, element);
            }
            return cell;
        }

        /// <summary>
        /// Fills every [NormalCellPrefix] member of target and its base classes, base classes first:
        /// through the setter of the member or of its type, else from the key converted to the
        /// member's type, else from the default when there is one
        /// </summary>
        private static void Fill(object target, OptionsSearchCollection group)
        {
            foreach (MemberInfo member in Members(target.GetType()))
            {
                NormalCellPrefixAttribute prefix = member.GetCustomAttribute<NormalCellPrefixAttribute>();
                if (prefix == null)
                    continue;
                Type type = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
                NormalCellSetterAttribute setter = member.GetCustomAttribute<NormalCellSetterAttribute>() ?? type.GetCustomAttribute<NormalCellSetterAttribute>();
                object value = GetValue(member, target);
                if (setter != null)
                    value = ((NormalCellSetter)Activator.CreateInstance(setter.SetterType, true))
                        .SetData(prefix.Complex ? prefix.Prefix + "." : prefix.Prefix, group, value);
                else if (group.FindName(prefix.Prefix) != null || prefix.DefaultValue != null)
                    value = Read(group, prefix.Prefix, type, prefix.DefaultValue);
                else
                    continue;
                SetValue(member, target, value);
            }
        }

        /// <summary>
        /// Reads the key name as type, or returns fallback (converted to type) when it is missing
        /// </summary>
        private static object Read(OptionsCollection group, string name, Type type, object fallback)
        {
            OptionsKey key = group.FindName(name);
            if (key == null)
                return fallback == null || type.IsInstanceOfType(fallback) ? fallback : Convert.ChangeType(fallback, type, CultureInfo.InvariantCulture);
            if (type == typeof(SmartPin))
                return CreateSmartPin(key);
            if (type == typeof(Color))
                return LoadColor(key.GetString());
            if (type.IsEnum)
                return key.GetEnum(type);
            if (type == typeof(PointF) || type == typeof(SizeF))
            {
                // "x,y"
                float[] xy = key.GetString().Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(PointF) ? (object)new PointF(xy[0], xy[1]) : new SizeF(xy[0], xy[1]);
            }
            return type == typeof(object) ? key.GetString() : Convert.ChangeType(key.GetString(), type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fields and properties of type and its base classes, base classes first
        /// </summary>
        private static IEnumerable<MemberInfo> Members(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            return (type.BaseType == null ? Enumerable.Empty<MemberInfo>() : Members(type.BaseType))
                .Concat(type.GetFields(flags)).Concat(type.GetProperties(flags));
        }

        private static object GetValue(MemberInfo member, object target)
        {
            return member is FieldInfo ? ((FieldInfo)member).GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        private static void SetValue(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo)
                ((FieldInfo)member).SetValue(target, value);
            else
                ((PropertyInfo)member).SetValue(target, value);
        }

        /// <summary>
        /// Reads a color name ("Red") or an html color ("#FF0000")
        /// </summary>
        public static Color LoadColor(string color)
        {
            return ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// Reads "id1,id2", "id1;id2" or one long id; null for a null key
        /// </summary>
        public static SmartPin CreateSmartPin(OptionsKey key)
        {
            return key == null ? null : LanguageLoader.CreateSmartPin(key.GetString());
        }
    }
}
