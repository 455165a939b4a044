using System.IO;

namespace UseFullFunctions.Engines.BinaryMapper
{
    /// <summary>
    /// Writes and reads an int in 7 bits a byte, the highest bit telling that another byte follows
    /// </summary>
    public static class CompressedInt
    {
        public static void WriteComp(this BinaryWriter w, int value)
        {
            uint v = (uint)value;
            while (v >= 0x80)
            {
                w.Write((byte)(v | 0x80));
                v >>= 7;
            }
            w.Write((byte)v);
        }

        public static int ReadCompInt32(this BinaryReader r)
        {
            uint v = 0;
            byte b;
            int shift = 0;
            do
            {
                b = r.ReadByte();
                v |= (uint)(b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return (int)v;
        }
    }
}
