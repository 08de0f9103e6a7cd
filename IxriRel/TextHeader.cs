/*
 * Parses and rebuilds the conversation header. Tags are split out by TextParserHelpers: "c" sets
 * the conversation id, "i" the titles, "e" marks the end, and any other tag name becomes a speaker
 * key with its argument as the name. Once every tag is read, it requires an id, a Spanish title,
 * at least one speaker and the end tag, and throws ApplicationException otherwise. ToString writes
 * the same tags back.
 */
using System;
using System.Collections.Generic;

namespace IxriRel
{
    public class TextHeader
    {
        #region Constants and Enums

        private const string TagConversationId = "c";
        private const string TagTitle = "i";
        private const string TagEndHeader = "e";

        #endregion

        #region Constructors

        public TextHeader(string text)
        {
            Speakers = new Dictionary<string, string>();
            ReadHeaderTags(text);
        }

        #endregion

        #region Properties

        public string ConversationId { get; set; }
        public string Title { get; set; }
        public string SpanishTitle { get; set; }

        public Dictionary<string, string> Speakers;

        /// <summary>
        /// An unknown speaker id gives an empty string, not an exception.
        /// </summary>
        public string GetSpeakerName(string speakerId)
        {
            if (Speakers.ContainsKey(speakerId)) { return Speakers[speakerId]; }

            return string.Empty;
        }

        /// <summary>
        /// Counts through Speakers in its enumeration order, the same order ToString writes them,
        /// and throws for an index outside 0 to SpeakerCount minus one.
        /// </summary>
        public string GetSpeakerName(int speakerIndex)
        {
            if (speakerIndex >= 0 && speakerIndex < SpeakerCount)
            {
                int i = 0;
                foreach (var kvp in Speakers)
                {
                    if (i == speakerIndex) return kvp.Value;
                    i++;
                }
            }
            throw new ApplicationException("Invalid speaker index: " + speakerIndex);
        }

        public int SpeakerCount
        {
            get { return Speakers.Count; }
        }

        #endregion

        #region Methods

        private void ReadHeaderTags(string header)
        {
            List<string> tokens = TextParserHelpers.GetTags(header, true);
            bool endOfHeaderFound = false;

            foreach (string token in tokens)
            {
                TextTag ht = TextParserHelpers.GetTagProperties(token, true);
                switch (ht.Function)
                {
                    case TagConversationId:
                        ConversationId = ht.Argument;
                        break;
                    case TagTitle:
                        //  Also read the optional English title embedded in the Spanish title:
                        string spTitle = ht.Argument;
                        string enTitle = string.Empty;
                        // The title is split only when "~" comes after the first character.
                        // "Hola~Hello" gives Spanish "Hola" and English "Hello". Without a split
                        // the whole argument is the Spanish title and Title is empty, and any
                        // segments after a second "~" are ignored.
                        if(ht.Argument.IndexOf("~") > 0)
                        {
                            string[] t = ht.Argument.Split("~".ToCharArray());
                            spTitle = t[0];
                            enTitle = t[1];
                        }
                        SpanishTitle = spTitle;
                        Title = enTitle;
                        break;
                    case TagEndHeader:
                        endOfHeaderFound = true;
                        break;
                    default:
                        // Dictionary.Add throws ArgumentException when a speaker key repeats.
                        Speakers.Add(ht.Function, ht.Argument);
                        break;
                }
            }

            // These checks run after the loop, so the tags may appear in any order.
            if (string.IsNullOrEmpty(ConversationId))
            {
                throw new ApplicationException("Invalid text file header; no valid Conversation Id tag found.");
            }

            if (string.IsNullOrEmpty(SpanishTitle))
            {
                throw new ApplicationException("Invalid text file header; no valid Title tag found.");
            }

            if (Speakers.Count < 1)
            {
                throw new ApplicationException(
                    "Invalid text file header; at least one speaker must be defined, but none were found.");
            }

            if (!endOfHeaderFound)
            {
                throw new ApplicationException("Invalid text file header; no header end tag found.");
            }
        }

        /// <summary>
        /// Writes id, title, each speaker and the end tag. The English title is appended after "~"
        /// only when it is non-empty, so ReadHeaderTags can read the string back.
        /// </summary>
        public override string ToString()
        {
            string temp = string.Empty;

            // ConversationId
            temp += TextParserHelpers.MakeFunctionTag(TagConversationId, ConversationId);

            //  Also store an optional English title embedded within the Spanish title:
            var appendage = string.IsNullOrEmpty(Title) ? SpanishTitle : SpanishTitle + "~" + Title;
            temp += TextParserHelpers.MakeFunctionTag(TagTitle, appendage);

            foreach (var speaker in Speakers)
            {
                temp += TextParserHelpers.MakeFunctionTag(speaker.Key, speaker.Value);
            }

            // End of Header
            temp += TextParserHelpers.MakeTag(TagEndHeader, TextTagType.Standard);

            return temp;
        }

        #endregion
    }
}
