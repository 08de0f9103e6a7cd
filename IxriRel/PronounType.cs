/*
 * Role a pronoun plays (direct object, indirect object, reflexive or subject), with None as the
 * zero default and a display label on each value.
 */
using System.ComponentModel;
using ConversationBase;

namespace IxriRel {
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum PronounType {
    [EnumDisplayName("None")] None,
    [EnumDisplayName("Direct object")] Direct,
    [EnumDisplayName("Indirect object")] Indirect,
    [EnumDisplayName("Reflexive pronoun")] Reflexive,
    [EnumDisplayName("Subject")] Subject
  }
}
