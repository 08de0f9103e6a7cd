namespace IxriRel {
	/// <summary>
	/// Prefix = prefix tags + punctuation
	/// Base = word + suffix
	/// e.g., ;(__)?The word in this case was contraction!;
	/// </summary>
	public class TextWordForm {
		/// <summary>
		/// Only the prefix is parsed, into tags and punctuation; word and suffix are kept as given.
		/// </summary>
		public TextWordForm(string word, string prefix, string suffix) {
			Word = word;
			Prefix = TextParserHelpers.ParsePrefix(prefix);
			Suffix = suffix;
		}

		public string Word { get; set; }
		public TextPrefix Prefix { get; set; }
		public string Suffix { get; set; }
		/// <summary>
		/// Leading tags are left out, so this gives the punctuation, word and suffix as read.
		/// </summary>
		public override string ToString() => Prefix.Punctuation + Word + Suffix;
	}
}
