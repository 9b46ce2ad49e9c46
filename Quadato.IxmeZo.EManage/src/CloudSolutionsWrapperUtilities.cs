// The namespace EManageWebViewManager.cs imports; it holds no types.
namespace Quadato.IxmeZo.CloudSolutionsWrapper.Utilities
{
}
