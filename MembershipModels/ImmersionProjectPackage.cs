/*
 * Carries one serialized immersion project between the app and its backup, together with the
 * owner, project id, version fields, computer name and update text. THIS_IS_A_COMPLETED_PROJECT is
 * a fixed integer marker.
 */
using System;


namespace MembershipModels
{
    public class ImmersionProjectPackage
    {
        public const int THIS_IS_A_COMPLETED_PROJECT = 999999;

        public string UserId { get; set; }
        public string ProjectId { get; set; }
        public string SerializedData { get; set; }
        public string BackupVersion { get; set; }
        public string ComputerName { get; set; }
        public string Updated { get; set; }
        public int Version { get; set; }

        public ImmersionProjectPackage() { }

    }
}
