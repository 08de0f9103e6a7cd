/*
 * Verb tenses numbered 0 to 15 in declaration order, each with a display label. Verb tags store
 * the value as a single hex digit, so reordering members or adding a seventeenth value would
 * change or collide existing tags. The last two members are aliases, not new values.
 */
using System.ComponentModel;
using ConversationBase;

namespace IxriRel {
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum VerbTense {
    [EnumDisplayName("Present")] Present,
    [EnumDisplayName("Present perfect")] PresentPerfect,
    [EnumDisplayName("Present progressive")] PresentProgressive,
    [EnumDisplayName("Past")] Preterite,
    [EnumDisplayName("Past perfect")] PastPerfect,
    [EnumDisplayName("Imperfect")] Imperfect,
    [EnumDisplayName("Imperfect progressive")] ImperfectProgressive,
    [EnumDisplayName("Future")] Future,
    [EnumDisplayName("Future perfect")] FuturePerfect,
    [EnumDisplayName("Conditional")] Conditional,
    [EnumDisplayName("Conditional perfect")] ConditionalPerfect,
    [EnumDisplayName("Infinitive")] Infinitive,
    [EnumDisplayName("Perfect Infinitive")] PerfectInfinitive,
    [EnumDisplayName("Preterite Progressive")] PreteriteProgressive,
    [EnumDisplayName("Future Progressive")] FutureProgressive,
    [EnumDisplayName("Conditional Progressive")] ConditionalProgressive,
    /// <summary>
    /// Same value as Preterite (3), so it is written as "3" and counts as past tense.
    /// </summary>
    [EnumDisplayName("Past")] Past = Preterite,
    /// <summary>
    /// Same value as PreteriteProgressive (13), so it is written as "D" and IsPastTense returns
    /// false for it.
    /// </summary>
    [EnumDisplayName("Preterite Progressive")] PastProgressive = PreteriteProgressive
  }
}
