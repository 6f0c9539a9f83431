/*
 * Binds the window to a BonificacionesViewModel and loads the bonus data for the lot typed in and
 * the bonus chosen. It then recalculates the amount from the view model's own kilos and price.
 */
using System.Windows;
using BrataVan.ViewModel.Ghatering;

namespace BrataVan.Views.Gathering
{
    /// <summary>
    /// Bonificación de un lote: carga sus kilos, precio e importe y recalcula el importe.
    /// </summary>
    public partial class ACO_FrmBonificaciones : Window
    {
        private BonificacionesViewModel _viewModel;

        public ACO_FrmBonificaciones()
        {
            InitializeComponent();
            _viewModel = new BonificacionesViewModel();
            DataContext = _viewModel;
        }

        private void btnCargar_Click(object sender, RoutedEventArgs e)
        {
            // Text that is not a whole number shows a message and loads nothing.
            if (int.TryParse(txtLote.Text, out int lote))
            {
                _viewModel.LoadDataBonus(lote, cbBonificacion.SelectedItem as string);
            }
            else
            {
                MessageBox.Show("Ingresa un lote válido.");
            }
        }

        private void btnCalcular_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.CalcularImporte(_viewModel.Kilos, _viewModel.Precio);
        }
    }
}
