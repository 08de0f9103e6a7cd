/*
 * Records which word forms a lexical item covers, as a list of word indexes kept in insertion
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxriRel
{
    public class LexicalItem
    {
        #region Constructor

        public LexicalItem()
        {
            WordFormIndexes = new List<int>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Duplicates are ignored, and removing an absent index does nothing; code that edits
        /// WordFormIndexes directly bypasses these checks.
        /// </summary>
        public void AddWordForm(int wordIndex)
        {
            if(!this.WordFormIndexes.Contains(wordIndex))
            {
                this.WordFormIndexes.Add(wordIndex);
            }
        }

        public void RemoveWordForm(int wordIndex)
        {
            if (this.WordFormIndexes.Contains(wordIndex))
            {
                this.WordFormIndexes.Remove(wordIndex);
            }
        }

        #endregion

        #region Properties

        public List<int> WordFormIndexes { get; private set; }

        #endregion
    }
}
