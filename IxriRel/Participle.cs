/*
 * Grammar item for participles that fixes its part of speech and writes itself as a tag string.
 * ToString gives "{G", then "_" for present or "T" otherwise, then "I" for irregular or "_", then
 * "___" and the infinitive in parentheses. For example, an irregular past participle gives
 * "{GTI___(" + Infinitive + ")}".
 */
namespace IxriRel
{
    public class Participle : Grammar
    {
        #region Constants and Enums

        public const string ParticipleTag = "G";
        public const string PastParticipleTag = "T";
        public const string IrregularParticipleTag = "I";

        #endregion

        #region Constructors

        public Participle()
        {
            PartOfSpeech = LexicalCategory.Participle;
        }

        #endregion

        #region Properties

        public bool IsPresentParticiple { get; set; }
        public bool IsIrregular { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            return "{" + ParticipleTag
                      + (IsPresentParticiple ? "_" : PastParticipleTag)
                      + (IsIrregular ? IrregularParticipleTag : "_")
                      + "___" + "(" + Infinitive + ")}";
        }

        #endregion
    }
}
