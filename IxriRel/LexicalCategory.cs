/*
 * Part-of-speech values; Undetermined comes first, so it is the zero default.
 */
namespace IxriRel {
 public enum LexicalCategory {
  Undetermined,
  Verb,
  Noun,
  Adjective,
  Adverb,
  Pronoun,
  Preposition,
  Participle,
  Other
 }
}
