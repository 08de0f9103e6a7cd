/*
 * Decodes compact grammar strings into Verb, Pronoun, Noun or Participle items and renders
 * readable descriptions of them. Parse first cuts the string into fixed character positions
 * through TokenizeGrammarString, then picks a builder by the part-of-speech letter. Each builder
 * reads the modifier positions it needs and throws ApplicationException on values it rejects.
 * Subclasses such as Noun write the same layout back from ToString, so a round trip through Parse
 * depends on both sides keeping the positions.
 */
using System;
using System.Linq;
using ConversationBase;

namespace IxriRel
{
    public class Grammar : LexicalItem, ICloneable
    {
        #region Fields

        /// <summary>
        /// Marks an unused modifier position; builders read it as a default, or reject it where a
        /// value is required.
        /// </summary>
        public const string TokenPlaceholderTag = "_";



        #endregion

        #region Properties

        public LexicalCategory PartOfSpeech { get; protected set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the WordFormIndexes list and any other
        /// reference members with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Methods

        #region DesiredWordFormSpan Property

        /// <summary>
        /// The span over which this grammar can be applied. This can differ from the
        /// actual term by selection, by which a grammar item is only applied to the actual
        /// desired span and not the whole term. 
        /// </summary>
        public int DesiredWordFormSpan { get; set; }

        #endregion

        #region Infinitive Property

        public string Infinitive { get; set; }

        #endregion

        /// <summary>
        /// Categories other than the four listed, such as Undetermined or Other, give an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
			switch (this.PartOfSpeech)
			{
				case LexicalCategory.Verb: return this.ToString();
				case LexicalCategory.Noun: return this.ToString();
				case LexicalCategory.Pronoun: return this.ToString();
				case LexicalCategory.Participle: return this.ToString();
			}

			return string.Empty;
        }

        /// <summary>
        /// Builds text per category. Verbs give "Verb: " plus either "command (infinitive)" or the
        /// tense display name, " subjunctive " for that mood, the infinitive in parentheses and ",
        /// passive"; then ", reflexive" applies to any mood. Nouns, Undetermined and Other give an
        /// empty string.
        /// </summary>
        public static string GetDescription(Grammar grammar)
        {
            var outputBuilder = string.Empty;

            switch(grammar.PartOfSpeech)
            {
                case LexicalCategory.Verb:
                    var verb = grammar as Verb;
                    outputBuilder = "Verb: ";
                    switch (verb.Mood)
                    {
                        case VerbMood.Imperative:
                            outputBuilder += "command (" + verb.Infinitive + ")";
                            break;
                        case VerbMood.Indicative:
                        case VerbMood.Subjunctive:
                            var tense = EnumTypeConverter.GetDisplayName<VerbTense>(verb.Tense);
                            outputBuilder += tense + (verb.Mood == VerbMood.Subjunctive ? " subjunctive " : string.Empty) + " (" + verb.Infinitive + ")";
                            outputBuilder += verb.IsPassive ? ", passive" : "";
                            break;
                    }
                    outputBuilder += verb.IsReflexive ? ", reflexive" : "";
                    break;
                case LexicalCategory.Noun:
                    break;
                case LexicalCategory.Pronoun:
                    var pronoun = grammar as Pronoun;

                    if (pronoun != null)
                    {
                        string objectStyle = EnumTypeConverter.GetDisplayName<PronounObjectStyle>(pronoun.Style);

                        // A separate-word pronoun shows only its type's display name rather than
                        // type and style.
                        if (pronoun.Style == PronounObjectStyle.SeparateWord) objectStyle = string.Empty;

                        outputBuilder = EnumTypeConverter.GetDisplayName<PronounType>(pronoun.PronounType) + (String.IsNullOrEmpty(objectStyle) ? string.Empty : ", " + objectStyle);
                    }
                    break;
                case LexicalCategory.Participle:
                    var participle = grammar as Participle;
                    outputBuilder = participle.IsPresentParticiple == true ? "Present participle" : "Past participle";
                    break;
                case LexicalCategory.Undetermined:
                    break;
                case LexicalCategory.Other:
                    break;
            }
            
            return outputBuilder;
        }

        #region Private methods

        /// <summary>
        /// Reads the mood from position one as decimal and the tense from position two as
        /// hexadecimal, so "A" gives tense 10. Position three "R" in any case means reflexive,
        /// anything else not; position four must be "P" for passive or the placeholder for active.
        /// A short-form string leaves position four empty, so a verb needs the long form.
        /// </summary>
        private static Verb GetVerb(GrammarTokens t)
        {
            if (t.ModifierOne.Equals(TokenPlaceholderTag)) throw new ApplicationException("Placeholder ('" + TokenPlaceholderTag + "') not allowed for verb Mood.");
            var mood = (VerbMood)Enum.ToObject(typeof(VerbMood), Int32.Parse(t.ModifierOne));

            // Enum.ToObject accepts any integer, so this check is what rejects a number outside
            // VerbMood.
            if (!(Enum.IsDefined(typeof(VerbMood), mood))) throw new ApplicationException("Invalid Mood specified for verb: " + t);

            if (t.ModifierTwo.Equals(TokenPlaceholderTag)) throw new ApplicationException("Placeholder ('" + TokenPlaceholderTag + "') not allowed for verb Tense.");
            var tense = (VerbTense)Enum.ToObject(typeof(VerbTense), Int32.Parse(t.ModifierTwo, System.Globalization.NumberStyles.AllowHexSpecifier));

            if (!(Enum.IsDefined(typeof(VerbTense), tense))) throw new ApplicationException("Invalid Tense specified for verb: " + t);

            GrammarVoice voice;

            if (t.ModifierFour.Equals("P", StringComparison.InvariantCultureIgnoreCase))
            {
                voice = GrammarVoice.Passive;
            }
            else if (t.ModifierFour.Equals(TokenPlaceholderTag, StringComparison.InvariantCultureIgnoreCase))
            {
                voice = GrammarVoice.Active;
            }
            else throw new ApplicationException("Invalid Voice specified for verb: " + t);

            var pattern = Verb.ParseVerbConjugationPatternString(t.ModifierFive);

            var verb = new Verb
            {
                Mood = mood,
                Tense = tense,
                IsPassive = voice == GrammarVoice.Passive,
                IsReflexive = t.ModifierThree.Equals("R", StringComparison.InvariantCultureIgnoreCase),
                ConjugationPattern = pattern,
                Infinitive = t.Infinitive
            };

            return verb;
        }

        /// <summary>
        /// Gender comes from position one as a decimal digit; a placeholder or letter there makes
        /// Int32.Parse throw FormatException, which Parse passes on without wrapping.
        /// </summary>
        private static Noun GetNoun(GrammarTokens t)
        {
            var noun = new Noun()
            {
                Gender = (NounGender)Enum.ToObject(typeof(NounGender), Int32.Parse(t.ModifierOne)),
                Infinitive = t.Infinitive
            };

            return noun;
        }

        private static Pronoun GetPronoun(GrammarTokens t)
        {
            var objectStyle = PronounObjectStyle.None;
            if (!t.ModifierTwo.Equals(TokenPlaceholderTag)) objectStyle = (PronounObjectStyle)Enum.ToObject(typeof(PronounObjectStyle), Int32.Parse(t.ModifierTwo));

            var pronoun = new Pronoun()
            {
                Style = objectStyle
            };

            switch (t.ModifierOne.ToUpper())
            {
                case "D":
                    pronoun.PronounType = PronounType.Direct;
                    break;
                case "I":
                    pronoun.PronounType = PronounType.Indirect;
                    break;
                case "X":
                    pronoun.PronounType = PronounType.Reflexive;
                    break;
            }

            return pronoun;
        }

        private static Participle GetParticiple(GrammarTokens t)
        {
            bool? isPresentParticiple;
            isPresentParticiple = null;
            // In position one, the placeholder means present and "T" means past; in position two the
            // placeholder means regular and "I" irregular, as Participle.ToString writes them.
            if (t.ModifierOne.Equals(TokenPlaceholderTag)) isPresentParticiple = true;
            // The "T" match is case-sensitive, unlike the verb and pronoun letters.
            if (t.ModifierOne.Equals("T")) isPresentParticiple = false;

            if (!isPresentParticiple.HasValue) throw new ApplicationException("Invalid Participle tag in 'Present or Past' position: " + t.ToString());

            bool? isIrregular;
            isIrregular = null;
            if (t.ModifierTwo.Equals(TokenPlaceholderTag)) isIrregular = false;
            if (t.ModifierTwo.Equals(Participle.IrregularParticipleTag)) isIrregular = true;

            if (!isIrregular.HasValue) throw new ApplicationException("Invalid Participle tag in 'Regular or Irregular' position: " + t.ToString());

            var participle = new Participle();
            participle.IsPresentParticiple = isPresentParticiple.Value;
            participle.IsIrregular = isIrregular.Value;
            participle.Infinitive = t.Infinitive;

            return participle;
        }

        /// <summary>
        /// Letters V, P, N and G are matched in either case; anything else throws with the whole
        /// string in the message.
        /// </summary>
        public static Grammar Parse(string encodedGrammarString)
        {
            var tokens = TokenizeGrammarString(encodedGrammarString);

            Grammar grammar;

            switch (tokens.PartOfSpeech.ToUpper())
            {
                case "V":
                    grammar = GetVerb(tokens);
                    break;
                case "P":
                    grammar = GetPronoun(tokens);
                    break;
                case "N":
                    grammar = GetNoun(tokens);
                    break;
                case "G":
                    grammar = GetParticiple(tokens);
                    break;
                default: throw new ApplicationException("Unsupported PartOfSpeech: " + encodedGrammarString);
            }

            return grammar;
        }

        #region GrammarTokens Class

        /// <summary>
        /// Holds the single-character fields cut from a grammar string; Infinitive stays null when
        /// the string has no parenthesised part.
        /// </summary>
        private class GrammarTokens
        {
            public string PartOfSpeech;
            public string ModifierOne;
            public string ModifierTwo;
            public string ModifierThree;
            public string ModifierFour;
            public string ModifierFive;
            public string Infinitive;

            public GrammarTokens()
            {
                this.PartOfSpeech = string.Empty;
                this.ModifierOne = string.Empty;
                this.ModifierTwo = string.Empty;
                this.ModifierThree = string.Empty;
                this.ModifierFour = string.Empty;
                this.ModifierFive = string.Empty;
            }

            /// <summary>
            /// Joins the letters without braces or infinitive, for use in error messages.
            /// </summary>
            public override string ToString()
            {
                return this.PartOfSpeech + this.ModifierOne + this.ModifierTwo + this.ModifierThree + this.ModifierFour + this.ModifierFive;
            }
        }

        #endregion

        /// <summary>
        /// Layout: "{" at 0, part of speech at 1, modifiers one and two at 2 and 3, then either "}"
        /// at 4, or modifiers three to five at 4 to 6 followed by "}" or "(" at 7. For
        /// "{N0____(word)}" everything from 8 is "word)}", and dropping the last two characters
        /// leaves "word".
        /// </summary>
        private static GrammarTokens TokenizeGrammarString(string grammarString)
        {
            try
            {
                var t = new GrammarTokens();

                // An empty string fails here at Substring. Every failure in this method, including
                // its own ApplicationExceptions, is rewrapped with the full string.
                if (grammarString.Substring(0, 1) != @"{") throw new ApplicationException("Invalid grammar string: " + grammarString);
                if (grammarString.Substring(grammarString.Length - 1, 1) != @"}") throw new ApplicationException("Invalid grammar string: " + grammarString);

                t.PartOfSpeech = grammarString.Substring(1, 1);
                t.ModifierOne = grammarString.Substring(2, 1);
                t.ModifierTwo = grammarString.Substring(3, 1);

                // A string shorter than five characters, such as "{V1}", throws here and is
                // reported through the catch below.
                if (grammarString.Substring(4, 1) != @"}")
                {
                    t.ModifierThree = grammarString.Substring(4, 1);
                    t.ModifierFour = grammarString.Substring(5, 1);
                    t.ModifierFive = grammarString.Substring(6, 1);

                    if (grammarString.Substring(7, 1) != @"}")
                    {
                        if (grammarString.Substring(7, 1) != @"(") throw new ApplicationException("Invalid grammar string: expected infinitive at position 7: " + grammarString);
                        t.Infinitive = grammarString.Substring(8);

                        // The check runs on the text that still carries ")}", before trimming.
                        if (t.Infinitive.IndexOf(" ") >= 0)
                        {
                            throw new ApplicationException("An infinitive cannot contain a space: " + grammarString);
                        }

                        t.Infinitive = t.Infinitive.Substring(0, t.Infinitive.Length - 2);
                    }
                }

                return t;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Grammar string parsing error with :" + grammarString + "; " + ex.Message, ex);
            }
        }

        #endregion

        #endregion
    }
}
