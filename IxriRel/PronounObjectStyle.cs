/*
 * Placement of an object pronoun: a separate word, attached to the verb, or se in place of le or
 * les; None has no label.
 */
using System.ComponentModel;
using ConversationBase;

namespace IxriRel {
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum PronounObjectStyle {
    None,
    [EnumDisplayName("separate word")] SeparateWord,
    [EnumDisplayName("attached to verb")] Concatenated,
    [EnumDisplayName("substitute for le or les")] TransformedToSe
  }
}
