/*
 * Holds a verb's mood, tense, reflexive and passive flags and conjugation pattern, and writes them
 * as a compact brace tag. ToString builds the tag from the letter constants and the pattern
 * helper. ParseVerbConjugationPatternString reads back only the pattern letter, as the inverse of
 * GetConjugationPatternString. The two tense checks sort tense values into present and past
 * groups.
 */
using System;

namespace IxriRel {
  /// <summary>
  /// Verb Word (V) tag
  /// </summary>
  public class Verb : Grammar, ICloneable {
    #region Constants

    // These constants exist for the deserialization and serialization of the verb object.
    public const string VerbTag = "V";
    public const string ReflexiveTag = "R";
    public const string PassiveTag = "P";
    /// <summary>
    /// The parser matches these constants, but GetConjugationPatternString returns the same letters
    /// as literals, so both must change together.
    /// </summary>
    public const string StemChangerTag = "S";
    public const string IrregularVerbTag = "I";
    #endregion

    #region Construction
    /// <summary>
    /// ConjugationPattern keeps its zero value, Regular, and both flags start false.
    /// </summary>
    public Verb() {
      PartOfSpeech = LexicalCategory.Verb;
      Mood = VerbMood.Indicative;
      Tense = VerbTense.Present;
    }

    #endregion

    #region Properties
    public VerbMood Mood { get; set; }

    public VerbTense Tense { get; set; }

    public bool IsReflexive { get; set; }

    public bool IsPassive { get; set; }

    public VerbConjugationPattern ConjugationPattern { get; set; }
    #endregion

    #region Member Functions

    /// <summary>
    /// Example: Subjunctive mood (2), Imperfect tense (5), reflexive, not passive, StemChanger,
    /// infinitive "sentir" gives "{V25R_S(sentir)}".
    /// </summary>
    public override string ToString() {
      // Hex format pads the tense value to eight digits, and only the last one is kept, so
      // ConditionalProgressive (15) becomes "F". Tense values must stay below 16 to remain
      // distinct.
      var tail = $"{Tense:X}";
      return "{" + VerbTag + (int)Mood + tail.Substring(tail.Length - 1, 1) +
             (IsReflexive ? ReflexiveTag : "_") + (IsPassive ? PassiveTag : "_") +
             GetConjugationPatternString(ConjugationPattern) + "(" + Infinitive + ")}";
    }


    /// <summary>
    /// Perfect and progressive present forms count as present; Future and every other tense give
    /// false.
    /// </summary>
    public bool IsPresentTense() {
      switch (Tense) {
        case VerbTense.Present:
        case VerbTense.PresentPerfect:
        case VerbTense.PresentProgressive:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Preterite and its alias Past match here, but PreteriteProgressive (alias PastProgressive) is
    /// not listed, so it returns false.
    /// </summary>
    public bool IsPastTense() {
      switch (Tense) {
        case VerbTense.Preterite:
        case VerbTense.PastPerfect:
        case VerbTense.Imperfect:
        case VerbTense.ImperfectProgressive:
          return true;
      }
      return false;
    }

		/// <summary>
		/// Parses a conjugation pattern string into a verb conjugation pattern:
		/// "_" => Regular, "I" => Irregular, "S" => StemChanger.
		/// </summary>
		/// <param name="pattern"></param>
		/// <returns></returns>
		/// <exception cref="System.ApplicationException">Thrown when the verb conjugation 
		/// pattern string is not recognized</exception>
		public static VerbConjugationPattern ParseVerbConjugationPatternString(string pattern) {
      // Matching is exact and case-sensitive, so "i" or " I" falls through to the exception.
      if (pattern.Equals("_"))
        return VerbConjugationPattern.Regular;
      if (pattern.Equals(IrregularVerbTag))
        return VerbConjugationPattern.Irregular;
      if (pattern.Equals(StemChangerTag))
        return VerbConjugationPattern.StemChanger;

      throw new System.ApplicationException("Unrecognized Verb Conjugation Pattern string: " + pattern);
    }

    /// <summary>
    /// An enum value outside the three named ones, such as a cast integer, throws instead of
    /// producing a letter.
    /// </summary>
    private static string GetConjugationPatternString(VerbConjugationPattern pattern) {
      switch (pattern) {
        case VerbConjugationPattern.Regular:
          return "_";
        case VerbConjugationPattern.StemChanger:
          return "S";
        case VerbConjugationPattern.Irregular:
          return "I";
        default:
          throw new ArgumentOutOfRangeException("pattern");
      }
    }
    #endregion
  }
}
