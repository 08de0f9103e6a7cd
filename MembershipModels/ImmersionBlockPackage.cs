/*
 * Carries one serialized immersion block along with its owner, computer name and update text; the
 * constructor gives each new package a fresh unique Reference.
 */
using ConversationBase;


namespace MembershipModels
{
    public class ImmersionBlockPackage
    {

        public ImmersionBlockPackage()
        {
            this.Reference = DataHelpers.GetUniqueId();
        }

        public string UserId { get; set; }
        public string Reference { get; set; }
        public string SerializedData { get; set; }
        public string ComputerName { get; set; }
        public string Updated { get; set; }
    }
}
