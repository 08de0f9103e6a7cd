/*
 * Base for anything covering an inclusive range of global word indexes. protobuf-net serializes
 * the two bounds as fields 1 and 2, and field 5 is reserved for a subtype named by string.
 */
using ProtoBuf;

namespace IxriRel
{
    [ProtoContract]
    [ProtoInclude(5, "IxriRel.ConversationIdiom, IdiomLibrary")]
    public abstract class TextData
    {
        [ProtoMember(1)]
        public int WordStartingIndex { get; set; }
        [ProtoMember(2)]
        public int WordEndingIndex { get; set; }

        /// <summary>
        /// The range is inclusive, so 3 to 5 gives 3, and an end of start minus one gives 0.
        /// </summary>
        public int WordCount { get { return WordEndingIndex - WordStartingIndex + 1; } }

        /// <summary>
        /// True when either bound of one lies inside two, or when one strictly encloses two. For
        /// example, 2 to 8 against 4 to 5 matches only the third test.
        /// </summary>
        public static bool Overlap(TextData one, TextData two)
        {
            if (one.WordStartingIndex >= two.WordStartingIndex && one.WordStartingIndex <= two.WordEndingIndex)
                return true;
            if (one.WordEndingIndex >= two.WordStartingIndex && one.WordEndingIndex <= two.WordEndingIndex) return true;
            if (one.WordStartingIndex < two.WordStartingIndex && one.WordEndingIndex > two.WordEndingIndex) return true;

            return false;
        }
    }
}
