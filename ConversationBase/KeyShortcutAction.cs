/*
 * Names the actions a keyboard shortcut can trigger: audio playback, seek, volume and speed
 * control, text find, bookmark and word navigation, and leaving repeat mode. None comes first, so
 * it is the default value 0.
 */
namespace ConversationBase
{
    public enum KeyShortcutAction
    {
        None,
        AudioPlayPause,
        AudioPauseIfPlaying,
        AudioStop,
        AudioJumpForwardSmall,
        AudioJumpForwardLarge,
        AudioJumpBackSmall,
        AudioJumpBackLarge,
        AudioVolumeUp,
        AudioVolumeDown,
        AudioPlayFaster,
        AudioPlaySlower,
        AudioMute,
        TextFind,
        TextFindNext,
        GotoNextBookmark,
        GotoPreviousBookmark,
        GotoNextWordToPlay,
        ReleaseRepeatMode        
    }
}
