/*
 * Keeps the last page structure string and raises PageStructureChangedEvent when a different
 * string arrives.
 */
using System;

namespace AltaLio.Schematic.Generator
{
    public class PageStructureChangeNotifier
    {
        private string _pageStructureCache;

        public EventHandler PageStructureChangedEvent;

        public string CurrentPageStructure => _pageStructureCache;

        public PageStructureChangeNotifier()
        {
            _pageStructureCache = string.Empty;
        }

        public void CachePageStructure(string pageStructure, bool pageZero)
        {
            // pageZero forces the event even for an unchanged structure. Ordinal string equality
            // decides change; the cache starts empty, so the first non-empty string always fires.
            if (!_pageStructureCache.Equals(pageStructure) || pageZero)
            {
                _pageStructureCache = pageStructure;
                OnPageStructureChanged();
            }
        }

        private void OnPageStructureChanged()
        {
            if (PageStructureChangedEvent != null)
            {
                PageStructureChangedEvent(this, EventArgs.Empty);
            }
        }
    }
}
