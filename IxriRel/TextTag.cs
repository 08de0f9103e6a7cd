namespace IxriRel {
  /// <summary>
  /// TextTag is a POD struct, always a tag, e.g.
  /// ;number argument;. For a multi-word argument
  /// brackets are used as either delimiters, e.g.
  /// ;number [argument one]; or as part of the argument
  /// word sequence, [[argument one]]. Since brackets are
  /// not allowed for argument use within a token string, the
  /// TextTag argument data only includes non-bracketed words,
  /// or the first and last bracketed words.
  /// </summary>
  public struct TextTag {
    /// <summary>
    /// Only the first and last bracketed words of a multi-word argument are kept here.
    /// </summary>
    public string Function;
    public string Argument;
  }
}
