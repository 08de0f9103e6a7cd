/*
 * Base for readers that load logged items into one shared list. Subclasses fill _items and define
 * Refresh, and the queries here filter that list by persistence source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxriRel;

// ReSharper disable once CheckNamespace
namespace IxriRel
{
    public abstract class LogReader
    {
        public abstract void Refresh();
        protected List<LoggedItem> _items;
        protected DateTime _startDate;
        protected DateTime _sessionStart;

        public LogReader()
        {
            _items = new List<LoggedItem>();
        }

        public List<LoggedItem> GetLoggedItems(LogItemPersistanceSource source)
        {
            return GetItems(source);
        }

        public int GetCountBySource(LogItemPersistanceSource source)
        {
            switch (source)
            {
                case LogItemPersistanceSource.None:
                    return 0;
                case LogItemPersistanceSource.EventLog:
                case LogItemPersistanceSource.TempFile:
                    // This is a flag test: an item matches when every bit of the requested source
                    // is set in its Source.
                    return _items.Where(item => ((item.Source & source) == source)).Count();
                case LogItemPersistanceSource.File:
                default:
                    // File, and any value not listed, counts every item regardless of its Source.
                    return _items.Count();
            }
        }

        public int Count { get { return _items.Count; } }

        public List<LoggedItem> Items { get { return _items; } }

        protected List<LoggedItem> GetItems(LogItemPersistanceSource source)
        {
            switch (source)
            {
                case LogItemPersistanceSource.None:
                    return new List<LoggedItem>();
                case LogItemPersistanceSource.EventLog:
                case LogItemPersistanceSource.TempFile:
                    return _items.Where(item => ((item.Source & source) == source)).ToList();
                case LogItemPersistanceSource.File:
                default:
                    // This returns the reader's own list, not a copy, so any change the caller
                    // makes to it affects the reader.
                    return _items;
            }
        }
    }
}
