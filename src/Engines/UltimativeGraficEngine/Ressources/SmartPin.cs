/*
 * A pair of 32-bit ids that can be packed into one 64-bit value and unpacked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Ressources
{
    public class SmartPin
    {
        private int id1, id2;

        public int Id1
        {
            get { return id1; }
            set { id1 = value; }
        }

        public int Id2
        {
            get { return id2; }
            set { id2 = value; }
        }

        /// <summary>
        /// The bytes of id1 come first, then those of id2, in the machine's byte order. On a
        /// little-endian machine, id1 = 1 and id2 = 2 give 0x0000000200000001. The ulong
        /// constructor reads the bytes back in the same order, so the round trip holds on one
        /// machine.
        /// </summary>
        public ulong LongId
        {
            get
            {
                List<byte> bytes = new List<byte>();
                bytes.AddRange(BitConverter.GetBytes(id1));
                bytes.AddRange(BitConverter.GetBytes(id2));
                return BitConverter.ToUInt64(bytes.ToArray(), 0);
            }
        }

        public SmartPin(int id1, int id2)
        {
            this.id1 = id1;
            this.id2 = id2;
        }

        public SmartPin(ulong longId)
        {
            byte[] bytes = BitConverter.GetBytes(longId);
            id1 = BitConverter.ToInt32(bytes, 0);
            id2 = BitConverter.ToInt32(bytes, 4);
        }
    }
}
