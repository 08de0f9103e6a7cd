/*
 * Kinds of nonstandard usage. Each value carries an EnumDisplayName label, and the type is tied to
 * EnumTypeConverter so those labels, not member names, can be shown.
 */
using System.ComponentModel;
using ConversationBase;

namespace IxriRel {
  [TypeConverter(typeof(EnumTypeConverter))]
  public enum NonStandardUsageType {
    [EnumDisplayName("Regional Expression")] RegionalExpression,
    [EnumDisplayName("Archaic")] ArchaicUsage,
    [EnumDisplayName("Loan Word")] Loanword,
    [EnumDisplayName("Verbal Slip")] VerbalSlip,
    [EnumDisplayName("Discourse Marker (filler)")] DiscourseMarker,
    [EnumDisplayName("Colloquialism")] Colloquialism,
    [EnumDisplayName("Disfluency Repair")] DisfluencyRepair,
    [EnumDisplayName("Clarification")] Unintelligible,
    /// <summary>
    /// This alias has the same underlying value and label as Unintelligible, so the two cannot be
    /// told apart once stored.
    /// </summary>
    [EnumDisplayName("Clarification")] Clarification = Unintelligible
  }
}
