/*
 * A key line Name=Value of an options file, also used for the attributes of a group header.
 * ValueText holds the value exactly as the file holds it. The typed constructors write a value in
 * that form (invariant culture) and the Get methods read it back. A ';' in a text value is written
 * as "\;", because GroupParser splits the attributes on each ';' not preceded by a backslash;
 * GetString turns it back into ';'.
 */
using System;
using System.Globalization;

namespace UseFullFunctions.Integration.Options
{
    /// <summary>
    /// Represents a key with a name and a value
    /// </summary>
    public class OptionsKey : OptionsStreamPart
    {
        /// <summary>
        /// The name of the key
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// The value as written in the file
        /// </summary>
        public string ValueText { get; private set; }

        /// <summary>
        /// Creates a key from a value text
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="valueText">The value text</param>
        /// <param name="raw">If true, the text is taken as written in a file; otherwise it is a plain text whose ';' are escaped</param>
        public OptionsKey(string name, string valueText, bool raw)
        {
            Name = name;
            ValueText = raw ? valueText : valueText?.Replace(";", "\\;");
        }
        /// <summary>Creates a key holding a text</summary>
        public OptionsKey(string name, string value) : this(name, value, false) { }
        /// <summary>Creates a key holding a boxed value, for example an enum value, in its invariant text form</summary>
        public OptionsKey(string name, object value) : this(name, Convert.ToString(value, CultureInfo.InvariantCulture)) { }
        /// <summary>Creates a key holding a character</summary>
        public OptionsKey(string name, char value) : this(name, value.ToString()) { }
        /// <summary>Creates a key holding a byte</summary>
        public OptionsKey(string name, byte value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a signed byte</summary>
        public OptionsKey(string name, sbyte value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a short</summary>
        public OptionsKey(string name, short value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding an unsigned short</summary>
        public OptionsKey(string name, ushort value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding an int</summary>
        public OptionsKey(string name, int value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding an unsigned int</summary>
        public OptionsKey(string name, uint value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a long</summary>
        public OptionsKey(string name, long value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding an unsigned long</summary>
        public OptionsKey(string name, ulong value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a float, written so that it reads back to the same value</summary>
        public OptionsKey(string name, float value) : this(name, value.ToString("R", CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a double, written so that it reads back to the same value</summary>
        public OptionsKey(string name, double value) : this(name, value.ToString("R", CultureInfo.InvariantCulture), true) { }
        /// <summary>Creates a key holding a decimal</summary>
        public OptionsKey(string name, decimal value) : this(name, value.ToString(CultureInfo.InvariantCulture), true) { }
        /// <summary>
        /// Creates a key holding bytes
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="value">The bytes</param>
        /// <param name="option">The text form of the bytes</param>
        public OptionsKey(string name, byte[] value, BinaryParseOption option) : this(name, BitConverter.ToString(value).Replace("-", ""), true) { }

        /// <summary>Reads the value as text, with each "\;" turned back into ';'</summary>
        public string GetString() { return ValueText.Replace("\\;", ";"); }
        /// <summary>Reads the value as a bool (True or False)</summary>
        public bool GetBool() { return bool.Parse(ValueText); }
        /// <summary>Reads the value as a single character</summary>
        public char GetChar() { return char.Parse(GetString()); }
        /// <summary>Reads the value as a byte</summary>
        public byte GetByte() { return byte.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a signed byte</summary>
        public sbyte GetSByte() { return sbyte.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a short</summary>
        public short GetInt16() { return short.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as an unsigned short</summary>
        public ushort GetUInt16() { return ushort.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as an int</summary>
        public int GetInt32() { return int.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as an unsigned int</summary>
        public uint GetUInt32() { return uint.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a long</summary>
        public long GetInt64() { return long.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as an unsigned long</summary>
        public ulong GetUInt64() { return ulong.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a float</summary>
        public float GetFloat() { return float.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a double</summary>
        public double GetDouble() { return double.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a decimal</summary>
        public decimal GetDecimal() { return decimal.Parse(ValueText, CultureInfo.InvariantCulture); }
        /// <summary>Reads the value as a member of the enum T</summary>
        public T GetEnum<T>() { return (T)GetEnum(typeof(T)); }
        /// <summary>Reads the value as a member of the given enum type</summary>
        public object GetEnum(Type enumType) { return Enum.Parse(enumType, GetString()); }
        /// <summary>
        /// Reads the value as bytes
        /// </summary>
        /// <param name="option">The text form the bytes are written in</param>
        /// <returns>The bytes</returns>
        public byte[] GetByteArray(BinaryParseOption option)
        {
            byte[] bytes = new byte[ValueText.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(ValueText.Substring(i * 2, 2), 16);
            return bytes;
        }
        /// <summary>
        /// Creates a string that can be written to a data stream
        /// </summary>
        /// <returns>The line Name=Value, with the name quoted when needed</returns>
        public string ToStreamString()
        {
            return StringFormatter.ValidateNameString(Name) + "=" + ValueText;
        }
    }
}
