/*
 * Holds a member's profile and saves it as a protocol buffer file through the ConversationBase
 * data helpers. Open records the file path in Filespec so the parameterless Save writes back to
 * the same place. Properties marked ProtoIgnore live only in memory.
 */
namespace MembershipServicesClient
{
    using ProtoBuf;

    using System;

    using CBase = ConversationBase;
    [ProtoContract]
    public class AppUser
    {
        // Must be kept consistent with server class MembershipModels.AppUser
        public enum ForeignLanguages
        {
            /// <summary>
            /// Values are implicit (Spanish 0, Italian 1, French 2), and ForeignLanguage is not
            /// saved, so an opened user reads Spanish until it is set.
            /// </summary>
            Spanish,
            Italian,
            French
        }

        [ProtoMember(900)]
        public string UserName { get; set; }

        [ProtoMember(901)]
        public string UniqueFolderName { get; set; }

        [ProtoMember(902)]
        public string Privileges { get; set; }

        [ProtoMember(903)]
        public string MachineId { get; set; } // authorized machine

        [ProtoMember(904)]
        public int ValidationUnreachableCount { get; set; }

        [ProtoMember(905)]
        public string DesktopKey { get; set; }

        [ProtoMember(906)]
        public bool IsRunningInTutorialMode { get; set; }

        [ProtoIgnore]
        public string Filespec { get; set; }

        [ProtoIgnore]
        public bool IsValid { get; set; }

        [ProtoIgnore]
        public string Message { get; set; }

        [ProtoIgnore]
        public ForeignLanguages ForeignLanguage { get; set; }

        [ProtoIgnore]
        public bool RunWithGuestPriviliges { get; set; }

        [ProtoIgnore]
        public bool ReadOnlyMode { get; set; } // set true when unable to reach server to verify licensed use

        /// <summary>
        /// Without ProtoMember these two are not written by protobuf-net and read back as 0.
        /// </summary>
        public int MachineCount { get; set;  }
        public int MaxNumberMachines { get; set; }

        /// <summary>
        /// True only for the exact string "2"; null or any other value gives false.
        /// </summary>
        public bool HasCompletedTutorial => Privileges == "2";

        public override string ToString() => UserName;

        public static AppUser Open(string filespec)
        {
            try
            {
                // Any failure, such as a missing or unreadable file, is caught and returned as
                // null, so callers must check the result.
                var user = CBase.DataHelpers.ProtoBufOpen<AppUser>(filespec);
                user.Filespec = filespec;
                return user;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Save()
        {
            // Does nothing for a user whose Filespec was never set.
            if (!string.IsNullOrEmpty(Filespec))
            {
                CBase.DataHelpers.ProtoBufSave(Filespec, this);
            }
        }

        public void Save(string filespec)
        {
            // Leaves Filespec unchanged, so a later Save() still targets the original path.
            CBase.DataHelpers.ProtoBufSave(filespec, this);
        }
    }
}
