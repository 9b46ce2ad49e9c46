/*
 * Indexes rails by OriginName, not by Name. It answers lookups and gathers the ids of the
 * placeable functions from every rail.
 */
using System.Collections.Generic;
using System.Linq;

namespace AltaLio
{
    public class MountingRailDataCollection
    {
        private readonly Dictionary<string, MountingRailData> _railsData;

        /// <summary>
        /// The input is enumerated twice, once by Count() and once by the loop. A repeated
        /// OriginName makes Dictionary.Add throw ArgumentException, and a null OriginName throws
        /// ArgumentNullException.
        /// </summary>
        public MountingRailDataCollection(IEnumerable<MountingRailData> railsData)
        {
            _railsData = new Dictionary<string, MountingRailData>(railsData.Count());

            foreach (var railData in railsData)
            {
                _railsData.Add(railData.OriginName, railData);
            }
        }

        public int Count => _railsData.Count;

        public bool ContainsRail(string originRailName)
        {
            return _railsData.ContainsKey(originRailName);
        }

        /// <summary>
        /// The argument is matched against origin names. An unknown name returns null instead of
        /// throwing.
        /// </summary>
        public MountingRailData GetRail(string railName)
        {
            MountingRailData res = null;
            if (ContainsRail(railName))
            {
                res = _railsData[railName];
            }

            return res;
        }

        /// <summary>
        /// Joins the ids in the dictionary's enumeration order and keeps duplicates. If a rail's
        /// function list is null, the Select call throws.
        /// </summary>
        public List<string> GetFunctionDefinitionIds()
        {
            var ids = new List<string>();
            foreach (var rail in _railsData.Values)
                ids.AddRange(rail.PlaceableFunctions.Select(placeableFunctions => placeableFunctions.Id));

            return ids;
        }
    }
}
