/*
 * Names the kind of DPI a screen is asked for; WindowHelpers requests Effective.
 */
namespace ConversationBase
{
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }
}
