/*
 * Protobuf record pairing an exchange Id with a count, merged per Id by DialogExchangeUserResults.
 */
using ProtoBuf;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchangeCount
    {
        [ProtoMember(1393)]
        public string ExchangeId { get; set; }
        [ProtoMember(1394)]
        public int Count { get; set; }
    }
}
