// Namespaces imported by the files of this part that hold nothing they use.
namespace Quadato.IxmeZo.StoreShareView.Extensions { }
namespace Quadato.IxmeZo.StoreShareView.Model { }
namespace Quadato.IxmeZo.StoreShareView.Managers.Units { }
namespace Quadato.IxmeZo.StoreShareView.Infrastructure.View.StoreBrowserInterop.DTO.Responses { }
namespace Quadato.IxmeZo.StoreShareView.Infrastructure.View.EplanAddInWebControl { }
namespace Quadato.IxmeZo.ECloudSolutionsViewU { }
namespace Quadato.IxmeZo.CloudSolutionsWrapper.DTO.Responses { }
namespace Quadato.DorvaLix.DataModel.Common { }
namespace Quadato.DorvaLix.DataModel.Enums { }
namespace Quadato.DorvaLix.DataModel.GraphicsBase { }
namespace Quadato.DorvaLix.DataModel.GraphicsEditing { }
namespace Quadato.DorvaLix.Scripting { }
