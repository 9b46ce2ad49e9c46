// Host stand-in (not the real platform): the parts of the opened parts database, for the parts-management add-in (023).
namespace Quadato.DorvaLix.MasterData
{
    public partial class MDPartsDatabase
    {
        public MDPart[] Parts
        {
            get { lock (AllParts) return AllParts.ToArray(); }
        }
    }
}
