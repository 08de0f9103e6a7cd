/*
 * Enumerates immersion activities, their two broad types and the kinds of resource an activity can
 * use.
 */
using System.Windows.Controls;

namespace MembershipModels
{
    public enum ImmersionActivityType
	{
	    Receptive,
        Dynamic
	}

    /// <summary>
    /// Numbers are explicit and not in declaration order, so a member's value, not its position,
    /// identifies it.
    /// </summary>
    public enum ImmersionActivity
    {
        VideoUnderstand = 0,
        VideoCorrelate = 1,
        VideoActivate = 2,
        VideoImmerse = 9,
        VideoTranscription = 10,
        VideoUnderstandUseForeign = 19,
        VideoUsingAudioOnly = 20,
        /// <summary>
        /// Numbered 13 although it is listed with the video members.
        /// </summary>
        VideoHighlight = 13,

        Audio = 3,
        Voices = 4,
        Periquete = 5,
        Reading = 6,
        LiveConversations = 7,
        VoiceCoachPractice = 8,
        VoiceClips = 11,
        Apolinar = 12,
        QuinceTrozos = 14,
        Aguaviva = 15,
        Sonrie = 16,
        FindWordMeanings = 17,

        CreativeJournal = 18,
        CreativeJournalSpeaking = 21,
        /// <summary>
        /// Names Reading: the receptive activities up to it count toward enjoyment feedback.
        /// </summary>
        Nonfiction = Reading,

        /// <summary>
        /// Sits far outside the 0–21 range the real activities use.
        /// </summary>
        None = 1000
    }

    public enum ImmersionResourceType { Video, Audio, Book, Person, Other, 
        Voices, PeriqueteRehearsal, PeriqueteAddingCards, VoiceCoach, Apolinar,  CreativeJournal }
}
