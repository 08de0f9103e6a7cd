using ProtoBuf;

namespace MembershipModels.Mergeables
{
    /// <summary>
    /// Mergeable interface declares the methods required to implement data merging.
    /// </summary>
    public interface IMergeableItem
	{
        /// <summary>
        /// Lets a merge tell which copy is newer.
        /// </summary>
        int VersionNumber { get; set; }
        bool IsModified { get; set; }
        string Filespec { get; set; }

        void Save(string filespec);
        /// <summary>
        /// The receiving item is the later copy; the outcome text comes back through message.
        /// </summary>
        void Merge(IMergeableItem earlier, out string message);
        IMergeableItem MergeableItemDeserializer(string serializedData);
        IMergeableItem MergeableItemFileDeserializer(string filespec);
    }
}
