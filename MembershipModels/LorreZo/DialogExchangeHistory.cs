using System;
using ProtoBuf;

namespace MembershipModels.LorreZo
{
    /// <summary>
    /// This is meant to track a record of when and how many times learner as played an Exchange.
    /// Once deployed we can no longer change field numbers. Only add new fields. Oct 31, 2017
    /// </summary>
    [ProtoContract]
    public class DialogExchangeHistory
    {
        [ProtoMember(1540)]
        public string ExchangeId { get; set; }
        [ProtoMember(1541)]
        public int ViewCount { get; set; }
        [ProtoMember(1542)]
        public DateTime LastPlayed { get; set; }
    }
}
