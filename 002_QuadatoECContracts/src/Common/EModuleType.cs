namespace Quadato.EC.Contracts.Common
{
    public enum EModuleType
    {
        ModuleTypeDesigner = 0,
        ModuleTypeConfigurator = 1,
        ModuleTypeDesignerAdvanced = 2,
        ModuleTypeConfiguratorAdvanced = 3,
        ModuleTypeSilentMode = 4
    }
}
