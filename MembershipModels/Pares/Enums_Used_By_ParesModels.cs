/*
 * Enumerations for the Pares models, covering content domains, game types, grammatical gender,
 * source data levels and colloquial Spanish regions.
 */
using System;

namespace MembershipModels.Pares
{
    [Flags]
    public enum ContentDomain
    {
        Common = 1 << 0,
        HealthAndBody = 1 << 1,
        Business = 1 << 2,
        AgricultureAndPlants = 1 << 3,
        Animals = 1 << 4,
        Informatica = 1 << 5,
        Transportation = 1 << 6,
        Household = 1 << 7,
        Clothing = 1 << 8,
        PoliceAndLaw = 1 << 9,
        SportsAndRecreation = 1 << 10,
        /// <summary>
        /// (1 &lt;&lt; 11) - 1 is 2047, bits 0–10, which covers every domain above it; a domain
        /// added at bit 11 would fall outside All.
        /// </summary>
        All = (1 << 11) - 1,
    }

    public enum GameType
    {
        MatchingPairs,
        SentenceCompletion
    }

    public enum LanguageGender
    {
        NotRelevant,
        Male,
        Female
    }

    /// <summary>
    /// Values are powers of two, but the enum carries no Flags attribute.
    /// </summary>
    public enum SourceDataType
    {
        Beginner = 1,
        Intermediate = 2,
        Advanced = 4,
        Idioms = 8,
        Verbs = 16
    }

    [Flags]
    public enum SpanishColloquialRegion
    {
        None = 0,

        Mexico = 1 << 0,
        Spain = 1 << 1,

        /// <summary>
        /// (1 &lt;&lt; 2) - 1 is 3, which equals Mexico | Spain.
        /// </summary>
        All = (1 << 2) - 1,
    }
}
