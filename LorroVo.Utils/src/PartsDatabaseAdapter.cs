using System.Windows.Forms;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.MasterData;

namespace LorroVo.Utils
{
	public class PartsDatabaseAdapter
	{
		public PartsDatabaseAdapter()
		{
		}

		public bool setUniqueIdForTest(ref string uniqueid, string partNr)
		{
			return false;
		}

		/*
		 * Searches in the parts database for a part with this unique id
		 * sets partNr to the number of the found part
		 * returns true iff part is found
		 */
		public bool findPartByUniqeId(string uniqueid, ref string partNr)
		{
			if (uniqueid.Length == 0)
			{
				return false;
			}

			bool resultMatch = false;

			MDPartsManagement mgmt = new MDPartsManagement();

			using (MDPartsDatabase pdb = mgmt.OpenDatabase())
			{
				MDPartsDatabaseItemPropertyList searchProperties = new MDPartsDatabaseItemPropertyList();
				searchProperties.ARTICLE_UNIQUEID = uniqueid;

				var parts = pdb.GetParts(searchProperties);

				new EplAssert().Assert(parts.Length <= 1, "Unique ID found twice, db error");

				if (parts.Length > 0)
				{
					partNr = parts[0].PartNr;
					resultMatch = true;
				}
			}

			return resultMatch;
		}

		/*
		 * Searches in the parts database for a part with this number
		 * returns true iff part is found
		 * returns false iff part is not found
		 */
		public bool findPartByPartNr(string partNr)
		{
			bool resultMatch = false;

			MDPartsManagement mgmt = new MDPartsManagement();

			using (MDPartsDatabase pdb = mgmt.OpenDatabase())
			{
				MDPartsDatabaseItemPropertyList searchProperties = new MDPartsDatabaseItemPropertyList();
				searchProperties.ARTICLE_PARTNR = partNr;

				var parts = pdb.GetParts(searchProperties);

				if (parts.Length > 0)
				{
					partNr = parts[0].PartNr;

					resultMatch = true;
				}
			}

			return resultMatch;
		}

		public void clearUniqueIdIfNotMatchPartNr(string uniqueid, string partnr)
		{
			if (string.IsNullOrWhiteSpace(uniqueid))
			{
				return;
			}

			MDPartsManagement mgmt = new MDPartsManagement();

			using (MDPartsDatabase pdb = mgmt.OpenDatabase())
			{
				MDPartsDatabaseItemPropertyList searchProperties = new MDPartsDatabaseItemPropertyList();
				searchProperties.ARTICLE_UNIQUEID = uniqueid;

				var parts = pdb.GetParts(searchProperties);

				new EplAssert().Assert(parts.Length <= 1, "Unique ID found twice, db error");

				foreach (var part in parts)
				{
					if (part.PartNr != partnr)
					{
						part.Properties.ARTICLE_UNIQUEID = string.Empty;
					}
				}
			}
		}
	}
}
