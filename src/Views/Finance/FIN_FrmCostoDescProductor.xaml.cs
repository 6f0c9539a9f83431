using System.Windows;
using BrataVan.ViewModel.Finance;

namespace BrataVan.Views.Finance
{
    /// <summary>
    /// Descuentos al productor por lote (paletizado), sobre FIN_CostoDescProductorViewModel.
    /// </summary>
    public partial class FIN_FrmCostoDescProductor : Window
    {
        public FIN_FrmCostoDescProductor(int idPalletizado)
        {
            InitializeComponent();
            DataContext = new FIN_CostoDescProductorViewModel(idPalletizado);
        }
    }
}
