/*
 * Verb moods, written as the digits 0 to 2 in Verb tags; Suspended is an alias of Subjunctive.
 */
using System.ComponentModel;
using ConversationBase;

namespace IxriRel {
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum VerbMood {
    [EnumDisplayName("Indicative")] Indicative,
    [EnumDisplayName("Command")] Imperative,
    [EnumDisplayName("Subjunctive")] Subjunctive,
    [EnumDisplayName("Subjunctive")] Suspended = Subjunctive
  }
}
