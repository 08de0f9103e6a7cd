/*
 * Plain data holder that names a remote resource by owner, id, URL and name.
 */
namespace MembershipModels
{
    public class RemoteResourceItem
    {
        public string OwnerId { get; set; }
        public string Id { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
    }
}
