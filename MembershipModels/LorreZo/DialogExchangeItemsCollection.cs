/*
 * Holds DialogExchangeItem objects for protobuf storage with the same Save, Open, lookup and
 * add-check pattern as DialogExchangeCollection. It reuses that class's case-insensitive
 * StringsAreEqual to detect duplicates. Filespec remembers the last path used and is not
 * serialized.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using MembershipModels.Mergeables;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchangeItemsCollection
    {
        public DialogExchangeItemsCollection()
        {
            Items = new List<DialogExchangeItem>();
        }

        /// <summary>
        /// Tag 1360 matches DialogExchangeCollection.Exchanges, but the two belong to different
        /// message types, so they do not collide.
        /// </summary>
        [ProtoMember(1360)]
        public List<DialogExchangeItem> Items { get; set; }

        [ProtoIgnore]
        public string Filespec { get; set; }

        /// <summary>
        /// The argument overrides the stored path. If both are blank, the call throws
        /// ApplicationException instead of writing.
        /// </summary>
        public void Save(string filespec)
        {
            if (!string.IsNullOrWhiteSpace(filespec))
            {
                Filespec = filespec;
            }
            if (string.IsNullOrWhiteSpace(Filespec))
            {
                throw new ApplicationException("Missing filespec: DialogExchangeItemsCollection.Save()");
            }

            ConversationBase.DataHelpers.ProtoBufSave<DialogExchangeItemsCollection>(Filespec, this);
        }

        /// <summary>
        /// Rejects a blank Id, an Id containing "Cloned" anywhere, or an Id that matches an
        /// existing item when case is ignored. msg names the reason, and the item is never added
        /// here.
        /// </summary>
        public bool CanAddItem(DialogExchangeItem item, out string msg)
        {
            if (string.IsNullOrWhiteSpace(item.Id))
            {
                msg = "Id cannot be empty or null";
                return false;
            }

            if (item.Id.Contains("Cloned"))
            {
                msg = "It is not permitted to add a Clone to the Items collection.";
                return false;
            }

            foreach (DialogExchangeItem existing in this.Items)
            {
                if (DialogExchangeCollection.StringsAreEqual(existing.Id, item.Id))
                {
                    msg = "A False Item with the the Id of " + existing.Id + " already exists; it is not permitted to add an item with a duplicate Id.";
                    return false;
                }
            }

            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// Returns null on any read or parse failure.
        /// </summary>
        public static DialogExchangeItemsCollection Open(string filespec)
        {
            try
            {
                var collection = ConversationBase.DataHelpers.ProtoBufOpen<DialogExchangeItemsCollection>(filespec);
                collection.Filespec = filespec;
                return collection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The search is ordinal and case-sensitive, so "a1" is not found when the stored Id is
        /// "A1", even though CanAddItem treats them as duplicates. -1 means no match or a blank id.
        /// </summary>
        public int FindDialogExchangeItemIndex(string falseItemId)
        {
            if (!string.IsNullOrWhiteSpace(falseItemId))
            {
                int itemCount = this.Items.Count;
                for (int i = 0; i < itemCount; i++)
                {
                    if (this.Items[i].Id.Equals(falseItemId))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the same exact match as the index search and returns the first item, or null.
        /// </summary>
        public DialogExchangeItem FindDialogExchangeItem(string id)
        {
            if (!string.IsNullOrWhiteSpace(id))
            {
                foreach (DialogExchangeItem item in this.Items)
                {
                    if (item.Id.Equals(id))
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
