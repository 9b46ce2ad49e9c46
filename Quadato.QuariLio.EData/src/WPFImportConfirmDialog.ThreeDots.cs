using System.Windows;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.QuariLio.EData
{
    public partial class WPFImportConfirmDialog
    {
        /// <summary>
        /// The "..." beside the field-mapping combo: opens the host's field-mapping dialog, then lists the schemes anew.
        /// </summary>
        private void ThreeDotsClicked(object sender, RoutedEventArgs e)
        {
            ActionCallingContext acc = new ActionCallingContext();
            acc.AddParameter("DialogName", "XPamImportFieldMappingDialog");
            acc.AddParameter("EDP", "1");
            new Quadato.ObsaDex.WPF.DialogManager().DoModal(acc);
            cbFieldMapping.SetListModel(m_schemeList);
        }
    }
}
