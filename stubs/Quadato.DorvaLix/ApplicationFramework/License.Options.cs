// Host stand-in (not the real platform): the licence option an action declares and the named options.
namespace Quadato.DorvaLix.ApplicationFramework
{
    public interface IEplLicense
    {
        int LicenseOption { get; }
    }

    public enum QuadatoLicenseOptions
    {
        BatchServer = 841
    }
}
