using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Ingame-Segment loader that supports the global cell and subelement functionality
    /// </summary>
    public class SegmentLoader : RessourceLoader<Segment>
    {
        /// <summary>
        /// Paths to Segment-Cells
        /// </summary>
        public List<CellLoadOptions> CellPaths { get; private set; }

        /// <summary>
        /// Load a segment from file
        /// </summary>
        /// <param name="filePath">Path to ressource-file</param>
        public Segment Load(String filePath)
        {
            #region Load Segment
            // Load file
            OptionsLoader file = new OptionsLoader(filePath, false);

            // Find key type
            Type keyType = FindType(file[0].Options.GetString("Segment.Key.Type", typeof(String).FullName));
            // A key type that is not found aborts the whole load, and nothing is added to
            // Segments.
            if (keyType == null)
                return null;

            // Get key value
            Object keyValue = GetKeyValue(keyType, file[0].Options.FindName("Segment.Key.Value"));

            // Create segment
            Segment segment = new Segment(keyValue);
            // Add throws on a duplicate key, so two segment files must not share the same key
            // value; a null key also throws here.
            MainGraphic.Segments.Add(keyValue, segment);

            // Add layers
            Int32 layerCount = file[0].Options.GetInt32("Layer.Count", 0);
            // Layers are created with consecutive indices 0..Count-1, and the Index attribute of a
            // layer group and the LayerIndex of a cell group are used directly as list positions
            // into them.
            for (Int32 i = 0; i < layerCount; i++)
                segment.Layer.Add(new Layer(i));

            // Setup Layers

            // iterate over layersettings
            OptionsGroup groupBuffer;
            OptionsKey keyBuffer;
            Layer layerBuffer;
            // Layer groups without an Index attribute are skipped; an index outside 0..Count-1
            // throws.
            foreach (OptionsGroup layersetting in file.Groups.GetSearch().FilterName("Layer", true))
            {
                // Get options group
                groupBuffer = layersetting;

                // Get layer index
                keyBuffer = groupBuffer.Attributes.FindName("Index");

                // check result
                if (keyBuffer == null)
                    continue;

                // get layer
                layerBuffer = segment.Layer[keyBuffer.GetInt32()];

                // Setup layer visible
                layerBuffer.Visible = groupBuffer.Options.GetBool("Visible", true);
            }

            // Setup Cells
            CellPaths = new List<CellLoadOptions>();
            // Cell paths are resolved relative to the segment file's folder, so a segment and its
            // cells can be moved together.
            String FileDirectory = new FileInfo(filePath).Directory.FullName;
            // Cells are only recorded here; they are loaded later by the loader system, either
            // right away or deferred by InitLoad.
            foreach (OptionsGroup cellsetting in file.Groups.GetSearch().FilterName("Cell", true))
            {
                // Get options group
                groupBuffer = cellsetting;

                // Create loadoptions
                CellLoadOptions CellOption = new CellLoadOptions();

                // Get layerindex
                keyBuffer = groupBuffer.Options.FindName("LayerIndex");

                // check result
                if (keyBuffer == null)
                    continue;

                // A cell group without LayerIndex is skipped, and an index beyond the layer count
                // throws.
                CellOption.TargetLayer = segment.Layer[keyBuffer.GetInt32()];
                // A missing Path falls back to the segment directory itself.
                CellOption.FilePath = Path.Combine(FileDirectory, groupBuffer.Options.GetString("Path", ""));
                CellOption.InitLoad = groupBuffer.Options.GetBool("InitLoad", true);
                CellOption.InfoKey = groupBuffer.Options.GetString("InfoKey", null);
                CellOption.TargetSegment = segment;

                // Add celllayer
                CellPaths.Add(CellOption);
            }

            // Return segment
            return segment;
            #endregion
        }

        /// <summary>
        /// Find type in loadet assemblies
        /// </summary>
        /// <param name="name">Qualified name of type</param>
        private Type FindType(String name)
        {
            // Define typ-buffer
            Type Result;

            // Try to get typ from system
            Result = Type.GetType(name, false, true);
            // Type.GetType only finds names in mscorlib and the calling assembly unless they are
            // assembly-qualified; other loaded assemblies are searched by exact full name below.
            if (Result != null)
                return Result;

            // Not found to iterate over loaded assemblies
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // An assembly with an unresolvable dependency still gives the types it could load
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }

                foreach (Type type in types)
                    if (type != null && type.FullName == name)
                        return type;
            }

            // Not found
            return null;
        }
        /// <summary>
        /// Obtain key-value of specified type
        /// </summary>
        /// <param name="keytype">Ref-Type of key</param>
        /// <param name="key">Optionkey thats represent the key to obtain value from</param>
        private Object GetKeyValue(Type keytype, OptionsKey key)
        {
            // Without a Segment.Key.Value the key is null, and registering the segment then fails.
            if (key == null)
                return null;

            // Return with conversion
            if (Valid<Object>(keytype))
                return key.GetString();
            // The order matters: Object is tested first and matches only when the key type is
            // exactly Object, because Valid(typeof(T), target) asks whether T derives from the key
            // type.
            if (Valid<Byte>(keytype))
                return key.GetByte();
            if (Valid<Boolean>(keytype))
                return key.GetBool();
            if (Valid<Byte[]>(keytype))
                return key.GetByteArray(BinaryParseOption.HexCode);
            if (Valid<Char>(keytype))
                return key.GetChar();
            if (Valid<Decimal>(keytype))
                return key.GetDecimal();
            if (Valid<Double>(keytype))
                return key.GetDouble();
            // Enum is tested the other way round so that any concrete enum type matches here.
            if (Valid<Enum>(keytype))
                return key.GetEnum(keytype);
            if (Valid<Single>(keytype))
                return key.GetFloat();
            if (Valid<Int16>(keytype))
                return key.GetInt16();
            if (Valid<Int32>(keytype))
                return key.GetInt32();
            if (Valid<Int64>(keytype))
                return key.GetInt64();
            if (Valid<SByte>(keytype))
                return key.GetSByte();
            if (Valid<String>(keytype))
                return key.GetString();
            if (Valid<UInt16>(keytype))
                return key.GetUInt16();
            if (Valid<UInt32>(keytype))
                return key.GetUInt32();
            if (Valid<UInt64>(keytype))
                return key.GetUInt64();

            // Return null
            return null;
        }

        /// <summary>
        /// Check whether both types are the same or derived from each other
        /// </summary>
        /// <param name="target">QualifiedName of target type</param>
        /// <param name="baseType">More generic base type</param>
        private Boolean Valid(Type target, Type baseType)
        {
            // Compares by assembly-qualified name so identical types from the same assembly match,
            // and otherwise accepts target deriving from baseType.
            return target.AssemblyQualifiedName == baseType.AssemblyQualifiedName || target.IsSubclassOf(baseType);
        }
        /// <summary>
        /// Check whether both types are the same or derived from each other
        /// </summary>
        /// <param name="target">QualifiedName of target type</param>
        private Boolean Valid<T>(Type target)
        {
            // For all other T this is true when T is the key type or derives from it; only Enum
            // checks whether the key type derives from T.
            if (typeof(T).AssemblyQualifiedName == typeof(Enum).AssemblyQualifiedName)
                return Valid(target, typeof(T)); // For enums look if type is derived from enum
            else return Valid(typeof(T), target);
        }


        /// <summary>
        /// Store paths/locations for inside-segement-loading cells
        /// </summary>
        public class CellLoadOptions
        {
            /// <summary>
            /// Describes one cell to load: where its file is, which layer receives it, and, once
            /// loaded, its subelements.
            /// </summary>
            public Segment TargetSegment { get; internal set; }
            public Layer TargetLayer { get; internal set; }
            public String InfoKey { get; internal set; }
            public Dictionary<String, SubElement> Elements { get; internal set; }
            public String FilePath { get; internal set; }
            public Boolean InitLoad { get; internal set; }
        }
    }
}
