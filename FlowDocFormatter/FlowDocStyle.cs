/*
 * Defines a fixed set of named formatting styles as a plain enum with implicit numeric values.
 */
namespace FlowDocFormatter {
	/// <summary>
	/// Values follow declaration order, so InfoPainHeader is 0 and the default, and Header2 is 17;
	/// reordering members changes these numbers.
	/// </summary>
	public enum FlowDocStyle {
		InfoPainHeader,
		InfoPainItem,
		InfoPainItemValue,
		DictionaryTitle,
		DictionaryTitleSmall,
		DictionaryHeader,
		DictionaryItem,
		DictionaryTranslation,
		DictionaryPartOfSpeech,
		DictionaryDialect,
		LessonHistoryItem,
		LessonHistoryWord,
		HistoryTitle,
		HistoryItem,
		HistoryTranslation,
		HistoryText,
		Header1,
		Header2
	}
}
