/*
 * Maps an object graph to a binary stream and back, with one ValueContainer per value and child
 * containers for enumerable items, public properties and public fields. SaveValue classifies each
 * value and builds the tree. SetType, called from ValidateSerialisation and while headers are
 * written, gives each type name an index in the shared p.UsedTypes, and SaveValueToStream writes
 * each header and payload depth-first. Loading mirrors this: LoadValueFromStream reads headers and
 * payloads into containers, then BuildValue creates the objects. A reference-type object met twice
 * is tracked in p.UsedValueClasses, so a repeat writes only an index to its first occurrence and
 * loads as the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UseFullFunctions.Misc;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Linq;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public class ValueContainer
    {
        /// <summary>
        /// Index of TypeName in p.UsedTypes. On load it is read from the header, or looked up by
        /// name when a [FixedType] supplies the type.
        /// </summary>
        internal int TypeIndex;

        private string typeName;
        /// <summary>
        /// Assembly-qualified name shortened by CompressTypeName; null for a null value.
        /// </summary>
        public string TypeName { get => typeName; internal set => typeName = value; }

        private System.Type type;
        public System.Type Type { get => type; internal set => type = value; }

        private string key;
        public string Key { get => key; internal set => key = value; }

        private object storedValue;
        /// <summary>
        /// On save this is the original object. On load it first holds any payload read from the
        /// stream, then the object made by BuildValue.
        /// </summary>
        public object Value { get => storedValue; internal set => storedValue = value; }

        private object binaryValue;
        /// <summary>
        /// BinaryFormatter bytes captured during SaveValue, so serialisation is tried once and the
        /// writer only copies them out.
        /// </summary>
        internal object BinaryValue { get => binaryValue; private set => binaryValue = value; }
        public ValueContainer[] ContentContainers
        {
            get
            {
                // ToArray returns a new array, so callers cannot change the stored child list.
                return contentContainers.ToArray();
            }
        }

        private ValueTypeDescription contentDescription;
        public ValueTypeDescription ContentDescription { get => contentDescription; private set => contentDescription = value; }
        public Dictionary<CollectionLengthDescription, int> ContentLengths
        {
            get
            {
                // A new dictionary on each call; edits to it do not reach the stored counts.
                return contentLengths.ToDictionary((kvp) => kvp.Key, (kvp) => kvp.Value);
            }
        }

        /// <summary>
        /// False for a [FixedType] member: the header then omits the type index and the loader
        /// takes it from the attribute.
        /// </summary>
        internal bool MustSaveType = true;
        /// <summary>
        /// False when the owning member's [FixedType] names an EnumType; enumerable items are then
        /// written without type indexes.
        /// </summary>
        internal bool MustSaveClientEnumType = true;
        /// <summary>
        /// Set from [NonSerialized]. It keeps BinaryFormatter away from this value unless the
        /// marshaller cannot take the type.
        /// </summary>
        internal bool DisableSerialisation = false;
        /// <summary>
        /// Item type from the parent member's [FixedType] EnumType, used by LoadContent to find the
        /// type index of items that carry none.
        /// </summary>
        private Type ClientEnumType = null;
        /// <summary>
        /// On save, the list index in p.UsedValueClasses of the first container holding the same
        /// object. In the stream and on load, it is the number of sources before that container.
        /// </summary>
        private int MultipleIndex = -1;
        /// <summary>
        /// True on the first container of a repeated object; only that container carries the
        /// payload.
        /// </summary>
        private bool MultipleSource = false;
        private List<ValueContainer> contentContainers = new List<ValueContainer>();
        /// <summary>
        /// Child counts per group. The child list itself holds enumerable items first, then
        /// properties, then fields.
        /// </summary>
        private Dictionary<CollectionLengthDescription, int> contentLengths = new Dictionary<CollectionLengthDescription, int>();
        internal ValueContainer()
        {
            TypeName = null;
            Type = null;
            Value = null;
            Key = null;
            ContentDescription = ValueTypeDescription.EmptyObject;
        }

        /// <summary>
        /// Looks for a public parameterless constructor, which BuildContent later needs through
        /// Activator.CreateInstance. Types rejected by the first test return early; otherwise a
        /// missing constructor makes saving fail with FormatException.
        /// </summary>
        private void CheckCreation()
        {
            if (!Type.IsClass || Type.IsAnsiClass || Type.IsUnicodeClass)
            {
                return;
            }

            System.Reflection.ConstructorInfo ci = Type.GetConstructor(new System.Type[0] { });
            if (ci == null)
            {
                throw new System.FormatException(String.Format("{0} has not a public constructor with 0 parameters.", Type.Name));
            }
        }
        /// <summary>
        /// All three keys must exist, because the save and load code increments and reads them by
        /// key.
        /// </summary>
        private void InitialContentLengths()
        {
            contentLengths.Clear();
            contentLengths.Add(CollectionLengthDescription.Enumerable, 0);
            contentLengths.Add(CollectionLengthDescription.Properties, 0);
            contentLengths.Add(CollectionLengthDescription.Fields, 0);
        }

        /// <summary>
        /// Adds one child per item in enumeration order. The Enumerable flag is set even for an
        /// empty collection, so BuildContent still runs the filler with zero items.
        /// </summary>
        private void SaveAsEnumerable(BinaryParser p)
        {
            if (!(Value is System.Collections.IEnumerable))
            {
                return;
            }

            System.Collections.IEnumerator gen = (Value as System.Collections.IEnumerable).GetEnumerator();
            gen.Reset();

            ContentDescription |= ValueTypeDescription.Enumerable;

            while (gen.MoveNext())
            {
                ValueContainer cont = new ValueContainer();
                cont.SaveValue(p, gen.Current);
                contentContainers.Add(cont);
                contentLengths[CollectionLengthDescription.Enumerable]++;

                // Set after SaveValue, which does not read it. A false value makes the writer
                // leave out this item's type index, and LoadContent supplies it from
                // ClientEnumType.
                cont.MustSaveType = MustSaveClientEnumType;

                if (DisableSerialisation)
                {
                    cont.DisableSerialisation = true;
                }
            }
        }
        /// <summary>
        /// An iLoadSaveAble value writes its own bytes through Save, so no items or members are
        /// walked for it.
        /// </summary>
        private bool SaveAsLoadSaveAble()
        {
            if (!(Value is iLoadSaveAble))
            {
                return false;
            }
            ContentDescription |= ValueTypeDescription.LoadSaveAble;
            return true;
        }
        private bool SaveAsSerializeAble()
        {
            // Decided before the items and members are walked: a value written whole must not list its inner values as written
            // A value the marshaller cannot take whole has no form of its own, so [NonSerialized] leaves it here as well
            if (Type.IsSerializable && (!DisableSerialisation || IsUnmarshalable))
            {
                // A SerializationException, for example from a non-serializable object inside the
                // graph, discards the bytes and returns false, so the value is walked item by item
                // and member by member instead.
                BinaryFormatter fmtter = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream())
                {
                    try
                    {
                        fmtter.Serialize(ms, Value);
                        BinaryValue = ms.ToArray();
                        ContentDescription |= ValueTypeDescription.SerializeAble;
                        return true;
                    }
                    catch (SerializationException)
                    {
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Creates one child per public property that has a getter and a setter, keyed by the
        /// property name. A KeyValuePair also keeps its read-only properties, which BuildContent
        /// passes to the pair's constructor. Indexers and [IgnoreContent] properties are skipped.
        /// </summary>
        private void SaveAsProperties(BinaryParser p)
        {
            PropertyInfo[] pis = Type.GetProperties();

            foreach (PropertyInfo pi in pis)
            {
                // && binds tighter than ||, so this reads !CanRead || (!CanWrite &&
                // !IsKeyValuePair).
                if (!pi.CanRead || !pi.CanWrite && !IsKeyValuePair)
                {
                    continue;
                }
                if (pi.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object[] atts = pi.GetCustomAttributes(typeof(IgnoreContentAttribute), true);
                if (atts.Length > 0)
                {
                    continue;
                }

                ValueContainer cont = new ValueContainer();
                atts = pi.GetCustomAttributes(typeof(FixedTypeAttribute), true);

                // Any [FixedType] drops the child's type index. Only an EnumType in the first such
                // attribute also drops the type indexes of the child's items.
                cont.MustSaveType = atts.Length == 0;
                cont.MustSaveClientEnumType = atts.Length == 0 || (atts[0] as FixedTypeAttribute).EnumType == null;

                // Set before SaveValue, so the child's SaveAsSerializeAble already honours
                // [NonSerialized].
                atts = pi.GetCustomAttributes(typeof(System.NonSerializedAttribute), true);
                if (atts.Length > 0)
                {
                    cont.DisableSerialisation = true;
                }

                // Key is assigned after SaveValue, which leaves Key untouched. The loader finds
                // the member by this name.
                cont.SaveValue(p, pi.GetValue(Value, new object[0] { }));
                cont.Key = pi.Name;
                contentContainers.Add(cont);

                contentLengths[CollectionLengthDescription.Properties]++;
            }
            // MultipleContent tells BuildContent to set properties and fields after any items.
            if (contentLengths[CollectionLengthDescription.Properties] > 0)
            {
                ContentDescription |= ValueTypeDescription.MultipleContent;
            }
        }
        /// <summary>
        /// Same handling as for properties, applied to the public fields that Type.GetFields()
        /// returns, with static fields skipped.
        /// </summary>
        private void SaveAsFields(BinaryParser p)
        {
            FieldInfo[] fis = Type.GetFields();

            foreach (FieldInfo fi in fis)
            {
                if (fi.IsStatic)
                {
                    continue;
                }
                object[] atts = fi.GetCustomAttributes(typeof(IgnoreContentAttribute), true);
                if (atts.Length > 0)
                {
                    continue;
                }

                ValueContainer cont = new ValueContainer();
                atts = fi.GetCustomAttributes(typeof(FixedTypeAttribute), true);

                cont.MustSaveType = atts.Length == 0;
                cont.MustSaveClientEnumType = atts.Length == 0 || (atts[0] as FixedTypeAttribute).EnumType == null;

                atts = fi.GetCustomAttributes(typeof(System.NonSerializedAttribute), true);
                if (atts.Length > 0)
                {
                    cont.DisableSerialisation = true;
                }

                cont.SaveValue(p, fi.GetValue(Value));
                cont.Key = fi.Name;
                contentContainers.Add(cont);

                contentLengths[CollectionLengthDescription.Fields]++;
            }
            if (contentLengths[CollectionLengthDescription.Fields] > 0)
            {
                ContentDescription |= ValueTypeDescription.MultipleContent;
            }
        }
        private bool SaveAsNull()
        {
            if (Value == null)
            {
                ContentDescription |= ValueTypeDescription.Null;
                return true;
            }
            else
            {
                return false;
            }
        }
        private void SaveAsString()
        {
            // Set even when the string was also captured by BinaryFormatter; the writer tests
            // String first, so strings go out as text.
            if (Value is String)
            {
                ContentDescription |= ValueTypeDescription.String;
            }
        }


        /// <summary>
        /// Structure marks a value the marshaller can copy as raw bytes. It is written that way
        /// only when no earlier payload flag is set.
        /// </summary>
        private void SaveAsStructure()
        {
            if (IsTidyStructure)
            {
                ContentDescription |= ValueTypeDescription.Structure;
            }
        }
        /// <summary>
        /// True only for a value type that is not a KeyValuePair, an auto-layout type or char, and
        /// whose children, if it was walked member by member, all pass the same test.
        /// </summary>
        public bool IsTidyStructure
        {
            get
            {
                if (Type == null || Type.IsClass || IsKeyValuePair || IsUnmarshalable)
                {
                    return false;
                }

                foreach (ValueContainer cont in contentContainers)
                {
                    if (!cont.IsTidyStructure)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        private bool IsKeyValuePair => Type.IsGenericType && Type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>);
        // The marshaller cannot lay out an enum or DateTime, and narrows a char to one byte
        private bool IsUnmarshalable => Type.IsValueType && (Type.IsAutoLayout || Type == typeof(char));
        /// <summary>
        /// Finds an earlier container holding the very same reference-type object; `!=` on object
        /// compares references. The first holder becomes the source and gets its own list index,
        /// and every later holder reuses that index. An unseen object is appended before its
        /// content is saved, so an object that contains itself is found as well.
        /// </summary>
        private bool IsClassUsed(BinaryParser p)
        {
            if (!Type.IsClass)
            {
                return false;
            }
            foreach (ValueContainer cont in p.UsedValueClasses)
            {
                if (cont.Value != Value)
                {
                    continue;
                }

                if (cont.ContentDescription.HasFlag(ValueTypeDescription.MultipleObjectUse))
                {
                    MultipleIndex = cont.MultipleIndex;
                }
                else
                {
                    MultipleIndex = cont.MultipleIndex = p.UsedValueClasses.IndexOf(cont);
                    cont.ContentDescription |= ValueTypeDescription.MultipleObjectUse;
                    cont.MultipleSource = true;
                }
                ContentDescription |= ValueTypeDescription.MultipleObjectUse;
                return true;
            }
            p.UsedValueClasses.Add(this);
            return false;
        }

        /// <summary>
        /// Shortens an assembly-qualified name. A type from an assembly listed in
        /// p.AlwaysLoadedAssembys keeps only its full name, and each generic argument is shortened
        /// the same way by recursion. Example with assembly A listed: "N`1[[System.Int32, A]], A"
        /// keeps the prefix up to the inner bracket, compresses "System.Int32, A" to
        /// "System.Int32", and appends the tail from the closing bracket, giving
        /// "N`1[[System.Int32]]".
        /// </summary>
        private static string CompressTypeName(BinaryParser p, string longtypename)
        {
            System.Type generictype = Type.GetType(longtypename);
            if (p.AlwaysLoadedAssembys.Contains(generictype.Assembly.GetName().Name))
            {
                longtypename = generictype.FullName;
            }

            int startindex = 0;
            int lastend = 0;
            int depth = 0;
            string result = "";

            // Each generic argument stands in its own brackets at depth 2 and may hold brackets itself
            for (int i = 0; i < longtypename.Length; i++)
            {
                if (longtypename[i] == '[' && ++depth == 2)
                    startindex = i + 1;
                else if (longtypename[i] == ']' && --depth == 1)
                {
                    // The text from the last closing bracket up to the argument start is added,
                    // for example "],[" between two arguments, followed by the compressed
                    // argument.
                    result += longtypename.Substring(lastend, startindex - lastend);
                    result += CompressTypeName(p, longtypename.Substring(startindex, i - startindex));
                    lastend = i;
                }
            }
            result += longtypename.Substring(lastend);

            return result;
        }
        /// <summary>
        /// Reverses CompressTypeName through Type.GetType with a type resolver. A name that carries
        /// an assembly is resolved in it. When several listed assemblies define a name, the first
        /// in AppDomain order wins, and throwOnError true makes an unknown name throw.
        /// </summary>
        private static System.Type ExpandTypeName(BinaryParser p, string typename)
        {
            // A name without assembly is looked up in the AlwaysLoadedAssembys, where CompressTypeName left it out
            return System.Type.GetType(typename, null, (assembly, name, ignoreCase) => assembly != null ? assembly.GetType(name, false, ignoreCase) : AppDomain.CurrentDomain.GetAssemblies()
                .Where((asm) => p.AlwaysLoadedAssembys.Contains(asm.GetName().Name)).Select((asm) => asm.GetType(name, false, ignoreCase)).FirstOrDefault((t) => t != null), true);
        }

        /// <summary>
        /// Classifies a value and builds its child tree, and the first test that matches wins:
        /// null, a repeated object, iLoadSaveAble, BinaryFormatter bytes, or else items, properties
        /// and fields. The String and Structure flags are added in every case but iLoadSaveAble,
        /// and the writer's order of checks decides which payload is actually written.
        /// </summary>
        internal void SaveValue(BinaryParser p, object value)
        {
            Type = value?.GetType();
            TypeName = value == null ? null : CompressTypeName(p, Type.AssemblyQualifiedName);
            if (value != null) CheckCreation();
            Value = value;
            // Reset so that a reused container starts without earlier children, flags or counts.
            contentContainers.Clear();
            ContentDescription = ValueTypeDescription.EmptyObject;
            InitialContentLengths();
            if (!SaveAsNull())
                if (!IsClassUsed(p))
                    if (!SaveAsLoadSaveAble())
                    {
                        if (!SaveAsSerializeAble())
                        {
                            SaveAsEnumerable(p);
                            SaveAsProperties(p);
                            SaveAsFields(p);
                        }
                        SaveAsString();
                        SaveAsStructure();
                    }
        }
        /// <summary>
        /// Walks the whole tree depth-first, so that each container's type name has an index in
        /// p.UsedTypes.
        /// </summary>
        internal void ValidateSerialisation(BinaryParser p)
        {
            // Fixed types are listed too: the loader looks up their index by name
            SetType(p);

            foreach (ValueContainer cont in contentContainers)
            {
                cont.ValidateSerialisation(p);
            }
        }
        /// <summary>
        /// Writes an Int32 byte count and then the bytes in p.StringEncoding; null is written as
        /// -1, which no real length can be. LoadString must see the same encoding, and any unlisted
        /// format falls back to Encoding.Default on both sides.
        /// </summary>
        internal static void SaveString(BinaryParser p, BinaryWriter w, string String)
        {
            if (String == null)
            {
                w.Write(-1);
            }
            else
            {
                byte[] bits = new byte[0];
                switch (p.StringEncoding)
                {
                    case StringSaveFormat.ASCII:
                        bits = System.Text.Encoding.ASCII.GetBytes(String);
                        break;
                    case StringSaveFormat.BigEndianUnicode:
                        bits = System.Text.Encoding.BigEndianUnicode.GetBytes(String);
                        break;
                    case StringSaveFormat.Unicode:
                        bits = System.Text.Encoding.Unicode.GetBytes(String);
                        break;
                    case StringSaveFormat.UTF32:
                        bits = System.Text.Encoding.UTF32.GetBytes(String);
                        break;
                    case StringSaveFormat.UTF7:
                        bits = System.Text.Encoding.UTF7.GetBytes(String);
                        break;
                    case StringSaveFormat.UTF8:
                        bits = System.Text.Encoding.UTF8.GetBytes(String);
                        break;
                    default:
                        bits = System.Text.Encoding.Default.GetBytes(String);
                        break;
                }
                // The count is in bytes, not characters: "ab" in UTF32 gives 8.
                w.Write(bits.Length);
                w.Write(bits);
            }
        }
        /// <summary>
        /// Header layout: the key string, one byte of flags, then an Int32 type index unless the
        /// member's type is fixed.
        /// </summary>
        private void SaveHeader(BinaryParser p, BinaryWriter w)
        {
            // The key comes first, so that the loader finds a [FixedType] member before it would read the type index
            SaveString(p, w, Key);

            // Only the low 8 bits of the flags are written, and LoadHeader casts the byte back.
            w.Write((byte)ContentDescription);

            if (MustSaveType)
            {
                // Registers the type here as well, so the index is valid even if
                // ValidateSerialisation did not reach this container.
                SetType(p);
                w.Write(TypeIndex);
            }
        }
        /// <summary>
        /// Writes the length in WriteComp form and then the bytes from Save; LoadAsLoadSaveAble
        /// reads the same pair.
        /// </summary>
        private void SaveAsLoadSaveAble(BinaryParser p, BinaryWriter w)
        {
            byte[] rawbits = (Value as UseFullFunctions.Misc.iLoadSaveAble).Save();
            w.WriteComp(rawbits.Length);
            w.Write(rawbits);
        }
        private void SaveAsString(BinaryParser p, BinaryWriter w)
        {
            SaveString(p, w, Value.ToString());
        }
        /// <summary>
        /// Writes the bytes captured in SaveValue, length first, in the form LoadAsSerializeAble
        /// reads.
        /// </summary>
        private void SaveAsSerializeAble(BinaryParser p, BinaryWriter w)
        {
            byte[] bits = BinaryValue as byte[];
            w.WriteComp(bits.Length);
            w.Write(bits);
        }
        /// <summary>
        /// Copies the value's unmanaged layout. The Marshal.SizeOf bytes are laid into a temporary
        /// HGlobal buffer by StructureToPtr, copied into a managed array, and the buffer is freed;
        /// then the size and the bytes are written.
        /// </summary>
        private void SaveAsStructure(BinaryParser p, BinaryWriter w)
        {
            int Size = Marshal.SizeOf(Value);
            byte[] bits = new byte[Size];
            IntPtr Buffer = Marshal.AllocHGlobal(Size);
            Marshal.StructureToPtr(Value, Buffer, false);
            Marshal.Copy(Buffer, bits, 0, Size);
            Marshal.FreeHGlobal(Buffer);
            w.WriteComp(Size);
            w.Write(bits);
        }
        /// <summary>
        /// The counts go out as Enumerable, Fields, Properties and then the total, while the
        /// children stand in list order as items, properties, fields. LoadContent reads the counts
        /// in this same order and rebuilds the ranges from them.
        /// </summary>
        private void SaveContent(BinaryParser p, BinaryWriter w)
        {
            w.WriteComp(ContentLengths[CollectionLengthDescription.Enumerable]);
            w.WriteComp(ContentLengths[CollectionLengthDescription.Fields]);
            w.WriteComp(ContentLengths[CollectionLengthDescription.Properties]);

            w.WriteComp(contentContainers.Count);

            for (int i = 0; i < contentContainers.Count; i++)
            {
                contentContainers[i].SaveValueToStream(p, w);
            }
        }
        /// <summary>
        /// Example: a saver list [A, B, C, D] in which B and D are sources. A repeat of D has
        /// MultipleIndex 3 and writes 1, the single source B before it, which is D's index in the
        /// loader's list.
        /// </summary>
        private void SaveMultiple(BinaryParser p, BinaryWriter w)
        {
            // The loader counts only the sources, in the order they stand in the stream
            w.WriteComp(p.UsedValueClasses.Take(MultipleIndex).Count((c) => c.MultipleSource));
        }

        /// <summary>
        /// Writes the header and then at most one payload. Null writes nothing more, and a repeat
        /// writes only its multiple index. Otherwise the payload is the first set flag of
        /// iLoadSaveAble, String, SerializeAble and Structure, or else the children. A source
        /// writes its multiple index before its payload.
        /// </summary>
        internal void SaveValueToStream(BinaryParser p, BinaryWriter w)
        {
            SaveHeader(p, w);

            if (ContentDescription.HasFlag(ValueTypeDescription.Null))
            {
                return;
            }

            if (ContentDescription.HasFlag(ValueTypeDescription.MultipleObjectUse))
            {
                SaveMultiple(p, w);
                if (!MultipleSource)
                {
                    return;
                }

            }
            if (ContentDescription.HasFlag(ValueTypeDescription.LoadSaveAble))
                SaveAsLoadSaveAble(p, w);
            else if (ContentDescription.HasFlag(ValueTypeDescription.String))
                SaveAsString(p, w);
            else if (ContentDescription.HasFlag(ValueTypeDescription.SerializeAble))
            {
                SaveAsSerializeAble(p, w);
            }
            else if (ContentDescription.HasFlag(ValueTypeDescription.Structure))
                SaveAsStructure(p, w);
            else
            {
                SaveContent(p, w);
            }


        }


        /// <summary>
        /// Reuses the index of an equal name or appends a new one: with ["A"] and TypeName "B",
        /// TypeIndex becomes 1 and the list becomes ["A", "B"].
        /// </summary>
        private void SetType(BinaryParser p)
        {
            TypeIndex = p.UsedTypes.IndexOf(TypeName);
            if (TypeIndex == -1)
            {
                TypeIndex = p.UsedTypes.Count;
                p.UsedTypes.Add(TypeName);
            }
        }
        /// <summary>
        /// LoadContent passes includeType false, so it can decide from [FixedType] attributes
        /// whether a type index follows the flags byte.
        /// </summary>
        private void LoadHeader(BinaryParser p, BinaryReader r, bool includeType = true)
        {
            Key = LoadString(p, r);

            ContentDescription = (ValueTypeDescription)r.ReadByte();

            if (MustSaveType && includeType)
            {
                TypeIndex = r.ReadInt32();
            }
        }
        /// <summary>
        /// Mirrors SaveString: -1 gives null, and any other value is a byte count decoded with the
        /// same encoding choice.
        /// </summary>
        internal static string LoadString(BinaryParser p, BinaryReader r)
        {
            int length = r.ReadInt32();
            if (length == -1)
            {
                return null;
            }
            else
            {
                byte[] bits = r.ReadBytes(length);
                switch (p.StringEncoding)
                {
                    case StringSaveFormat.ASCII:
                        return System.Text.Encoding.ASCII.GetString(bits);
                    case StringSaveFormat.BigEndianUnicode:
                        return System.Text.Encoding.BigEndianUnicode.GetString(bits);
                    case StringSaveFormat.Unicode:
                        return System.Text.Encoding.Unicode.GetString(bits);
                    case StringSaveFormat.UTF32:
                        return System.Text.Encoding.UTF32.GetString(bits);
                    case StringSaveFormat.UTF7:
                        return System.Text.Encoding.UTF7.GetString(bits);
                    case StringSaveFormat.UTF8:
                        return System.Text.Encoding.UTF8.GetString(bits);
                }
                return System.Text.Encoding.Default.GetString(bits);
            }
        }

        /// <summary>
        /// The loader's list holds only sources. An index equal to its count means this container
        /// is the next source, so it is appended and its payload follows. A smaller index refers
        /// back to a source already read, and no payload follows.
        /// </summary>
        private bool LoadMultipleUse(BinaryParser p, BinaryReader r)
        {
            MultipleIndex = r.ReadCompInt32();

            if (p.UsedValueClasses.Count <= MultipleIndex)
            {
                p.UsedValueClasses.Add(this);
                return (MultipleSource = true);
            }
            return (MultipleSource = false);
        }
        /// <summary>
        /// Creates the object with a parameterless constructor of the recorded type and lets it
        /// read its own bytes.
        /// </summary>
        private void LoadAsLoadSaveAble(BinaryParser p, BinaryReader r)
        {
            byte[] bits = r.ReadBytes(r.ReadCompInt32());
            System.Type t = ExpandTypeName(p, p.UsedTypes[TypeIndex]);
            iLoadSaveAble ls = Activator.CreateInstance(t) as iLoadSaveAble;
            ls.Load(bits);
            Value = ls;
        }
        private void LoadAsString(BinaryParser p, BinaryReader r)
        {
            Value = LoadString(p, r);
        }
        /// <summary>
        /// Reverses SaveAsStructure: the bytes go into a temporary HGlobal buffer, and
        /// PtrToStructure builds a boxed value of the recorded type.
        /// </summary>
        private void LoadAsStructure(BinaryParser p, BinaryReader r)
        {
            int size = r.ReadCompInt32();
            byte[] bits = r.ReadBytes(size);
            IntPtr Buffer = Marshal.AllocHGlobal(size);
            Type t = ExpandTypeName(p, p.UsedTypes[TypeIndex]);
            Marshal.Copy(bits, 0, Buffer, size);
            Value = Marshal.PtrToStructure(Buffer, t);
            Marshal.FreeHGlobal(Buffer);
        }
        /// <summary>
        /// BinaryFormatter reads the object's type from its own data, not from TypeIndex.
        /// </summary>
        private void LoadAsSerializeAble(BinaryParser p, BinaryReader r)
        {
            BinaryFormatter fmtter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream(r.ReadBytes(r.ReadCompInt32())))
            {
                Value = fmtter.Deserialize(ms);
            }
        }
        /// <summary>
        /// Reads the counts and then each child: a header without type, then the type index unless
        /// a [FixedType] on the matching member, or this container's EnumType, supplies it. Index
        /// ranges: [0, enumCount) are items, [enumCount, propsCount) properties, [propsCount,
        /// fieldsCount) fields; for example 2 items, 1 property and 3 fields give propsCount 3 and
        /// fieldsCount 6.
        /// </summary>
        private void LoadContent(BinaryParser p, BinaryReader r)
        {
            contentLengths[CollectionLengthDescription.Enumerable] = r.ReadCompInt32();
            contentLengths[CollectionLengthDescription.Fields] = r.ReadCompInt32();
            contentLengths[CollectionLengthDescription.Properties] = r.ReadCompInt32();

            int count = r.ReadCompInt32();
            int enumCount = contentLengths[CollectionLengthDescription.Enumerable];
            int propsCount = enumCount + contentLengths[CollectionLengthDescription.Properties];
            int fieldsCount = propsCount + contentLengths[CollectionLengthDescription.Fields];

            for (int i = 0; i < count; i++)
            {
                ValueContainer cont = new ValueContainer();
                cont.LoadHeader(p, r, false);

                if (i < enumCount)
                {
                    cont.MustSaveType = MustSaveClientEnumType;

                    if (!cont.MustSaveType)
                    {
                        // Looks up the item type's index by the same compressed name form the
                        // saver stored.
                        string name = CompressTypeName(p, ClientEnumType.AssemblyQualifiedName);
                        cont.TypeIndex = p.UsedTypes.IndexOf(name);
                    }
                }
                else if (i >= propsCount && i < fieldsCount)
                {
                    // The field is found by the Key read from the header, so field names must
                    // match between save and load.
                    FieldInfo fi = Type.GetField(cont.Key);

                    object[] anns = fi.GetCustomAttributes(typeof(FixedTypeAttribute), true);
                    if (anns.Length>0)
                    {
                        FixedTypeAttribute fixtype = anns[0] as FixedTypeAttribute;
                        // A [FixedType] without a type means the member's declared type.
                        Type ty = fixtype.Type == null ? fi.FieldType : fixtype.Type;
                        string name = CompressTypeName(p, ty.AssemblyQualifiedName);

                        Type enumty = fixtype.EnumType;

                        cont.TypeIndex = p.UsedTypes.IndexOf(name);
                        cont.ClientEnumType = enumty;

                        cont.MustSaveType = ty == null;
                        cont.MustSaveClientEnumType = enumty == null;
                    }
                }
                else if (i < propsCount)
                {
                    PropertyInfo pi = Type.GetProperty(cont.Key);

                    object[] anns = pi.GetCustomAttributes(typeof(FixedTypeAttribute), true);
                    if (anns.Length > 0)
                    {
                        FixedTypeAttribute fixtype = anns[0] as FixedTypeAttribute;
                        Type ty = fixtype.Type == null ? pi.PropertyType : fixtype.Type;
                        string name = CompressTypeName(p, ty.AssemblyQualifiedName);

                        Type enumty = fixtype.EnumType;

                        cont.TypeIndex = p.UsedTypes.IndexOf(name);
                        cont.ClientEnumType = enumty;
                        cont.MustSaveType = ty == null;
                        cont.MustSaveClientEnumType = enumty == null;
                    }
                }
                // The type index follows the header only when nothing above supplied it.
                if (cont.MustSaveType)
                    cont.TypeIndex = r.ReadInt32();

                // The header has already been read, so the child continues with its payload.
                cont.LoadValueFromStream(p, r, false);
                contentContainers.Add(cont);
            }
        }

        /// <summary>
        /// Reads one container and its subtree. Walked content stays as child containers, and
        /// BuildValue creates those objects afterwards.
        /// </summary>
        internal void LoadValueFromStream(BinaryParser p, BinaryReader r, bool readheader = true)
        {
            if (readheader)
                LoadHeader(p, r);

            // Counts are reset here because LoadContent assigns them by key.
            InitialContentLengths();

            if (ContentDescription.HasFlag(ValueTypeDescription.Null))
            {
                return;
            }

            // Null returns above, before TypeIndex is used; every other value maps its index back
            // to a name and a Type.
            TypeName = p.UsedTypes[TypeIndex];

            Type = ExpandTypeName(p, TypeName);

            if (ContentDescription.HasFlag(ValueTypeDescription.MultipleObjectUse))
                if (!LoadMultipleUse(p, r))
                {
                    // A repeat carries no payload; BuildValue takes the source's object instead.
                    return;
                }
            if (ContentDescription.HasFlag(ValueTypeDescription.LoadSaveAble))
                LoadAsLoadSaveAble(p, r);
            else if (ContentDescription.HasFlag(ValueTypeDescription.String))
                LoadAsString(p, r);
            else if (ContentDescription.HasFlag(ValueTypeDescription.SerializeAble))
                LoadAsSerializeAble(p, r);
            else if (ContentDescription.HasFlag(ValueTypeDescription.Structure))
                LoadAsStructure(p, r);
            else
            {
                LoadContent(p, r);
            }
        }


        /// <summary>
        /// Stores the built object in Value, so the parent, and any repeat built later, get the
        /// same instance.
        /// </summary>
        internal object BuildValue(BinaryParser p)
        {
            return (Value = _BuildValue(p));
        }
        /// <summary>
        /// Payload kinds became objects while loading, so only walked content is created here. A
        /// repeat returns whatever its source holds in Value at that moment.
        /// </summary>
        private object _BuildValue(BinaryParser p)
        {
            if (ContentDescription.HasFlag(ValueTypeDescription.Null))
            {
                return null;
            }
            else if (ContentDescription.HasFlag(ValueTypeDescription.MultipleObjectUse))
                if (!MultipleSource)
                {
                    return p.UsedValueClasses[MultipleIndex].Value;
                }
            if (ContentDescription.HasFlag(ValueTypeDescription.LoadSaveAble))
            {
                return Value;
            }
            else if (ContentDescription.HasFlag(ValueTypeDescription.String))
            {
                return Value;
            }
            else if (ContentDescription.HasFlag(ValueTypeDescription.Structure))
            {
                return Value;
            }
            else if (ContentDescription.HasFlag(ValueTypeDescription.SerializeAble))
            {
                return Value;
            }
            else
            {
                BuildContent(p);
                return Value;
            }
        }
        /// <summary>
        /// Value is assigned before any children are built, so a child that refers back to this
        /// object gets this instance.
        /// </summary>
        private void BuildContent(BinaryParser p)
        {
            if (IsKeyValuePair)
            {
                // Key and Value are read-only: the pair is built with its (key, value) constructor
                Value = Activator.CreateInstance(Type, contentContainers.Select((c) => c.BuildValue(p)).ToArray());
                return;
            }
            int enumcount = contentLengths[CollectionLengthDescription.Enumerable];
            // An array is created with the item count, because ArrayFiller copies into an existing
            // array.
            Value = Type.IsArray ? Array.CreateInstance(Type.GetElementType(), enumcount) : Activator.CreateInstance(Type);
            int fieldscount = contentLengths[CollectionLengthDescription.Fields];
            int propscount = contentLengths[CollectionLengthDescription.Properties];

            if (ContentDescription.HasFlag(ValueTypeDescription.Enumerable))
            {
                // Takes the first p.EnumerableFiller entry whose key type is assignable from this
                // type, so entry order decides between matching interfaces; no match makes First
                // throw.
                KeyValuePair<Type, Type> fillerpair = p.EnumerableFiller.First((kvp) => kvp.Key.IsAssignableFrom(Type));

                object fillerobj = Activator.CreateInstance(fillerpair.Value);
                List<object> containers = new List<object>();

                for (int i = 0; i < enumcount; i++)
                    containers.Add(contentContainers[i].BuildValue(p));

                // FillEnumerable is called by reflection, and its return value replaces Value.
                Value =
                    fillerpair.Value.GetMethod("FillEnumerable").Invoke(fillerobj, new object[2] { Value, containers.ToArray() });
            }


            if (ContentDescription.HasFlag(ValueTypeDescription.MultipleContent))
            {
                // Properties and then fields are taken from the ranges SaveContent wrote, each
                // looked up by Key and set. On a struct this changes the boxed copy held in Value.
                for (int i = enumcount; i < enumcount + propscount; i++)
                {
                    ValueContainer cnt = contentContainers[i];
                    PropertyInfo pi = Type.GetProperty(cnt.Key);
                    pi.SetValue(Value, cnt.BuildValue(p), null);
                }

                for (int i = enumcount + propscount; i < enumcount + propscount + fieldscount; i++)
                {
                    ValueContainer cnt = contentContainers[i];
                    FieldInfo fi = Type.GetField(cnt.Key);
                    fi.SetValue(Value, cnt.BuildValue(p));
                }
            }
        }
    }
}
