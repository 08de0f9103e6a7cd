/*
 * One phrase entry for the Apolinar games: phrase and translation pairs, level and priority, and
 * region, gender and second-person tags, persisted with protobuf. It also declares the
 * second-person enums that ExchangeConfiguration uses. ToString gives a compact pipe-separated
 * record, Info gives a readable one, and DiffAsString lists field changes against another item.
 */
using ConversationBase;
using System;
using System.Xml.Serialization;
using ProtoBuf;

namespace MembershipModels.Pares
{
	[ProtoContract]
	public class ApolinarDataItem : ICloneable
	{
		private const String _toStringDelimiter = "|";
		private const String _diffDelimiter = "~";

		/// <summary>
		/// A newly built item starts in all content domains as a matching-pairs game.
		/// </summary>
		public ApolinarDataItem()
		{
			Domains = ContentDomain.All;
			TypeOfGame = GameType.MatchingPairs;
		}

		[ProtoMember(1110)]
		public String PhraseId { get; set; }

		[ProtoMember(1111)]
		public String Phrase { get; set; }

		[ProtoMember(1112)]
		public String Translation { get; set; }

		[ProtoMember(1113)]
		public String RecordingId { get; set; }

		[ProtoMember(1114)]
		public String Phrase2 { get; set; }

		[ProtoMember(1115)]
		public String Translation2 { get; set; }

		[ProtoMember(1116)]
		public Int32 Level { get; set; }

		[ProtoMember(1118)]
		public Boolean UsesVosotros { get; set; }

		[ProtoMember(1119)]
		public Int32 Regions { get; set; }

		[ProtoMember(1120)]
		public GameType TypeOfGame { get; set; }

		[ProtoMember(1121)]
		public Int32 Priority { get; set; }

		[ProtoMember(1122)]
		public ContentDomain Domains { get; set; }

		[ProtoMember(1123)]
		public LanguageGender Gender { get; set; }

		[ProtoMember(1124)]
		public SecondPersonSingular SecondPerson { get; set; }

		[ProtoMember(1125)]
		public SpanishColloquialRegion Region { get; set; }

		[ProtoMember(1126)]
		public SecondPersonPlural SecondPersPlural { get; set; }

		[ProtoMember(1127)]
		public SourceDataType DataCollection { get; set; }

		[ProtoMember(1128)]
		public String AncillaryData { get; set; }

		/// <summary>
		/// Not serialized, so it is lost across save and load.
		/// </summary>
		[ProtoIgnore]
		public Int32 CardNumber { get; set; }

		public ApolinarDataItem Copy()
		{
			return (ApolinarDataItem)Clone();
		}

		public object Clone()
		{
			return (ApolinarDataItem)this.MemberwiseClone();
		}

		public enum SecondPersonSingular
		{
			None,
			Usted,
			Tu
		}

		public enum SecondPersonPlural
		{
			None,
			Ustedes,
			Vosotros
		}

		/// <summary>
		/// 0 means missing, 1 to 3 are Basic, Intermediate and Advanced, and anything else is
		/// Unknown.
		/// </summary>
		protected static String GetLevelDescription(Int32 level)
		{
			switch (level)
			{
				case 0:
					return "Missing Level";
				case 1:
					return "Basic";
				case 2:
					return "Intermediate";
				case 3:
					return "Advanced";
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Fields are joined with "|". The vosotros slot is "v" or a second "|", and the last slot
		/// is t, U or empty. For example, id "hola", phrase "Hola", translation "Hello", level 1,
		/// Mexico, NotRelevant, no vosotros and Tu give "hola|Hola|Hello|1|Mexico|NotRelevant||t".
		/// </summary>
		public override String ToString()
		{
			String result = String.Empty + (PhraseId          ?? String.Empty) + _toStringDelimiter +
						                               (Phrase            ?? String.Empty) + _toStringDelimiter +
                                                       (Translation       ?? String.Empty) + _toStringDelimiter + 
                                                       Level.ToString() + _toStringDelimiter + 
                                                       Region.ToString() + _toStringDelimiter + 
                                                       Gender.ToString() + _toStringDelimiter + 
                                                       (UsesVosotros ? "v" : _toStringDelimiter) + 
                                                       (SecondPerson == SecondPersonSingular.None ? "" : 
                                                        (SecondPerson == SecondPersonSingular.Tu  ? "t" : "U"));

			return result;
		}

		/// <summary>
		/// Unlike ToString, this skips parts that do not apply and adds no delimiter after the tú
		/// or Ud ending. For example, level 2, Spain, NotRelevant, no vosotros and Usted give
		/// "id|phrase|translation|Intermediate|Spain|Ud".
		/// </summary>
		public String Info()
		{
			String result = String.Empty;

			result += (PhraseId ?? String.Empty) + _toStringDelimiter;
			result += (Phrase ?? String.Empty) + _toStringDelimiter;
			result += (Translation ?? String.Empty) + _toStringDelimiter;
			result += GetLevelDescription(Level) + _toStringDelimiter;

			if (Region == SpanishColloquialRegion.Mexico || Region == SpanishColloquialRegion.Spain)
			{
				result += Region.ToString() + _toStringDelimiter;
			}

			if (Gender != LanguageGender.NotRelevant)
			{
				result += Gender.ToString() + _toStringDelimiter;
			}

			if (UsesVosotros)
			{
				result += "Vos." + _toStringDelimiter;
			}

			if (SecondPerson == SecondPersonSingular.None)
			{
				result += "";
			}
			else
			{
				result += (SecondPerson == SecondPersonSingular.Tu ? "tú" : "Ud");
			}

			return result;
		}

		/// <summary>
		/// comp is the earlier value and this item the new one. Only eight fields are compared,
		/// each difference giving "Tag: ~old -&gt; ~new". The three string fields add a "|" after
		/// their entry and the others do not, so a level change from 1 to 2 appends "Level: ~1
		/// -&gt; ~2" directly.
		/// </summary>
		public String DiffAsString(ApolinarDataItem comp)
		{
			String s;
			String result = String.Empty;

			s = GetStringDiff(comp.PhraseId, PhraseId, "PhraseId: ");
			if (!String.IsNullOrWhiteSpace(s))
			{
				result += (s + _toStringDelimiter);
			}

			s = GetStringDiff(comp.Phrase, Phrase, "Phrase: ");
			if (!String.IsNullOrWhiteSpace(s))
			{
				result += (s + _toStringDelimiter);
			}

			s = GetStringDiff(comp.Translation, Translation, "Translation: ");
			if (!String.IsNullOrWhiteSpace(s))
			{
				result += (s + _toStringDelimiter);
			}

			if (comp.Level != Level)
			{
				result += GetStringDiff((comp.Level.ToString()  ?? ""), (Level.ToString() ?? ""), "Level: ");
			}

			if (comp.Region != Region)
			{
				result += GetStringDiff(comp.Region.ToString(), (Region.ToString() ?? ""), "Region: ");
			}

			if (comp.Gender != Gender)
			{
				result += GetStringDiff(comp.Gender.ToString(), (Gender.ToString() ?? ""), "Gender: ");
			}

			if (comp.UsesVosotros != UsesVosotros)
			{
				result += GetStringDiff((comp.UsesVosotros ? "v" : ""), (UsesVosotros ? "v" : ""), "Vosotros: ");
			}

			if (comp.SecondPerson != SecondPerson)
			{
				result += GetStringDiff(comp.SecondPerson.ToString(), SecondPerson.ToString(), "Tú: ");
			}

			return result;
		}

		/// <summary>
		/// Object.Equals treats two nulls as equal; a single null is shown as empty text.
		/// </summary>
		private static String GetStringDiff(string a, string b, string tag)
		{
			if (Object.Equals(a, b))
			{
				return String.Empty;
			}

			return (tag + _diffDelimiter + (a ?? String.Empty) + " -> " + _diffDelimiter + (b ?? String.Empty));
		}
	}
}
