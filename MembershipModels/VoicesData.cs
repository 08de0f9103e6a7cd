/*
 * Carries a published voices data version with serialized condp content and a resources location.
 */
using System;

namespace MembershipModels
{
    public class VoicesData
    {
        /// <summary>
        /// Keys for the three condp descriptions files, each a file name ending in ".condp".
        /// </summary>
        public const string MainConversationsDescriptionsKey        = "MainConversations.condp";
        public const string FeaturesConversationsDescriptionsKey    = "Features.condp";
        public const string VoiceCoachConversationsDescriptionsKey  = "VoiceCoachDescriptions.condp";

        public VoicesData()
        {
        }

        public string Version { get; set; }
        public DateTime Published { get; set; }
        public string SerializedCondpFile { get; set; }
        public string ResourcesContainerLocation { get; set; }
    }
}
