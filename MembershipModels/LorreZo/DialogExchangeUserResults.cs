/*
 * Stores a learner's per-exchange counters for protobuf storage and takes part in merging through
 * IMergeableItem. Merge folds an earlier copy into this one: it adds counters for unknown Ids and
 * raises known ones to the larger value. The two deserializer methods build instances either from
 * Base64 text, by way of a temp file, or from a file path. When the path does not exist, they
 * create and save a fresh file.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using MembershipModels.Mergeables;
using System.IO;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchangeUserResults : IMergeableItem
    {
        public DialogExchangeUserResults()
        {
            Counts = new List<DialogExchangeCount>();
        }

        [ProtoMember(1390)]
        public List<DialogExchangeCount> Counts { get; set; }

        /// <summary>
        /// Matches ExchangeId ordinally and returns null for a blank id or no match.
        /// </summary>
        public DialogExchangeCount FindExchangeCount(string exchangeId)
        {
            if (!string.IsNullOrWhiteSpace(exchangeId))
            {
                foreach (DialogExchangeCount count in this.Counts)
                {
                    if (count.ExchangeId.Equals(exchangeId))
                    {
                        return count;
                    }
                }
            }
            return null;
        }

        public static DialogExchangeUserResults Open(string filespec)
        {
            try
            {
                var collection = ConversationBase.DataHelpers.ProtoBufOpen<DialogExchangeUserResults>(filespec);
                collection.Filespec = filespec;
                return collection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        [ProtoIgnore]
        public string Filespec { get; set; }

        /// <summary>
        /// VersionNumber and IsModified are serialized, and Merge does not change either.
        /// </summary>
        [ProtoMember(1391)]
        public int VersionNumber { get; set; }

        [ProtoMember(1392)]
        public bool IsModified { get; set; }

        public void Save(string filespec)
        {
            if (!string.IsNullOrWhiteSpace(filespec))
            {
                Filespec = filespec;
            }
            if (string.IsNullOrWhiteSpace(Filespec))
            {
                throw new ApplicationException("Missing filespec: DialogExchange.Save()");
            }
            ConversationBase.DataHelpers.ProtoBufSave<DialogExchangeUserResults>(Filespec, this);
        }

        /// <summary>
        /// The cast throws InvalidCastException when earlier is another IMergeableItem type, and a
        /// null earlier merges nothing. Counters merge by taking the maximum: 3 here and 5 earlier
        /// gives 5, while 5 here and 3 earlier stays 5.
        /// </summary>
        public void Merge(IMergeableItem earlier, out string message)
        {
            message = string.Empty;

            DialogExchangeUserResults earlierDialogExchangeUserResult = (DialogExchangeUserResults)earlier;

            bool didMerge = false;
            if (earlierDialogExchangeUserResult != null)
            {
                foreach (var earlierExchangeCounter in earlierDialogExchangeUserResult.Counts)
                {
                    var existingCounter = this.FindExchangeCount(earlierExchangeCounter.ExchangeId);
                    if (existingCounter == null)
                    {
                        if (!string.IsNullOrWhiteSpace(earlierExchangeCounter.ExchangeId))
                        {
                            // The earlier counter object itself is added, not a copy, so both
                            // results now refer to it. Blank Ids are skipped.
                            this.Counts.Add(earlierExchangeCounter);
                            didMerge = true;
                        }
                    }
                    else
                    {
                        int playCount = existingCounter.Count;
                        if (earlierExchangeCounter.Count > playCount)
                        {
                            existingCounter.Count = earlierExchangeCounter.Count;
                            didMerge = true;
                        }
                    }
                }
            }
            // message stays empty unless a counter was added or raised.
            if (didMerge)
            {
                message += "Some data has been merged into User results from a backup in the Cloud. ";
            }
        }

        /// <summary>
        /// Decodes Base64 into a temp file and reads it back. Any failure gives null, and the temp
        /// file is deleted.
        /// </summary>
        public IMergeableItem MergeableItemDeserializer(string serializedData)
        {
            string tempFile = Path.GetTempFileName();
            DialogExchangeUserResults results = null;
            try
            {
                ConversationBase.DataHelpers.Base64DecodeToFile(serializedData, tempFile);
                // Open stores the temp path in Filespec, and finally deletes that file. A later
                // Save with a blank argument would write to the old temp path.
                results = Open(tempFile);
            }
            catch (Exception)
            {
            }
            finally
            {
                File.Delete(tempFile);
            }
            return results;
        }

        /// <summary>
        /// Creates and saves a new results file when none exists. If the file exists but fails to
        /// parse, Open returns null and so does this.
        /// </summary>
        public IMergeableItem MergeableItemFileDeserializer(string filespec)
        {
            DialogExchangeUserResults results;
            if (File.Exists(filespec))
            {
                results = Open(filespec);
                if (results != null) results.Filespec = filespec;
            }
            else
            {
                results = new DialogExchangeUserResults();
                results.Filespec = filespec;
                results.IsModified = true;
                // A new file starts marked as modified, at TransportPackage's minimum version
                // number. It is written at once, so the path exists afterwards.
                results.VersionNumber = TransportPackage.MinimumVersionNumber;
                results.Save(results.Filespec);
            }
            return results;
        }
    }
}
