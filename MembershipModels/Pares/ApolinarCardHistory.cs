/*
 * Counts views of one phrase card; ApolinarHistorySet keeps these, with PhraseId stored in lower
 * case.
 */
using ConversationBase;
using System;
using System.Xml.Serialization;
using ProtoBuf;

namespace MembershipModels.Pares
{
	[ProtoContract]
	public class ApolinarCardHistory
	{
		[ProtoMember(1140)]
		public String PhraseId { get; set; }

		[ProtoMember(1141)]
		public Int32 ViewCount { get; set; }
	}
}
