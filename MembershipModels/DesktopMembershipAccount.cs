/*
 * Holds a member id and a user name, with the times the account was created and last logged in.
 */
using System;

namespace MembershipModels
{
    public partial class DesktopMembershipAccount
    {
        public string MemberId { get; set; }
        public string UserName { get; set; }
        public DateTime Created { get; set; }
        public DateTime LoggedIn { get; set; }
    }
}
