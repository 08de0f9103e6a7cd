namespace IxriRel {
 /// <summary>
 /// Holds the two parts split from the text in front of a word.
 /// </summary>
 public struct TextPrefix {
  /// <summary>
  /// The tags that start with '_'.
  /// </summary>
  public string LeadingTags;

  /// <summary>
  /// A string containing all the punctuation, if
  /// any, that is part of the word or translation.
  /// </summary>
  public string Punctuation;
 }
}
