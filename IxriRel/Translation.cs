namespace IxriRel {
  /// <summary>
  /// A translation of a standard English word.
  /// </summary>
	public class Translation : LexicalItem {
  #region Construction

  /// <summary>
  /// Constructs a default translation.
  /// </summary>
  public Translation() => Text = string.Empty;
		#endregion

		#region Properties
		/// <summary>
		/// The primary translation of the English word(s).
		/// </summary>
		public string Text { get; set; }
		#endregion

		#region Member Functions

		/// <summary>
		/// Converts the translation to text that may be parsed by the parser.
		/// </summary>
		/// <returns>a string</returns>
		public override string ToString() {
			// A count above one is written as a prefix, e.g. three word forms and "go" give
			// "3:go"; one or zero forms add nothing.
			var wordFormCount = WordFormIndexes.Count;
			var wordFormText = wordFormCount > 1 ? wordFormCount.ToString() + ":" : string.Empty;
			wordFormText += Text;
			// An empty result gives no tag at all instead of an empty tag.
			return wordFormText.Length == 0 ? string.Empty : TextParserHelpers.MakeTag(wordFormText, TextTagType.Standard);
		}
		#endregion
	}
}
