/*
 * Numbers the module types from 0 to 9; emtSilentMode is an alias for ModuleTypeSilentMode, so
 * both names share the value 4 and compare equal.
 */
namespace Quadato.EC.Contracts.Common
{
    public enum EModuleType
    {
        ModuleTypeDesigner = 0,
        ModuleTypeConfigurator = 1,
        ModuleTypeDesignerAdvanced = 2,
        ModuleTypeConfiguratorAdvanced = 3,
        ModuleTypeSilentMode = 4,
        emtSilentMode = ModuleTypeSilentMode,
        Personalization = 5,
        Base = 6,
        WebCollaboration = 7,
        CompleteEditorSolutionL2PlusE3Mediaplus = 8,
        Cogineer = 9
    }
}
