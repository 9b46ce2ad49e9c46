/*
 * Looks up part numbers passed as PARTNR1..PARTNRn and answers each one with a PARTIDn parameter
 * carrying the id that BasketHandler.CheckPartByPartNumber reports. GetAllParts stores the index
 * of every non-empty PARTNR in a PartCheckData. Execute writes each answer back under that same
 * index, so gaps in the numbering survive.
 */
using Quadato.DorvaLix.ApplicationFramework;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EDPCloud.Actions
{
    internal class EDPCloudCheckPartExistenceAction: IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            List<PartCheckData> partNumbers = GetAllParts(oActionCallingContext);
            BasketHandler _basketHandler = new BasketHandler();

            foreach (PartCheckData partNumber in partNumbers)
            {
                if(partNumber != null && partNumber.PartName != string.Empty)
                {
                    // The lookup's return value is not used; whatever id it writes to the out
                    // argument is passed on.
                    _basketHandler.CheckPartByPartNumber(partNumber.PartName, out int id);
                    partNumber.PartId = id;
                }
            }

            foreach(PartCheckData result in partNumbers)
            {
                // Example: PARTNR3 = "X" looked up as 57 adds PARTID3 = "57"; only indices whose
                // PARTNR was non-empty get an answer.
                oActionCallingContext.AddParameter(string.Format("PARTID{0}", result.ParameterNumber), result.PartId.ToString());
            }

            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            return;
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = Resources.IDS_ACTION_CHECKPARTEXISTENCE;
            Ordinal = 20;
            return true;
        }

        private List<PartCheckData> GetAllParts(ActionCallingContext actionCallingContext)
        {
            List<PartCheckData> partIds = new List<PartCheckData>();
            for (int i = 1; i <= actionCallingContext.GetParameterCount(); i++)
            {
                string result = null;
                actionCallingContext.GetParameter(string.Format("PARTNR{0}", i), ref result);
                if (result != null && result != string.Empty)
                {
                    partIds.Add(new PartCheckData { ParameterNumber = i, PartName = result });
                }
            }

            return partIds;
        }
    }

    /// <summary>
    /// Pairs one input part number with its parameter index and the id found for it; PartId stays 0
    /// until a lookup sets it.
    /// </summary>
    internal class PartCheckData
    {
        public PartCheckData()
        {
            ParameterNumber = 0;
            PartName = string.Empty;
            PartId = 0;
        }

        public int ParameterNumber { get; set; }

        public string PartName { get; set; }

        public int PartId { get; set; }

    }
}
