/*
 * Packs strings into a bit stream in which each character is stored as its 1-based position in a
 * shared character list, and 0 marks the end of the string. AddString builds the list. The list is
 * written and read with SaveCodePageHeader and LoadCodePageHeader, so the sender and the receiver
 * hold the same table. SaveString and LoadString must both run with that same table, because
 * UsedBits, the width of every stored position, depends on the table's length.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public sealed class CodePageCompressor
    {
        #region Properties

        /// <summary>
        /// The value 0 ends a string; a character found in the table is stored as its index plus
        /// one, so it never takes this value.
        /// </summary>
        private const int ENDCHARNUM = 0;

        private Encoding defaultEncoding;
        /// <summary>
        /// Order matters: the character at index i is stored as i + 1, so reordering or removing
        /// entries changes what already-saved data decodes to.
        /// </summary>
        private List<char> codePage;

        public CodePageCompressor()
        {
            this.CodePage = new List<char>();
            this.defaultEncoding = Encoding.Default;
        }

        public List<char> CodePage
        {
            get { return this.codePage; }
            private set { this.codePage = value; }
        }

        #endregion
        #region CodePage-Methods

        /// <summary>
        /// Appends characters in the order first seen and skips ones already present, so existing
        /// positions never shift; a null text throws on ToCharArray.
        /// </summary>
        public void AddString(String text)
        {
            var chars = text.ToCharArray();
            char c;

            for (int i = 0; i < chars.Length; i++)
            {
                c = chars[i];
                if (!this.CodePage.Contains(c))
                    this.CodePage.Add(c);
            }
        }

        #endregion
        #region Used

        /// <summary>
        /// Returns the complete CodePage length: the number of items in the codepage list plus one is returned.
        /// </summary>
        public int CompleteCodePageEntries
        {
            get
            {
                // One extra slot is counted for the end-of-string value 0.
                return this.CodePage.Count + 1;
            }
        }

        /// <summary>
        /// Returns the minimum number of bits used to determin a codepage position
        /// </summary>
        public int UsedBits
        {
            get
            {
                // Counts the right shifts needed to reach zero, which gives the bit length of the
                // entry count: 5 characters give 6 entries (binary 110), so 3 bits. An empty table
                // gives 1 entry and 1 bit.
                int bits = 0;
                int count = this.CompleteCodePageEntries;
                while (count != 0)
                {
                    count = count >> 1;
                    bits++;
                }

                return bits;
            }
        }

        /// <summary>
        /// Returns or sets the default encoding for reading an writeing.
        /// </summary>
        public Encoding DefaultEncoding
        {
            get
            {
                return this.defaultEncoding;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                this.defaultEncoding = value;
            }
        }

        #endregion
        #region Load/Save

        public void SaveCodePageHeader(Stream target)
        {
            this.SaveCodePageHeader(target, this.DefaultEncoding);
        }

        public void LoadCodePageHeader(Stream source)
        {
            this.LoadCodePageHeader(source, this.DefaultEncoding);
        }

        public void SaveCodePageHeader(Stream target, Encoding encoding)
        {
            var writer = new BinaryWriter(target);
            // Every character gets a fixed-width slot of the encoding's maximum size for one
            // character, so the loader can read equal-sized blocks; both sides must pass the same
            // encoding.
            var byteCount = encoding.GetMaxByteCount(1);

            var chars = this.CodePage.ToArray();
            // The count is written with WriteComp and read back with ReadCompInt32, so the two
            // must stay paired.
            writer.WriteComp(chars.Length); // save the count of chars in the codepage.
            for (int i = 0; i < chars.Length; i++)
            {
                // A fresh zeroed buffer per character leaves any unused slot bytes as zero.
                var bytes = new byte[byteCount];
                encoding.GetBytes(new char[] { chars[i] }, 0, 1, bytes, 0);
                writer.Write(bytes);
            }
        }

        public void LoadCodePageHeader(Stream source, Encoding encoding)
        {
            var reader = new BinaryReader(source);
            var byteCount = encoding.GetMaxByteCount(1);

            var count = reader.ReadCompInt32(); // read the count of chars in the codepage.
            this.CodePage.Clear();
            for (int i = 0; i < count; i++)
            {
                // Decodes one fixed-size slot and keeps only the first resulting character.
                this.CodePage.Add(encoding.GetChars(reader.ReadBytes(byteCount))[0]);
            }
        }

        public void SaveString(Stream target, String text)
        {
            var writer = new BinaryWriter(target);

            byte b = 0; // actual byte data
            int shift = 0; // bit place in bits to save
            var ubits = this.UsedBits; // total number of bits used to save a string position
            // The loop runs one step past the last character so that the end value 0 is written.
            for (int i = 0; i <= text.Length; i++)
            {
                var position = i < text.Length ? this.CodePage.IndexOf(text[i]) + 1 : CodePageCompressor.ENDCHARNUM; // get codepage position (null is end of string)
                for (int x = 0; x < ubits; x++)
                {
                    int bit = (position >> x) & 1; // get bit x
                    bit <<= shift; // shift to bit to save in 
                    b |= (byte)bit; // write bit
                    shift++;
                    // Values are packed without byte alignment, so one position can span two
                    // bytes.
                    if (shift == 8)
                    {
                        writer.Write(b);
                        shift = 0;
                        b = 0;
                    }
                }
            }
            // The final partial byte is written with its unused high bits left as zero.
            if (shift != 0) // save last and semi/incomplete byte
                writer.Write(b);
        }

        public String LoadString(Stream source)
        {
            var reader = new BinaryReader(source);

            String rvalue = "";

            // The first byte is read before decoding starts, and each later byte only when its
            // first bit is needed, so no byte past the string is read.
            var b = reader.ReadByte();
            int shift = 0;
            var ubits = this.UsedBits; // total number of bits used to save a string position
            while (true) // read a single char
            {
                int position = 0;
                int mul = 1;
                for (int i = 0; i < ubits; i++)
                {
                    if (shift == 8)
                    {
                        shift = 0;
                        b = reader.ReadByte();
                    }
                    // Bits are taken from each byte starting at bit 0.
                    var mask = 1 << shift; // gets the value which indicates the bit to read
                    if ((b & mask) != 0) // reads the current bit
                        position = position | mul; // if the bit is true the bit is saved
                    shift++;
                    // The value is built from its lowest bit upward: with 3 bits and bits read as
                    // 1, 0, 1, position becomes 1 + 4 = 5.
                    mul = mul << 1; // shift the unit
                }

                // The result is built only up to the end value; any other value v maps back to
                // CodePage[v - 1].
                if (position == CodePageCompressor.ENDCHARNUM) // char null means end of stream
                    return rvalue;
                else
                    rvalue += this.CodePage[position - 1];
            }
        }

        #endregion
    }
}
