using ProtoBuf;

namespace MembershipModels.LorreZo
{
    /// <summary>
    /// Play count for one exchange, keyed by ExchangeId.
    /// </summary>
    public class DialogExchangeCount
    {
        public string ExchangeId { get; set; }
        public int Count { get; set; }
    }
}
