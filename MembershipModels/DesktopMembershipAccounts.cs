/*
 * Groups desktop membership accounts under a group name and id; the list starts empty, so callers
 * can add to it without a null check.
 */
using System.Collections.Generic;

namespace MembershipModels
{
    public class DesktopMembershipAccounts
    {
        public DesktopMembershipAccounts()
        {
            Accounts = new List<DesktopMembershipAccount>();
        }

        public string GroupName { get; set; }
        public string GroupId { get; set; }
        public List<DesktopMembershipAccount> Accounts { get; set; }
    }
}
