/*
 * Contract that sends an action string and returns a string result.
 */
namespace Quadato.EC.Contracts.Common
{
    public interface IRpcProvider
    {
        string CallAction(string action);
    }
}
