/*
 * Describes one resource a learner used, stored with protobuf under tags 150 to 154. The
 * constructor gives each new resource a fresh unique Id, while the two constants are fixed Ids for
 * resources that exist permanently. ToString returns the Name, which is null until it is set.
 */
using ConversationBase;
using System;


namespace MembershipModels
{
    [ProtoBuf.ProtoContract]
    public class ImmersionResource
    {
        //# Static or, "permanent" resources
        public const string CreativeJournalStaticResourceId = "CreativeJournalEntry";
        public const string ReadingStaticResourceId = "ReadingEntry"; 

        public ImmersionResource()
        {
            Id = DataHelpers.GetUniqueId();
        }

        [ProtoBuf.ProtoMember(150)]
        public string Name { get; set; }
        [ProtoBuf.ProtoMember(151)]
        public ImmersionResourceType ResourceType { get; set; }
        [ProtoBuf.ProtoMember(152)]
        public string Id { get; set; }
        [ProtoBuf.ProtoMember(153)]
        public DateTime Used { get; set; }

        [ProtoBuf.ProtoMember(154)]
        public bool Hidden { get; set; }


        public override string ToString()
        {
            return Name;
        }
    }
}
