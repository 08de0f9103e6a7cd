/*
 * Hands out lexical items a limited number of times each. Every item is stored with a usage count,
 * and reading it through the indexer returns it and uses up one count. Once the count reaches
 * zero, the indexer returns null for that slot until Purge removes it. Purge shifts the positions
 * of later items.
 */
using System.Collections.Generic;

namespace IxriRel
{
    public class LexicalItemCache
    {
        #region CacheItem Class

        private class CacheItem
        {
            #region Constructor

            public CacheItem(LexicalItem item, int usageCount)
            {
                this.Item = item;
                this.UsageCount = usageCount;
            }

            #endregion

            #region Properties

            private LexicalItem _item;
            public LexicalItem Item
            {
                get { return _item; }
                private set { _item = value; }
            }

            private int _usageCount;
            public int UsageCount
            {
                get { return _usageCount; }
                set { _usageCount = value; }
            }

            /// <summary>
            /// An item added with a count of 0 or less is never returned.
            /// </summary>
            public bool Visible
            {
                get { return this.UsageCount >= 1; }
            }

            #endregion
        }

        #endregion

        #region Fields

        private List<CacheItem> _cache;

        #endregion

        #region Constructor

        public LexicalItemCache()
        {
            _cache = new List<CacheItem>();
        }

        #endregion

        #region Properties

        public LexicalItem this[int index]
        {
            get
            {
                return GetCachedItem(index);
            }
        }

        public int Count
        {
            get
            {
                return _cache.Count;
            }
        }

        #endregion

        #region Methods

        public void Add(LexicalItem item, int usageCount)
        {
            var ci = new CacheItem(item, usageCount);
            _cache.Add(ci);
        }

        /// <summary>
        /// An item added with count 2 at slot 0 is returned twice, then null; an index outside the
        /// list throws from List.
        /// </summary>
        private LexicalItem GetCachedItem(int index)
        {
            var ci = _cache[index];

            if (ci == null || !ci.Visible) return null;

            ci.UsageCount -= 1;
            return ci.Item;
        }

        public void Purge()
        {
            // Walking backwards keeps RemoveAt from skipping the element that slides into the
            // removed slot.
            for (int i = _cache.Count - 1; i >= 0; i--)
            {
                if (!_cache[i].Visible) _cache.RemoveAt(i);
            }
        }

        #endregion
    }
}
