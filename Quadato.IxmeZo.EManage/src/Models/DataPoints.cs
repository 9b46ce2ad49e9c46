// The namespace EManageJsConnector.cs imports; it holds no types.
namespace Quadato.IxmeZo.EManage.Models.DataPoints
{
}
