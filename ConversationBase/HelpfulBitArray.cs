using System;
using System.Linq;
using ProtoBuf;

namespace ConversationBase {
    /// <summary>
    /// BitArray array container that's serializable for 
    /// communication across a network wire, also adapted to add some
    /// helpful information about the array's contents.
    /// </summary>
    [ProtoContract]
    public class HelpfulBitArray {
        private const int BITSPERBYTE = 8;

        #region Construction and creation

        /// <summary>
        /// Default constructor for serialization compatibility.
        /// </summary>
        private HelpfulBitArray() { }

        /// <summary>
        /// Constructor for new instances.
        /// </summary>
        /// <param name="count">Number of bits to track.</param>
        public HelpfulBitArray(int count) {
            Count = count;
            // The storage is rounded up to whole bytes; bits past Count in the last byte are never
            // read by the properties below.
            Data = AlocateByteArray(Count);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Public property for the serializable number of bits in the bit array.
        /// </summary>
        [ProtoMember(501)]
        public int Count { get; private set; }

        /// <summary>
        /// Gets or sets the internal byte array storage.
        /// </summary>
        private byte[] Data { get; set; }

        /// <summary>
        /// Gets or set of the byte-array-converted-to base64 string
        /// which is the serializable data of this class...
        /// it is stored as a string for transport.
        /// </summary>
        [ProtoMember(502)]
        private string DataAsString {
            get {
                // The bytes travel as a base64 string under member 502, with Count under member
                // 501; changing either tag breaks previously serialized data.
                return Convert.ToBase64String(this.Data);
            }
            set {
                byte[] a = Convert.FromBase64String(value);
                Data = a;
            }
        }

        /// <summary>
        /// Gets or sets the bit array test or value at the specified index.
        /// </summary>
        /// <param name="index">The index into the bit array</param>
        public bool this[int index] {
            get {
                return IsBitSet(Data, index);
            }
            set {
                SetBit(Data, index, value);
            }
        }

        /// <summary>
        /// Gets the percent of the array items set to true.
        /// </summary>
        public int PercentTrue {
            get {
                if (Data == null || Count == 0) {
                    return 0;
                }

                int i = 0;
                for (int e = 0; e < Count; e++) {
                    i += IsBitSet(Data, e) ? 1 : 0;
                }

                if (i == 0) {
                    return 0;
                }

                // The result is floored, e.g. 2 of 3 bits set gives 200/3 = 66.
                return Convert.ToInt32(Math.Floor(((double)(i * 100)) / Count));
            }
        }

        /// <summary>
        /// Gets the earliest false value index.
        /// </summary>
        public int EarliestFalse {
            get {
                for (int i = 0; i < Count; ++i) {
                    if (!IsBitSet(Data, i)) {
                        return i;
                    }
                }

                // When every bit is true, Count is returned, which is one past the last valid
                // index.
                return Count;
            }
        }

        /// <summary>
        /// Gets the index of the last true value.
        /// </summary>
        public int LastTrue {
            get {
                for (int i = Count - 1; i >= 0; --i) {
                    if (IsBitSet(Data, i)) {
                        return i;
                    }
                }

                // -1 means no bit is set, and is also returned when Count is 0.
                return -1;
            }
        }

        #endregion

        #region Private routines

        /// <summary>
        /// Builds a byte array large enough to hold "count" bits.
        /// <param name="count">Number of bits to make room for.</param>
        /// <return>The unloaded byte array.</return>
        /// </summary>
        private static byte[] AlocateByteArray(int count) {
            // The length is rounded up, e.g. 10 bits gives 10/8 = 1 with remainder 2, so 2 bytes.
            int len = count / BITSPERBYTE;
            if (count % BITSPERBYTE != 0) {
                len++;
            }
            return new byte[len];
        }

        /// <summary>
        /// Gets the value of a bit from a byte array at the provided bit position.
        /// <param name="bytes">The byte array to check.</param>
        /// <param name="bitpos">The bit to check</param>
        /// <return>The test state of that bit.</return>
        /// </summary>
        private static bool IsBitSet(byte[] bytes, int bitpos) {
            int bytepos = bitpos / BITSPERBYTE;
            byte bit = 1;
            // Bits are stored least significant first within each byte, e.g. bit 10 is byte 1 with
            // mask 1<<2. Serialized data depends on this layout.
            byte shifter = (byte) (bitpos % BITSPERBYTE);

            bit <<= shifter;
            // An index past the last byte throws IndexOutOfRangeException. An index within the
            // last byte but at or above Count is not rejected.
            return (bytes[bytepos] & bit) != 0;
        }

        /// <summary>
        /// Sets a bit of the array to a state.
        /// <param name="bytes">The array to change.</param>
        /// <param name="bitpos">The position of the bit.</param>
        /// <param name="state">The state to change the bit to.</param>
        /// </summary>
        private static void SetBit(byte[] bytes, int bitpos, bool state) {
            // Returns early when the bit already holds the requested state, leaving the byte
            // untouched.
            if (IsBitSet(bytes, bitpos) == state) {
                return;
            }

            int    bytepos = bitpos / BITSPERBYTE;
            byte   bit = 1;
            byte   shifter = (byte) (bitpos % BITSPERBYTE);

            bit <<= shifter;
            if (state == true) {
                bytes[bytepos] |= bit;
            } else {
                // The cast back to byte is required because ~ promotes the mask to int.
                bytes[bytepos] &= (byte)~bit;
            }
        }
        #endregion
    }
}
