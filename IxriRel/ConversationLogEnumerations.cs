using System;

namespace IxriRel
{
    [Flags()]
    public enum ConversationLogLevel
    {
        None = 1,
        LoggingError = 2,
        Errors = 4,
        /// <summary>
        /// Each higher level includes the Errors bit, so UserAction is 12 and Debug is 28, and a
        /// bitwise test for Errors is true for both.
        /// </summary>
        UserAction = 8 + 4,
        Debug = 16 + 8 + 4, // 28
        /// <summary>
        /// Every kind of item: errors, user actions, debug and logging errors (30).
        /// </summary>
        Complete = Debug + LoggingError
    }

    [Flags()]
    public enum ConversationLogTarget
    {
        None = 1,
        File = 2,
        WebService = 4,
        EventLog = 8,
        FileOnly = File,
        // combinations below this line
        ReleaseMode = 1,
        ClientAssistant = 4,
        /// <summary>
        /// The sum is 6, which is File (2) plus WebService (4).
        /// </summary>
        ClientDebug = 4 + 2, // WebService + File
        /// <summary>
        /// 4096 shares no bits with the other targets.
        /// </summary>
        UnitTesting = 4096
    }

    public enum LoggerState
    {
        Closed = 0,
        Starting,
        Restarting,
        Running
    }

    public enum ConversationLogStyle
    {
        AutoFlush = 0,  // after each Log Item written, flush should be called
        ManualFlush     // flush should be called manually
    }

    /// <summary>
    /// flags indicate desired source.
    /// </summary>
    [Flags()]
    public enum LogItemPersistanceSource
    {
        /// <summary>
        /// Unlike the two Flags enums above, this one starts at 0, so None means no bits are set.
        /// </summary>
        None = 0,
        EventLog = 1,
        TempFile = 2,
        File = 4,
        AllErrorSources = EventLog + TempFile // Error sources only, since WebService binding will always use File for Logging Info.
    }

    public enum ConversationLogUserAction
    {
        Undefined = 0,
        StartApp,
        CloseApp,
        RequestConversationInfo,
        /// <summary>
        /// Actions are grouped in hundreds, and members after a fixed value count up from it, so
        /// Play is 101.
        /// </summary>
        LoadConversation = 100,
        Play,
        Pause,
        Stop,
        UnloadConversation,
        MouseOverTranslation,
        MouseClickWordInfo,
        JumpAheadShort,
        JumpAheadLong,
        JumpBackShort,
        GotoAudioPosition,
        ChangePlaySpeed,
        ChangeVolume,
        ChangeFontSize = 200,
        ChangeWordHighlightingMethod,
        ChangeWindowSize = 300,

        ChangedLoggerConfiguration = 400
    }

}
