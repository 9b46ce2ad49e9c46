/*
 * Carries a macro file name and an optional checksum for its content, set through the constructors
 * or the public properties.
 */
namespace Quadato.EC.Contracts.Macro
{
    public class MacroReference : BaseData
    {
        public MacroReference()
        {

        }

        public MacroReference(string fileName, string checkSum)
        {
            this.FileName = fileName;
            this.CheckSum = checkSum;
        }
        /// <summary>
        /// CheckSum stays null with this overload.
        /// </summary>
        public MacroReference(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; set; }
        
        public string CheckSum { get; set; }
    }    
}
