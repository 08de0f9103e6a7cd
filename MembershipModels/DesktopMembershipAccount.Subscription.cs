/*
 * Holds a desktop membership account's identity, machine list and subscription state, and maps
 * group ids, which are strings of digits, to one of four status strings. Status accepts only the
 * four STATUS_ constants. IsActive and IsPaused read Status, so it must be assigned before either
 * flag is read. GetMembershipStatusFromGroupId is static and needs no account, and every value it
 * returns is one the Status setter accepts.
 */
using System;
using System.Collections.Generic;


namespace MembershipModels
{
    public partial class DesktopMembershipAccount
    {
        public const string STATUS_ENABLED = "active";
        public const string STATUS_PAUSED = "suspended";
        public const string STATUS_PENDING = "pending";
        public const string STATUS_STOPPED = "cancelled";

        /// <summary>
        /// Backing field for Status; it stays null until Status is set, because the constructor
        /// only creates the machine list.
        /// </summary>
        private string _subscriptionStatus;

        public DesktopMembershipAccount()
        {
            // MachineIds starts empty so callers can add ids without a null check, though the
            // setter can still replace the list with null.
            MachineIds = new List<string>();
        }

        public virtual string MpUserName { get; set; }
        public string AccountId { get; set; }
        public string GroupId { get; set; }
        public int MaxNumberMachines { get; set; }
        public int MpId { get; set; }
        public string MpRegistered { get; set; }

        public virtual List<string> MachineIds { get; set; }
        public virtual string Reference { get; set; }
        public virtual string Email { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Expires { get; set; }
        public virtual string MembershipName { get; set; }
        public virtual string Error { get; set; }
        public virtual string Status
        {
            get { return _subscriptionStatus; }
            set
            {
                // The comparison is ordinal and case-sensitive, so values such as "Active" or "
                // active" are rejected.
                if (value == STATUS_ENABLED || value == STATUS_PAUSED || value == STATUS_PENDING || value == STATUS_STOPPED)
                {
                    _subscriptionStatus = value;
                    return;
                }
                // Any other value, null included, throws an ArgumentNullException built from
                // "Invalid Status: " plus the value, and the previous status is kept.
                throw new ArgumentNullException("Invalid Status: " + value);
            }
        }
        public virtual string mpEmail { get; set; }
        public virtual string mpFirstName { get; set; }
        public virtual string mpLastName { get; set; }
        public bool IncludesRootData { get; set; }
        /// <summary>
        /// These group ids are matched as strings by GetMembershipStatusFromGroupId, never compared
        /// as numbers.
        /// </summary>
        public const string GroupIdGuest = "0";
        public const string GroupIdNewMember = "1";
        public const string GroupIdCompletedTutorial = "2";
        public const string GroupIdExpired = "9";
        public const string GroupIdCancelled = "7";
        public const string GroupIdRemoveDesktopRegistration = "6";

        /// <summary>
        /// A paused account still counts as active; only pending and cancelled give false.
        /// </summary>
        public bool IsActive
        {
            // Equals is called on the Status value itself, so reading this while Status is still
            // null throws NullReferenceException.
            get { if (Status.Equals(STATUS_ENABLED) || Status.Equals(STATUS_PAUSED)) return true; return false; }
        }

        public bool IsPaused
        {
            get { if (Status.Equals(STATUS_PAUSED)) return true; return false; }
        }

        /// <summary>
        /// Null or blank ids, guest, expired and cancelled map to cancelled, while new-member and
        /// completed-tutorial map to active: "1" gives "active" and "9" gives "cancelled". The last
        /// test is a prefix check that runs after the exact matches, so "6", "61" and "6x" all give
        /// "active".
        /// </summary>
        public static string GetMembershipStatusFromGroupId(string groupId)
        {
            if (string.IsNullOrWhiteSpace(groupId))
                return STATUS_STOPPED;
            else if (groupId.Equals(GroupIdGuest))
                return STATUS_STOPPED;
            else if (groupId.Equals(GroupIdNewMember))
                return STATUS_ENABLED;
            else if (groupId.Equals(GroupIdCompletedTutorial))
                return STATUS_ENABLED;
            else if (groupId.Equals(GroupIdExpired))
                return STATUS_STOPPED;
            else if (groupId.Equals(GroupIdCancelled))
                return STATUS_STOPPED;
            else if (groupId.StartsWith(GroupIdRemoveDesktopRegistration))
                return STATUS_ENABLED;
            // Any other id, such as "3", is treated as cancelled, so this method never returns
            // pending or suspended.
            return STATUS_STOPPED;
        }
    }
}
