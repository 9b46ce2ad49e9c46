using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Enums;
using Quadato.DorvaLix.DataModel.Graphics;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Quadato.DorvaLix.DataModel.GraphicsEditing;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.StoreShareView.Managers.Units;

namespace Quadato.IxmeZo.StoreShareView
{
    internal partial class RedliningService
    {
    }
}
