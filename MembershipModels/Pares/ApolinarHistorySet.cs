/*
 * Keeps a user's Apolinar card views with counts, a date range and whether the intro was seen, and
 * saves them with protobuf. AddCardView lower-cases ids on the way in, Contains lower-cases them
 * on lookup, and every Save raises Version before writing.
 */
using ConversationBase;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

namespace MembershipModels.Pares
{
	/// <summary>
	/// Per-user card view history; the member numbers match LorreZoHistorySet's.
	/// </summary>
	[ProtoContract]
	public class ApolinarHistorySet
	{
		public ApolinarHistorySet()
		{
			CardsViewed = new List<ApolinarCardHistory>();
		}

		[ProtoMember(1150)]
		public List<ApolinarCardHistory> CardsViewed { get; set; }

		[ProtoMember(1151)]
		public DateTime StartDate { get; set; }

		[ProtoMember(1152)]
		public DateTime EndDate { get; set; }

		[ProtoMember(1153)]
		public Int32 Version { get; set; }

		[ProtoMember(1154)]
		public Boolean HasViewedIntro { get; set; }

		/// <summary>
		/// Compares the id in lower case, as AddCardView stores it.
		/// </summary>
		public Boolean Contains(String phraseId)
		{
			foreach (ApolinarCardHistory ch in CardsViewed)
			{
				if (ch.PhraseId.Equals(phraseId.ToLower()))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// "Hola" and "hola" share one entry: a repeat view adds 1 to its count, and a first view
		/// starts at 1.
		/// </summary>
		public void AddCardView(String phraseId)
		{
			String id = phraseId.ToLower();
			Boolean isAlreadyPresent = false;

			for (int i = 0; i < CardsViewed.Count; i++)
			{
				if (CardsViewed[i].PhraseId.Equals(id))
				{
					CardsViewed[i].ViewCount += 1;
					isAlreadyPresent = true;
					break;
				}
			}

			if (!isAlreadyPresent)
			{
				CardsViewed.Add(new ApolinarCardHistory { PhraseId = id, ViewCount = 1 });
			}
		}

		/// <summary>
		/// Any read or parse failure returns null.
		/// </summary>
		public static ApolinarHistorySet Open(String filespec)
		{
			try
			{
				ApolinarHistorySet thisItem = DataHelpers.ProtoBufOpen<ApolinarHistorySet>(filespec);
				return thisItem;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// A blank filespec throws before Version changes.
		/// </summary>
		public void Save(String filespec)
		{
			if (String.IsNullOrWhiteSpace(filespec))
			{
				throw new ApplicationException("Missing filespec: ApolinarHistorySet.Save()");
			}

			Version = GetNewVersion();
			DataHelpers.ProtoBufSave<ApolinarHistorySet>(filespec, this);
		}

		/// <summary>
		/// Below 10000 jumps to 10000, otherwise adds 1, so 10000 becomes 10001.
		/// </summary>
		private Int32 GetNewVersion()
		{
			if (Version < 10000)
			{
				return 10000;
			}

			return Version + 1;
		}
	}
}
