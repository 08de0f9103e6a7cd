/*
 * Lists the grammar features a search can target. These are broad verb moods and forms, specific
 * indicative and subjunctive tenses, direct and indirect objects, present and past participles,
 * and noun gender exceptions.
 */
namespace ConversationBase
{
    public enum GrammarSearchItem
    {
        VerbIndicativePresentTense,
        VerbIndicativePastTense,
        VerbIndicativeFutureTense,
        VerbSubjunctivePresentTense,
        VerbSubjunctivePastTense,
        VerbConditionalTense,
        DirectOrIndirectObject,
        Participle,
        VerbSerOrEstar,
        VerbReflexive,
        VerbInfinitive,
        VerbCommand,
        TenseIndicativePresent,
        TenseIndicativePresentPerfect,
        TenseIndicativePresentProgressive,
        TenseIndicativePreterite,
        TenseIndicativePastPerfect,
        TenseIndicativeImperfect,
        TenseIndicativeImperfectProgressive,
        TenseIndicativeFuture,
        TenseIndicativeFuturePerfect,
        TenseIndicativeConditional,
        TenseIndicativeConditionalPerfect,
        TenseIndicativePerfectInfinitive,
        TenseIndicativePreteriteProgressive,
        TenseIndicativeFutureProgressive,
        TenseIndicativeConditionalProgressive,
        TenseSubjunctivePresent,
        TenseSubjunctivePresentPerfect,
        TenseSubjunctivePast,
        TenseSubjunctivePastPerfect,
        DirectObject,
        IndirectObject,
        PresentParticiple,
        PastParticiple,
        NounGenderException,
        /// <summary>
        /// None is declared last, so it takes the highest implicit value and not 0;
        /// default(GrammarSearchItem) is therefore VerbIndicativePresentTense.
        /// </summary>
        None
    }
}
