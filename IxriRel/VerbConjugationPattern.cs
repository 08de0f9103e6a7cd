/*
 * Conjugation classes, which Verb tags write as "_", "S" and "I".
 */
namespace IxriRel {
  public enum VerbConjugationPattern {
    Regular,
    StemChanger,
    Irregular
  }
}
