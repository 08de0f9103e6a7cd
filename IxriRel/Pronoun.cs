/*
 * Grammar item for pronouns that fixes its part of speech and writes itself as "{P", a letter for
 * the pronoun type, the numeric Style and "}".
 */
namespace IxriRel
{
    public class Pronoun : Grammar
    {
        #region Constants and Enums

        public const string PronounTag = "P";
        public const string PronounDirectObjectTag = "D";
        public const string PronounIndirectObjectTag = "I";
        public const string PronounReflexiveObjectTag = "X";

        #endregion

        #region Constructors

        public Pronoun()
        {
            PartOfSpeech = LexicalCategory.Pronoun;
        }

        #endregion

        #region Properties

        public PronounType PronounType { get; set; }
        public PronounObjectStyle Style { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            string t = string.Empty;

            // Direct, Indirect and Reflexive map to "D", "I" and "X"; any other type writes "_".
            switch (PronounType)
            {
                case PronounType.Direct:
                    t = PronounDirectObjectTag;
                    break;
                case PronounType.Indirect:
                    t = PronounIndirectObjectTag;
                    break;
                case PronounType.Reflexive:
                    t = PronounReflexiveObjectTag;
                    break;
                default:
                    t = "_";
                    break;
            }

            // Style is cast to int, so its numeric enum value is written. For example, Direct with
            // a Style of value 2 gives "{PD2}".
            return "{" + PronounTag + t + (int) Style + "}";
        }

        #endregion
    }
}
