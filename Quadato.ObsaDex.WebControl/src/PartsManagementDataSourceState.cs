/*
 * Enumerates data-source states; Connected2eStock takes the implicit value 3.
 */
namespace Quadato.ObsaDex.WebControl
{
    public enum PartsManagementDataSourceState
    {
        Default = 0,
        SQL_Server = 1,
        API = 2,
        Connected2eStock
    }
    
}
