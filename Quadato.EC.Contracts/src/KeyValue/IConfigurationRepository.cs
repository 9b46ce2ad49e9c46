/*
 * Contract that stores configuration bytes under a storage project name and reads them back by
 * that name.
 */
namespace Quadato.EC.Contracts.KeyValue
{
    public interface IConfigurationRepository
    {
        void StoreConfiguration(string storageProjectName, byte[] configurationData);
        byte[] GetConfigurationDataOrNull(string storageProjectName);
    }
}
