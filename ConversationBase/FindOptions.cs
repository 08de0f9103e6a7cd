/*
 * Text search options as bit flags that can be combined with bitwise OR, each a distinct power of
 * two.
 */
using System;

namespace ConversationBase
{
    [Flags]
    public enum FindOptions
    {
        None = 0,
        MatchCase = 1,
        MatchWholeWord = 2,
        IgnoreAccents = 4
    }
}
