/*
 * Carries one named, versioned payload as serialized text.
 */
using System;

namespace MembershipModels
{
    public class VoiceCoachPackage
    {
        public const string VoiceCoachPeopleId = "VoiceCoachPeopleObject";

        public string Id { get; set; }
        public string Name { get; set; }
        public string SerializedData { get; set; }
        public string Updated { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Compares Id exactly and case-sensitively against VoiceCoachPeopleId. A null Id throws.
        /// </summary>
        public bool ContainsVoiceCoachPeopleObject()
        {
            return this.Id.Equals(VoiceCoachPeopleId);
        }
    }
}
