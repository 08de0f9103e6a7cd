/*
 * Kinds of text tag; Standard shares Translation's value, so they compare equal.
 */
namespace IxriRel {
 public enum TextTagType {
  Translation,
  Standard = Translation,
  Speaker,
  Formatting,
  MetaData
 }
}
