/*
 * The macro checksum of the configurator add-in: same file, same checksum.
 */
namespace Quadato.IxmeZo.ECCloud.DispatchingHelper
{
    public class MacroChecksumCalc
    {
        public static string CalcMacroChecksum(string filename)
        {
            return Quadato.IxmeZo.EC.DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(filename);
        }
    }
}
