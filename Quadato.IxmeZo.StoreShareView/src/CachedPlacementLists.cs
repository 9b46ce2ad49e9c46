using Quadato.DorvaLix.DataModel;
using System.Collections.Generic;

namespace Quadato.IxmeZo.StoreShareView
{
    /// <summary>
    /// Wrapper class für Cachen der PlacmentListen im Outbox-Ordner
    /// </summary>
    class CachedPlacementLists
    {
        /// <summary>
        /// Liste der Redliningobjekte sowie Dictionary aller anderen Objekttypen für Placements im Outbox-Ordner
        /// </summary>
        /// <param name="plActual"></param>
        /// <param name="dctOthers"></param>
        public CachedPlacementLists(List<Placement> plActual, Dictionary<string, List<Placement>> dctOthers)
        {
            this.plActual = plActual;
            this.dctOthers = dctOthers;
        }
        /// <summary>
        /// Liste der Redliningobjekte
        /// </summary>
        public List<Placement> plActual;

        /// <summary>
        /// Dictionary aller anderen Objekttypen für Placements
        /// </summary>
        public Dictionary<string, List<Placement>> dctOthers;
    }
}
