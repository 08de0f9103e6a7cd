/*
 * Contract for checking text tokens by kind (speaker key, raw translation, metadata string, raw
 * word), with an equality assertion and input and output file paths.
 */
namespace IxriRel {
	public interface ITextValidator {
		string TextFilespec { get; set; }
		string OutputFilespec { get; set; }

		bool ValidateSpeakerKey(string token);

		bool ValidateRawTranslation(string token);

		bool ValidateMetaDataString(string token);

		bool ValidateRawWord(string token);

		void AssertAreEqual(string one, string two);
	}
}
