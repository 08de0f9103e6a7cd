/*
 * Keeps a conversation's non-standard usage items in a dictionary keyed by string id, stored with
 * protocol buffers through DataHelpers. Ids come from a counter that is serialized with the items,
 * so numbering continues after a reload: a saved counter of 5 makes the next item "6". Open
 * returns the stored instance, a new empty one flagged IsCorrupt when loading fails, or a new one
 * saved at once when no file exists. Save writes to Filename, which is not serialized and is set
 * by Open or Save(string).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ProtoBuf;
using ConversationBase;

namespace IxriRel
{
    [Serializable]
    [ProtoContract]
    public class NonStandardUsage
    {
        #region Constructor

        /// <summary>
        /// Creates a new NonStandardUsage file for a specified conversation Id.
        /// </summary>
        /// <param name="conversationId">Conversation Id associated with this file.</param>
        public NonStandardUsage(string conversationId)
        {
            _items = new Dictionary<string, NonStandardUsageItem>();
            this.ConversationId = conversationId;
            this.Filename = string.Empty;
            this.NextItemId = 0;
        }

        /// <summary>
        /// Leaves ConversationId and Filename null; Open uses it for both the corrupt case and the
        /// missing-file case.
        /// </summary>
        public NonStandardUsage()
        {
            _items = new Dictionary<string, NonStandardUsageItem>();
        }

        #endregion

        #region Properties

        [ProtoMember(1)]
        private Dictionary<string, NonStandardUsageItem> _items { get; set; }

        [ProtoMember(2)]
        private int NextItemId { get; set; }

        /// <summary>
        /// Not serialized; it is set only on the instance Open returns after a failed load.
        /// </summary>
        public bool IsCorrupt { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The counter is incremented before use, so the first id is "1".
        /// </summary>
        public NonStandardUsageItem Add(string nonStandardText, NonStandardUsageType type)
        {
            ++this.NextItemId;

            var nsi = NonStandardUsageItem.GetNewItem(this.NextItemId, nonStandardText, type);
            AddItem(nsi);

            return nsi;
        }

        /// <summary>
        /// Creates a new NonStandardUsageItem object that is not yet added to the collection. Use the AddItem method to add the item once 
        /// its properties have been properly set.
        /// </summary>
        /// <param name="nonStandardText">The text to create the item from.</param>
        /// <param name="type">The type of the item.</param>
        /// <returns></returns>
        public NonStandardUsageItem CreateItem(string nonStandardText, NonStandardUsageType type)
        {
            // The id is used up even if the item is never added.
            ++this.NextItemId;

            var nsi = NonStandardUsageItem.GetNewItem(this.NextItemId, nonStandardText, type);

            return nsi;
        }

        /// <summary>
        /// Position follows the dictionary's enumeration order; a position past the end or below 0
        /// returns null.
        /// </summary>
        public NonStandardUsageItem this[int index]
        {
            get
            {
                int i = 0;

                foreach (var kv in _items)
                {
                    if (i == index) return kv.Value;
                    i++;
                }

                return null;
            }
        }

        [ProtoIgnore]
        public string Filename { get; internal set; }

        [ProtoMember(4)]
        public string ConversationId { get; private set; }

        /// <summary>
        /// Adding marks the item persistable and a duplicate id throws; Remove clears the mark on
        /// the removed item.
        /// </summary>
        public void AddItem(NonStandardUsageItem item)
        {
            if (_items.ContainsKey(item.Id)) throw new ApplicationException("Item already added: " + item.Id);

            item.IsPersistable = true;
            _items.Add(item.Id, item);
        }

        public bool Exists(string Id)
        {
            return _items.ContainsKey(Id);
        }

        public void Remove(string Id)
        {
            if (_items.ContainsKey(Id))
            {
                GetItem(Id).IsPersistable = false;
                _items.Remove(Id);
            }
        }

        public NonStandardUsageItem GetItem(string id)
        {
            if (_items.ContainsKey(id))
            {
                return _items[id];
            }

            return null;
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public void Save(string filespec)
        {
            Filename = filespec;
            Save();
        }

        public void Save()
        {
			DataHelpers.ProtoBufSave(Filename, this);
        }

        /// <summary>
        /// A missing file is created at once from an empty instance. In the corrupt case the file
        /// is left as it is and the returned instance has a null Filename.
        /// </summary>
        public static NonStandardUsage Open(string filespec)
        {
            if (File.Exists(filespec))
            {
				try
                {
                    var fi = DataHelpers.ProtoBufOpen<NonStandardUsage>(filespec);
                    fi.Filename = filespec;

                    return fi;
                }
                catch (Exception)
                {
                    // NOTE: if the file is corrupt, we'll return a new empty file.

                    var nsuf = new NonStandardUsage();
                    nsuf.IsCorrupt = true;

                    return nsuf;
                }
            }
            else
            {
                var nsuf = new NonStandardUsage();
                nsuf.Save(filespec);

                return nsuf;
            }
        }

        #endregion
    }

    /// <summary>
    /// New items come from GetNewItem, which sets the id to the counter's decimal text,
    /// WordFormCount to 1 and comment and standard text to empty; the parameterless constructor
    /// leaves every property at its default.
    /// </summary>
    [Serializable()]
    [ProtoContract]
    public class NonStandardUsageItem
    {
        #region Constructors

        private NonStandardUsageItem(string nonStandardText, NonStandardUsageType type)
        {
            this.UsageType = type;
            this.OriginalText = nonStandardText;
            this.Comment = string.Empty;
            this.StandardText = string.Empty;
            this.WordFormCount = 1;
        }

        private NonStandardUsageItem()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// True after AddItem and false after Remove; saved with the item.
        /// </summary>
        [ProtoMember(1)]
        public bool IsPersistable { get; internal set; }

        [ProtoMember(2)]
        public NonStandardUsageType UsageType { get; set; }

        internal static NonStandardUsageItem GetNewItem(int id, string nonStandardText, NonStandardUsageType type)
        {
            var nsi = new NonStandardUsageItem(nonStandardText, type) { Id = id.ToString() };

            return nsi;
        }

        [ProtoMember(3)]
        public string Id { get; private set; }

        [ProtoMember(4)]
        public int WordFormCount { get; set; }

        [ProtoMember(5)]
        public string StandardText { get; set; }

        [ProtoMember(6)]
        public string Comment { get; set; }

        [ProtoMember(7)]
        public string OriginalText { get; set; }

        #endregion
    }
}
