/*
 * Lists the custom text highlight kinds that WordFormHighlightStyles turns into background brushes
 * and Inline styles.
 */
namespace ConversationBase
{
    public enum CustomFlowDocStyle
    {
        RepeatedPhrase,
        NonStandardUsage,
        IdiomaticPhrase,
        TextFoundInSearch,
        GrammarFoundInSearch
    }
}
