/*
 * Saves a debt through a view model created in the constructor. When the window loads, that view
 * model receives the wallet and user ids, so the caller must set them before the window loads.
 */
using Logic.Managers.Util;
using Logic.Models.Finance;
using System.Windows;
using Logic;
using BrataVan.ViewModel.Finance;

namespace BrataVan
{
    /// <summary>
    /// Interaction logic for FIN_FrmSaveDebt.xaml
    /// </summary>
    public partial class FIN_FrmSaveDebt : Window
    {
        public int _WalletID { get; set; }
        public int _IdUsuario { get; set; }

        public FIN_FrmSaveDebt()
        {
            InitializeComponent();
            DataContext = new SaveDebtViewModel();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast expects DataContext to still hold the view model set in the constructor.
            var viewModel = (SaveDebtViewModel)DataContext;
            viewModel._WalletID = _WalletID;
            viewModel._IdUsuario = _IdUsuario;
        }
    }

}
