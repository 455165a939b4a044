using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.IO;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public class BinaryParser
    {
        internal int MultipleCount;

        /// <summary>
        /// Create a new instance of BinaryParser
        /// </summary>
        public BinaryParser()
        {
            //Default values
            AlwaysLoadedAssembys = new List<string>();
            AlwaysLoadedAssembys.Add("mscorlib");
            AlwaysLoadedAssembys.Add(Assembly.GetAssembly(this.GetType()).GetName().Name);
            StringEncoding = StringSaveFormat.Default;
            Value = null;
            UsedTypes = new List<string>();
            UsedValueClasses = new List<ValueContainer>();
            MultipleCount = 0;

            //Enumerable fillers
            EnumerableFiller = new Dictionary<Type, Type>();
            EnumerableFiller.Add(typeof(Array), typeof(ArrayFiller));
            EnumerableFiller.Add(typeof(IList), typeof(IListFiller));
            EnumerableFiller.Add(typeof(IDictionary), typeof(IDictionaryFiller));
        }

        /// <summary>
        /// Clear BinaryParser
        /// </summary>
        public void Clear()
        {
            Value = null;
            UsedTypes.Clear();
            UsedValueClasses.Clear();
            MultipleCount = 0;
        }

        /// <summary>
        /// Defines how should this BinaryParser load and save strings
        /// </summary>
        [FixedType]
        public StringSaveFormat StringEncoding
        {
            get;
            set;
        }

        /// <summary>
        /// Container that have self value, assembly name, and other usefull data to define the type of the serialized object
        /// </summary>
        [IgnoreContent]
        [FixedType]
        public ValueContainer Value
        {
            get;
            private set;
        }

        /// <summary>
        /// Defines a type of a list of supported enumerables and defines which filler provider to use for the specified type
        /// </summary>
        public Dictionary<Type, Type> EnumerableFiller
        {
            get;
            private set;
        }

        /// <summary>
        /// types used on Value and child values
        /// </summary>
        internal List<string> UsedTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Defines a list of assemblys that will be always included on the serialization, mscorlib and UseFullFunctions are always included.
        /// </summary>
        public List<string> AlwaysLoadedAssembys
        {
            get;
            private set;
        }

        /// <summary>
        /// Container that contains the serialized value of Value and child values
        /// </summary>
        internal List<ValueContainer> UsedValueClasses
        {
            get;
            private set;
        }

        /// <summary>
        /// Add a new assembly at the AlwaysLoadedAssembys
        /// </summary>
        /// <param name="type">type of the assembly</param>
        public void AddLoadedAssembly(Type type)
        {
            string AssemblyName = type.Assembly.GetName().Name;
            if (!AlwaysLoadedAssembys.Contains(AssemblyName)) AlwaysLoadedAssembys.Add(AssemblyName);
        }

        /// <summary>
        /// Saves a value with the loaded informations
        /// </summary>
        /// <param name="Value">value to save</param>
        public void SetValue(object Value)
        {
            Clear();
            UsedValueClasses = new List<ValueContainer>();
            MultipleCount = 0;

            ValueContainer container = new ValueContainer();
            container.SaveValue(this, Value);
            this.Value = container;
        }

        /// <summary>
        /// Get the loaded value using the loaded informations
        /// </summary>
        public object GetValue()
        {
            if (Value == null) throw new InvalidOperationException("BinaryParser.Value is not defined");
            return Value.BuildValue(this);
        }

        /// <summary>
        /// Save the value of this BinaryParser on a Stream
        /// </summary>
        /// <param name="targetStream">target Stream that will contain the value</param>
        public void SaveValue(Stream targetStream)
        {
            if (targetStream == null) throw new ArgumentNullException("targetStream");
            if (!targetStream.CanWrite) throw new IOException("Cannot write on targetStream");
            if (Value == null) throw new InvalidOperationException("BinaryParser.Value is not defined");

            BinaryWriter writer = new BinaryWriter(targetStream);
            UsedTypes = new List<string>();
            Value.ValidateSerialisation(this);

            writer.Write(UsedTypes.Count);
            for (int I = 0; I < UsedTypes.Count; I++) ValueContainer.SaveString(this, writer, UsedTypes[I]);
            Value.SaveValueToStream(this, writer);
        }

        /// <summary>
        /// Save the value of this BinaryParser on a file
        /// </summary>
        /// <param name="path">target file that will contain the value</param>
        public void SaveValue(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate))
            {
                SaveValue(stream);
                stream.SetLength(stream.Position);
            }
        }

        /// <summary>
        /// Load the value of a specified Stream
        /// </summary>
        /// <param name="targetStream">Stream that contains the value</param>
        public void LoadValue(Stream targetStream)
        {
            if (targetStream == null) throw new ArgumentNullException("targetStream");
            if (!targetStream.CanRead) throw new IOException("Cannot read on targetStream");

            Clear();
            BinaryReader reader = new BinaryReader(targetStream);
            int Count = reader.ReadInt32();
            for (int I = 0; I < Count; I++) UsedTypes.Add(ValueContainer.LoadString(this, reader));

            Value = new ValueContainer();
            Value.LoadValueFromStream(this, reader, true);
        }

        /// <summary>
        /// Load the value of a specified file
        /// </summary>
        /// <param name="path">file that contains the value</param>
        public void LoadValue(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                stream.Position = 0;
                LoadValue(stream);
            }
        }
    }
}
