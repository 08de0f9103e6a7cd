/*
 * Holds a user's own Apolinar phrases in the inherited Items list, capped at MaxItemCount and
 * keyed by ids derived from each phrase. The list is saved with protobuf to Filespec, which is not
 * serialized, so Open reattaches it. The IMergeableItem methods load a copy from base64 text or
 * from a file, and Merge folds phrases from an earlier copy into this one.
 */
using ConversationBase;
using MembershipModels.Mergeables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ProtoBuf;

namespace MembershipModels.Pares
{
	[ProtoContract]
	public class ApolinarCustomData : ApolinarSourceData, IMergeableItem
	{
		public const int MaxItemCount = 1200;

		public static ApolinarCustomData Open(String filespec)
		{
			try
			{
				ApolinarCustomData thisItem = DataHelpers.ProtoBufOpen<ApolinarCustomData>(filespec);
				thisItem.Filespec = filespec;
				return thisItem;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		public ApolinarDataItem GetItem(Int32 index)
		{
			if (index >= 0 && index < Items.Count)
			{
				return Items[index];
			}

			return null;
		}

		/// <summary>
		/// When the list is full, the oldest items at the front are trimmed first, even if the new
		/// item then proves to be a duplicate. PhraseId is always recomputed from Phrase, and a
		/// duplicate id returns false without adding the item.
		/// </summary>
		public Boolean AddItem(ApolinarDataItem item)
		{
			if (Items.Count >= MaxItemCount)
			{
				RemoveEarliestItems();
			}

			item.PhraseId = ApolinarSourceData.GetIdFromPhrase(item.Phrase);

			if (FindIndex(item.PhraseId) >= 0)
			{
				return false;
			}

			Items.Add(item);
			IsModified = true;
			return true;
		}

		private void RemoveEarliestItems(Int32 numberOfItemsToRemove = 9)
		{
			Items.RemoveRange(0, Math.Min(numberOfItemsToRemove - 1, Items.Count));
			IsModified = true;
		}

		[ProtoIgnore]
		public String Filespec { get; set; }

		[ProtoMember(1191)]
		public Int32 VersionNumber { get; set; }

		[ProtoMember(1192)] 
		public Boolean IsModified { get; set; }

		/// <summary>
		/// A non-blank argument replaces the stored Filespec, and a blank one reuses it. Unlike the
		/// base Save, this changes no version number.
		/// </summary>
		public void Save(String filespec)
		{
			if (!String.IsNullOrWhiteSpace(filespec))
			{
				Filespec = filespec;
			}

			if (String.IsNullOrWhiteSpace(Filespec))
			{
				throw new ApplicationException("Missing filespec: ApolinarCustomData.Save()");
			}
			
			DataHelpers.ProtoBufSave<ApolinarCustomData>(Filespec, this);
		}

		/// <summary>
		/// Merging happens only when the earlier copy has more items; in that case, its items whose
		/// PhraseId is absent here are appended. With 3 such items the message begins "3 custom
		/// Apolinar phrases"; otherwise it stays empty.
		/// </summary>
		public void Merge(IMergeableItem earlier, out String message)
		{
			message = String.Empty;
			ApolinarCustomData earlierData = (ApolinarCustomData)earlier;

			Boolean haveMerged = false;
			String countMerged = String.Empty;
			
			if (earlierData != null)
			{
				List<ApolinarDataItem> toBeMerged = new List<ApolinarDataItem>(); 

				if (earlierData.Items.Count - Items.Count > 0)
				{
					for (int i = 0; i < earlierData.Items.Count; i++)
					{
						if (FindIndex(earlierData.Items[i].PhraseId) < 0)
						{
							toBeMerged.Add(earlierData.Items[i]);
						}
					}
				}

				for (int i = 0; i < toBeMerged.Count; i++)
				{
					ApolinarDataItem item = toBeMerged[i];

					Items.Add(item);
					haveMerged = true;
				}

				countMerged = toBeMerged.Count.ToString();
			}

			if (haveMerged)
			{
				message = message + countMerged + " custom Apolinar phrases have been merged into your data from a backup in the Cloud. ";
			}
		}

		/// <summary>
		/// Decodes into a temporary file so Open can read it. Any failure yields null, and the
		/// temporary file is deleted in every case.
		/// </summary>
		public IMergeableItem MergeableItemDeserializer(String serializedData)
		{
            String temporaryLocalFile = Path.GetTempFileName();
            ApolinarCustomData result = null;

            try
			{
				DataHelpers.Base64DecodeToFile(serializedData, temporaryLocalFile);
				result = ApolinarCustomData.Open(temporaryLocalFile);
			}
			catch (Exception ex)
			{
			}
			finally
			{
				File.Delete(temporaryLocalFile);
			}

			return result;
		}

		public IMergeableItem MergeableItemFileDeserializer(String filespec)
		{
			ApolinarCustomData result;

			if (File.Exists(filespec))
			{
				// An unreadable file gives null.
				result = ApolinarCustomData.Open(filespec);
				if (result != null) result.Filespec = filespec;
			}
			else
			{
				// A missing file is created at once as an empty set, marked modified, with version
				// 10000.
				result = new ApolinarCustomData();
				result.Filespec = filespec;
				result.IsModified = true;
				result.VersionNumber = TransportPackage.MinimumVersionNumber;
				result.Save(result.Filespec);
			}

			return result;
		}
	}	
}
