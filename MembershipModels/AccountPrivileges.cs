/*
 * Holds a user id, a group id and a maximum machine count for an account.
 */
using ProtoBuf;

namespace MembershipModels
{
    public class AccountPrivileges
    {
        public string UserId { get; set; }

        public int MaxNumberOfMachines { get; set; }

        public string GroupId { get; set; }
    }
}
