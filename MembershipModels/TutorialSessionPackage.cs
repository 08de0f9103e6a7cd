/*
 * Carries a user id and one tutorial session's name, id and data serialized as a string.
 */
namespace MembershipModels
{
    public class TutorialSessionPackage
    {
        public string UserId { get; set; }

        public string SessionName { get; set; }

        public string SessionId { get; set; }

        public string SerializedData { get; set; }
    }
}
