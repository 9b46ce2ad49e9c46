/*
 * Numbers the kinds of message. QuadatoSystemInfo carries the value as a plain int, and
 * QuadatoSystemInfoAccess casts it back without checking the range.
 */
namespace Quadato.MiveVio.EMultiuserMonitor
{
    public enum InfoType
    {
        fNone = 0,
        fProjectOpen = 1,
        fProjectClose = 2,
        fUpdateWorkingProject = 3,
        fUpdateWorkingProjectValues = 4,
        fUpdateWorkingProjectWorkDone = 5,
        fClientDisconnected = 6,
        fAll = 7,
        fGetClientStatus = 8,
        fTest = 9,
        fEditingArea = 10,
        Login = 11,
        Logout = 12
    }
}
