/*
 * Default validator that accepts every token and ignores equality assertions. Its members are
 * virtual so a subclass can supply real checks, and the static IsValid lets empty text pass
 * without running a check.
 */
using System;

namespace IxriRel {
	/// <summary>
	/// Contains the functions for validating text input.
	/// </summary>
	public class TextValidator : ITextValidator {
	 public virtual string TextFilespec { get; set; }
	 public virtual string OutputFilespec { get; set; }
	 protected enum TextValidationType { SpeakerKey, RawTranslation, GrammarString, RawWord, ParsingError }

	 /// <summary>
	 /// IsValid("", m) returns true without calling m, while IsValid("x", m) returns whatever
	 /// m("x") returns.
	 /// </summary>
	 public static bool IsValid(string text, Func<string, bool> method) => text.Length > 0 ? method(text) : true;

		public virtual bool ValidateSpeakerKey(string token) => true;

		public virtual bool ValidateRawTranslation(string token) => true;

		public virtual bool ValidateMetaDataString(string token) => true;

		public virtual bool ValidateRawWord(string token) => true;

		public virtual void AssertAreEqual(string one, string two) { }
	}
}
