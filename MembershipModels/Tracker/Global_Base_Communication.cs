/*
 * Defines portal controls as individual flag bits so several can be named in one value.
 * PortalActionMessage then says whether they are enabled, enabled and forgotten, or disabled.
 */
using System;
using MembershipModels;

namespace MembershipModels.Tracker
{
    [Flags]
    public enum PortalActionType
    {
        None = 0,

        DestellosButton = 1 << 0,
        VoicesButton = 1 << 1,
        PeriqueteButton = 1 << 2,
        /// <summary>
        /// Uses bit 18 although it is listed with bits 0–2; each member has its own bit, from 0 to
        /// 20.
        /// </summary>
        CreativeJournalButton = 1 << 18,

        SpeakingActivitiesButton = 1 << 3,
        ApolinarButton = 1 << 4,
        QuinceTrozosButton = 1 << 5,
        AguavivaButton = 1 << 6,
        SonrieButton = 1 << 7,

        VideoActivitiesButton = 1 << 19,

        ViewManagementReport = 1 << 8,

        ProfileMenu = 1 << 9,
        NewWordsListMenu = 1 << 10,

        ViewMostRecentActivitiesButton = 1 << 11,

        PreviousNextBlockButtons = 1 << 12,

        NotesForFutureButton = 1 << 13,

        AddActivityGroupBox = 1 << 14,

        PlanningCalendarAccess = 1 << 15,

        ConfigureProject = 1 << 16,

        ViewProjectHistory = 1 << 17,

        /// <summary>
        /// Bit 20 is the highest bit in use.
        /// </summary>
        Miscellaneous = 1 << 20,
    }

    public enum PortalActionMessage
    {
        None,
        Enable,
        EnableAndForget,
        Disable,
    }

}
