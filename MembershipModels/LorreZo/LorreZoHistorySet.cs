/*
 * Tracks which dialog exchanges a user has viewed, with view counts and a date range, and saves
 * the list with protobuf. AddExchangeView and Contains match ids exactly, and every Save raises
 * Version before writing.
 */
using ConversationBase;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

namespace MembershipModels.LorreZo
{
	[ProtoContract]
	public class LorreZoHistorySet
	{
		public LorreZoHistorySet()
		{
			ExchangesViewed = new List<DialogExchangeHistory>();
		}

		[ProtoMember(1150)]
		public List<DialogExchangeHistory> ExchangesViewed { get; set; }

		[ProtoMember(1151)]
		public DateTime StartDate { get; set; }

		[ProtoMember(1152)]
		public DateTime EndDate { get; set; }

		[ProtoMember(1153)]
		public Int32 Version { get; set; }

		public Boolean Contains(String phraseId)
		{
			foreach (DialogExchangeHistory ch in ExchangesViewed)
			{
				if (ch.ExchangeId.Equals(phraseId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A repeat view adds 1 to the count and stamps LastPlayed; a first view adds an entry with
		/// a count of 1.
		/// </summary>
		public void AddExchangeView(String exchangeId)
		{
			Boolean isAlreadyPresent = false;

			for (var i = 0; i < ExchangesViewed.Count; i++)
			{
				if (ExchangesViewed[i].ExchangeId.Equals(exchangeId))
				{
					ExchangesViewed[i].ViewCount += 1;
					ExchangesViewed[i].LastPlayed = DateTime.Now;
					isAlreadyPresent = true;
					break;
				}
			}

			if (!isAlreadyPresent)
			{
				ExchangesViewed.Add(new DialogExchangeHistory { ExchangeId = exchangeId, ViewCount = 1 });
			}
		}

		/// <summary>
		/// Any read or parse failure returns null instead of throwing.
		/// </summary>
		public static LorreZoHistorySet Open(String filespec)
		{
			try
			{
				LorreZoHistorySet thisItem = DataHelpers.ProtoBufOpen<LorreZoHistorySet>(filespec);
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
				throw new ApplicationException("Missing filespec: LorreZoHistorySet.Save()");
			}

			Version = GetNewVersion();
			DataHelpers.ProtoBufSave<LorreZoHistorySet>(filespec, this);
		}

		/// <summary>
		/// Versions start at 10000: 0 or any smaller value becomes 10000, and 10000 becomes 10001
		/// on the next save.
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
