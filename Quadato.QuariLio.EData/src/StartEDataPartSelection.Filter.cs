namespace Quadato.QuariLio.EData
{
    internal partial class StartEDataPartSelection
    {
        /// <summary>
        /// The part filter sent as "funxml": the code letter (FUNC_CODE) of the function the part is selected for;
        /// empty when the object is no function.
        /// </summary>
        private string getFilterXml(string objectId, string preselectPartnr)
        {
            string code = getCodeLetter(objectId);
            return code.Length == 0 ? "" : "<filter><function code=\"" + System.Security.SecurityElement.Escape(code) + "\"/></filter>";
        }
    }
}
