/*
 * A protobuf-persisted, named and levelled list of ApolinarDataItem phrases. ProtoInclude tag 100
 * lets a stream written as ApolinarCustomData carry that subtype's extra fields. FindIndex looks
 * items up by PhraseId, and GetIdFromPhrase produces those ids.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using ConversationBase;

namespace MembershipModels.Pares
{
	[ProtoContract]
	[ProtoInclude(100, typeof(ApolinarCustomData))]
	public class ApolinarSourceData
	{
		public ApolinarSourceData()
		{
			Items = new List<ApolinarDataItem>();
		}

		[ProtoMember(1101)]
		public List<ApolinarDataItem> Items  { get; set; }

		[ProtoMember(1102)]
		public String Name { get; set; }

		[ProtoMember(1103)]
		public Int32 Level { get; set; }

		[ProtoMember(1104)]
		public Int32 Version { get; set; }

		public static ApolinarSourceData Open(String filespec)
		{
			try
			{
				ApolinarSourceData thisItem = DataHelpers.ProtoBufOpen<ApolinarSourceData>(filespec);
				return thisItem;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// Exact, case-sensitive match that returns the first hit, or -1 when nothing matches.
		/// </summary>
		public Int32 FindIndex(String phraseId)
		{
			for(var i = 0; i < Items.Count; i++)
			{
				if (Items[i].PhraseId.Equals(phraseId))
				{
					return i;
				}
			}

			return -1;
		}

		public void Save(String filespec)
		{
			if (String.IsNullOrWhiteSpace(filespec))
			{
				throw new ApplicationException("Missing filespec: ApolinarSourceData.Save()");
			}

			Version = GetNewVersion();
			DataHelpers.ProtoBufSave<ApolinarSourceData>(filespec, this);
		}

		/// <summary>
		/// Blank input gives an empty id. After the accent and punctuation helpers run, spaces,
		/// commas, colons and apostrophes are removed and the text is lower-cased, so "Ya, es:
		/// Ana's" coming out of the helpers becomes "yaesanas".
		/// </summary>
		public static String GetIdFromPhrase(String phrase)
		{
			if (String.IsNullOrWhiteSpace(phrase))
			{
				return String.Empty;
			}

			String raw = StringHelpers.RemoveSpanishPunctuation(StringHelpers.RemoveAccents(phrase));
			String pristine = raw.Replace(" ", String.Empty).Replace(",", String.Empty).Replace(":", String.Empty).Replace("'", String.Empty).ToLower();
			return pristine;
		}

		/// <summary>
		/// Below 10000 jumps to 10000, otherwise adds 1.
		/// </summary>
		private int GetNewVersion()
		{
			if(Version < 10000)
			{
				return 10000;
			}

			return Version + 1;
		}
	}	
}
