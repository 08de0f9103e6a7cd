/*
 * Noun grammar item whose ToString writes "{N", the gender number, four placeholders and
 * "(infinitive)}", the long layout Grammar.Parse reads; a gender above 9 would shift every later
 * position.
 */
namespace IxriRel
{
    public class Noun : Grammar
    {
        #region Constructor

        public Noun()
        {
            this.PartOfSpeech = LexicalCategory.Noun;
            this.Gender = NounGender.Normal;
        }

        #endregion

        #region Fields

        public const string NounTag = "N";

        #endregion

        #region Properties

        public NounGender Gender { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            var padding = new string('_', 4);

            return "{" + NounTag + ((int)this.Gender).ToString() + padding + @"(" + this.Infinitive + @")}";
        }

        #endregion
    }
}
