namespace IxriRel {
  /// <summary>
  /// The comments give the article forms each case accepts.
  /// </summary>
  public enum NounGender {
    Normal,
    Reversed,  // e.g., el problema, la mano
    Double,  // e.g., la problema, el mano
    Ambiguous  // e.g., la clase, el clase
  }
}
